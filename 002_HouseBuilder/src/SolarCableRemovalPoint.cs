/// <summary>
/// Allows removal only when the master cable has no ending spot and the connector's LastConnection
/// is set.
/// </summary>
public class SolarCableRemovalPoint : RemovalPoint<SolarConnector>
{
    public override bool CanBeRemoved()
    {
        if (((SolarMasterCable)cable.connectorObject.masterCable).endingSpot != null)
        {
            return false;
        }
        else if (!cable.connectorObject.LastConnection)
        {
            return false;
        }

        return true;
    }
}
