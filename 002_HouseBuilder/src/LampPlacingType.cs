/// <summary>
/// Lamp placements Ceiling, Wall, Floor; order differs from ChannelPlace's values.
/// </summary>
public enum LampPlacingType
{
    Ceiling,
    Wall,
    Floor
}
