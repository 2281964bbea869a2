// Scrolls the terrain tiles the way LampScroller scrolls the lamps.
public class EnvironmentScroller : LampScroller
{
    public bool IsMoving => _currentSpeed > 0f;
}
