/// <summary>
/// Cable spot of one fuse: a cable started here is fed by the linked fuse.
/// </summary>
public class FuseSpot : CableSpot
{
    public Fuse linkedFuse;
}
