/// <summary>
/// An underground cable spot with no members beyond those inherited from CableSpot.
/// </summary>
public class UndergroundCableSpot : CableSpot
{
}
