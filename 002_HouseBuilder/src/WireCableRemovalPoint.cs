/// <summary>
/// Lets a wire segment be removed only while its master has no ending spot and it is the newest
/// segment.
/// </summary>
public class WireCableRemovalPoint : RemovalPoint<WireConnector>
{
    public override bool CanBeRemoved()
    {
        if (((WireMasterCable)cable.connectorObject.masterCable).endingSpot != null) return false;
        if (!cable.connectorObject.LastConnection) return false;

        return true;
    }
}
