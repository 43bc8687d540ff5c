/// <summary>
/// Three placements: Wall, Ceiling and Floor, valued 0, 1 and 2.
/// </summary>
public enum ChannelPlace
{
    Wall,
    Ceiling,
    Floor
}
