/// <summary>
/// Three tools: Drill 0, HoleSaw 1 and Grinder 2.
/// </summary>
public enum UsedTool
{
    Drill, 
    HoleSaw,
    Grinder
}
