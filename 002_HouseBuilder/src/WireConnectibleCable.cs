/*
 * Detaches this segment from its master cable, but only when the connector reports LastConnection.
 * If it was the last segment, the master cable is destroyed after releasing its source fuse and
 * starting spot. Otherwise only this segment's solver object is destroyed.
 */
using UnityEngine;

public class WireConnectibleCable : ConnectibleCable<WireConnector>
{
        public override void RemoveCable()
        {
                if(connectorObject.LastConnection == false) return;
                connectorObject.masterCable.cableSegments.Remove(mainCableSolver);
        
                if (connectorObject.masterCable.cableSegments.Count == 0)
                {
                        // The cast reaches sourceFuse, which is declared on WireMasterCable and
                        // not on the base type.
                        WireMasterCable masterCable = (WireMasterCable) connectorObject.masterCable;
                        if (masterCable.sourceFuse != null)
                        {
                                masterCable.sourceFuse.isUsed = false;
                        }

                        if (masterCable.startingSpot != null)
                        {
                                masterCable.startingSpot.takenByAnotherConnector = false;
                        }
                        Destroy(connectorObject.masterCable.gameObject);
                }
                else
                {
                        Destroy(mainCableSolver.gameObject);
                }
        }
}
