/// <summary>
/// A lamp item type with no members beyond those inherited from ItemObject.
/// </summary>
public class FloorSingleLamp : ItemObject
{
}
