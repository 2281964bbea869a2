/// <summary>
/// A rider's verdict, None until stamped; PassengerManager removes only Denied riders.
/// </summary>
public enum IDStamp
{
    None,
    Approved,
    Denied
}
