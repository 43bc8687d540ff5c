/// <summary>
/// Six element kinds, valued 0 to 5 in declared order, starting with Cable.
/// </summary>
public enum AluminumElementType
{
    Cable,
    UndergroundCable,
    Switch,
    Outlet,
    Lamp,
    FuseBox
}
