/*
 * Solar version of the cable controller: it starts a master cable at a SolarCableSpot, extends it
 * one point per hit, and removes it once it has no segments. The static currentlyPlacedCableType
 * is stamped on each connector, so it must be set before CreateMasterCable or AddPointToLastCable.
 * Segment creation, colliders along the cable and length handling come from the CablesController
 * base.
 */
using UnityEngine;

public class SolarCablesController : CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>
{
    /// <summary>
    /// Static, so one value is shared by every controller; it is read again for each new connector.
    /// </summary>
    public static SolarCableType currentlyPlacedCableType;
    public override void CreateMasterCable(GameObject originObject)
    {
        // Only one cable is laid at a time, so a call while one is in progress does nothing.
        if (currentMasterCable != null) return;

        // originObject is expected to carry a SolarCableSpot, since its attach position is used
        // directly below.
        SolarCableSpot currentSpot = originObject.GetComponent<SolarCableSpot>();

        CreateNewCable(currentSpot.cableAttachPosition, masterPrefab);
        currentCableSegment.connectorObject.cableType = currentlyPlacedCableType;
        currentMasterCable.startingSpot = currentSpot;
        // Going through the spot's setter marks the spot taken, and on a splitter spot also raises
        // the splitter's count.
        currentSpot.SolarConnector = currentCableSegment.connectorObject;
        
        // The first matching parent component decides the origin, in this order; a spot under both
        // a panel and a splitter counts as Panel.
        if (originObject.GetComponentInParent<SolarPanel>())
        {
            currentMasterCable.cableOrigins = SolarMasterCable.SolarCableOrigins.Panel;
        }
        else if (originObject.GetComponentInParent<SolarCableSplitter>())
        {
            currentMasterCable.cableOrigins = SolarMasterCable.SolarCableOrigins.Splitter;
        }
        else if(originObject.GetComponentInParent<SolarConjunction>())
        {
            currentMasterCable.cableOrigins = SolarMasterCable.SolarCableOrigins.Conjuction;
        }
        else if (originObject.GetComponentInParent<EnergyStorage>())
        {
            currentMasterCable.cableOrigins = SolarMasterCable.SolarCableOrigins.Energy;
        }
        else if (originObject.GetComponentInParent<Inverter>())
        {
            currentMasterCable.cableOrigins = SolarMasterCable.SolarCableOrigins.Inverter;
        }
        else
        {
            // No listed parent was found, so cableOrigins is left unchanged.
            Debug.LogWarning($"Newly created solar master cable origins was set to {currentMasterCable.cableOrigins}, so it was not created");
        }
    }

    public override void AddPointToLastCable(RaycastHit hit, Transform cableStartPosition, out SolarConnector connector)
    {
        // connector stays null whenever no point is added: no segment is in progress, or
        // AddCollidersAlongCable refuses the span from the segment's start to the hit point.
        connector = null;

        if (currentCableSegment == null) return;
        if (!AddCollidersAlongCable(currentCableSegment.initialAttachment.target.position, hit.point)) return;

        connector = currentCableSegment.connectorObject;
        // The finished segment's connector is moved to cableStartPosition and activated before the
        // length is decreased.
        connector.transform.position = cableStartPosition.position;
        connector.cableType = currentlyPlacedCableType;
        connector.ActivateConnector(true);
        
        DecreaseCable(hit);

        // The next segment is started even when the cable was used up, so that ending the cable
        // drops it rather than the segment just laid.
        // A roof hit continues from the hit point, and a spot hit continues from the spot's start
        // position. Any other hit attaches the new segment to the hit transform.
        if (hit.collider.TryGetComponent(out Roof roof))
        {
            CreateNewCableAtPoint(connector.transform, hit.point, cablePrefab);
        }
        else if(hit.collider.TryGetComponent(out SolarCableSpot spot))
        {
            CreateNewCableAtPoint(connector.transform, cableStartPosition.position, cablePrefab);
        }
        else
        {    
            CreateNewCable(connector.transform, hit.transform, cablePrefab);
        }
    }

    protected override void CableDestroyCheck()
    {
        // Once the last segment is gone, the master cable is dropped from _cables, its starting
        // spot is freed through the setter, and it is destroyed.
        if (currentMasterCable.cableSegments.Count == 0)
        {
            _cables.Remove(currentMasterCable);
            currentMasterCable.startingSpot.SolarConnector = null;
            Destroy(currentMasterCable.gameObject);
        }
    }
}
