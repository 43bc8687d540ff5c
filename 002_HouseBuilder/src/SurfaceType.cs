/// <summary>
/// Three surface kinds: Gravel 0, Tiles 1, Rock 2.
/// </summary>
public enum SurfaceType
{ 
    Gravel,
    Tiles,
    Rock
}
