using UnityEngine;

[System.Serializable]
public class PassengerData
{
    public string passengerName;
    [Tooltip("What the passenger says while the player checks their ID.")]
    public string idCheckLine;
    public bool isHuman = true;

    public IDStamp Stamp { get; set; }

    // Riders get their own copy so a stamp never writes into the route asset.
    public PassengerData Copy() => (PassengerData)MemberwiseClone();
}
