/// <summary>
/// Removes this segment only when its connector is the cable's last connection. Removing the final
/// segment also frees the starting spot through its setter, clears the ending spot's taken flag and
/// destroys the whole master cable; otherwise only this segment is destroyed.
/// </summary>
public class SolarConnectibleCable : ConnectibleCable<SolarConnector>
{
    public override void RemoveCable()
    {
        if (!connectorObject.LastConnection) return;

        connectorObject.masterCable.cableSegments.Remove(mainCableSolver);

        if (connectorObject.masterCable.cableSegments.Count == 0)
        {
            SolarMasterCable masterCable = (SolarMasterCable)connectorObject.masterCable;

            // Through the setter, so a splitter counts its spot free again.
            if (masterCable.startingSpot != null) masterCable.startingSpot.SolarConnector = null;
            if (masterCable.endingSpot != null) masterCable.endingSpot.takenByAnotherConnector = false;

            Destroy(connectorObject.masterCable.gameObject);
        }
        else
        {
            Destroy(mainCableSolver.gameObject);
        }
    }
}
