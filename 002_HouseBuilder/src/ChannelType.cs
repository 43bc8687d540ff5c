/// <summary>
/// Four channel kinds, from Hole (0) to CementMortar (3), in order.
/// </summary>
public enum ChannelType
{
    Hole,
    JointCompound,
    Paint,
    CementMortar
}
