using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the creation, attachment, and deletion of cables.
/// Handles the lifecycle of cable segments, including master cables and
/// connector cleanup.
/// </summary>
public class WireCablesController : CablesController<WireMasterCable, WireConnectibleCable, WireConnector>
{
    /// <summary>
    /// Creates a master cable and attaches it to the specified origin point or device.
    /// </summary>
    public override void CreateMasterCable(GameObject originObject)
    {
        // Only one master cable can be under construction at a time.
        if (currentMasterCable != null) return;

        if(originObject.TryGetComponent(out CableSpot cableSpot))
        {
            // Specific spot subclasses are matched first; the default branch separates inverter
            // spots from fuse spots by their parent and type.
            switch (cableSpot)
            {
                case DeviceCableSpot deviceCableSpot:
                    MasterCableInitialization(deviceCableSpot, WireMasterCable.CableOrigins.Device);
                    // The first segment's connector is recorded on the origin spot so EndCable can
                    // clear it.
                    deviceCableSpot.attachedConnector = currentCableSegment.connectorObject;
                    break;
                case PattresCableSpot pattresBoxCableSpot:
                    // A pattress box can only start a cable once a cable from the fusebox has
                    // reached it.
                    if (pattresBoxCableSpot.pattresCablesController.FuseBoxCable == null)
                    {
                        Debug.LogError("There is no fusebox cable coming out of the PattresBox.");
                        return;
                    }
                    MasterCableInitialization(pattresBoxCableSpot, WireMasterCable.CableOrigins.Pattres);
                    pattresBoxCableSpot.attachedConnector = currentCableSegment.connectorObject;
                    break;
                case InverterOutSpot inverterOutSpot:
                    MasterCableInitialization(inverterOutSpot, WireMasterCable.CableOrigins.FuseboxOut);
                    inverterOutSpot.attachedConnector = currentCableSegment.connectorObject;
                    break;
                default:
                    // Any plain spot under an Inverter counts as an inverter origin, and this
                    // check runs before the FuseSpot test.
                    if (cableSpot.GetComponentInParent<Inverter>())
                    {
                        MasterCableInitialization(cableSpot, WireMasterCable.CableOrigins.Inverter);
                        cableSpot.attachedConnector = currentCableSegment.connectorObject;
                        break;
                    }
                    if (cableSpot is FuseSpot fuseSpot)
                    {
                        // The fuse is marked used before the cable is built; EndCable and
                        // RemoveCable set it back to unused when the master becomes empty.
                        fuseSpot.linkedFuse.isUsed = true;
                        MasterCableInitialization(fuseSpot, WireMasterCable.CableOrigins.Fusebox);
                        currentMasterCable.sourceFuse = fuseSpot.linkedFuse;
                        cableSpot.attachedConnector = currentCableSegment.connectorObject;
                        
                        break;
                    }
                    // No master cable is made for an unrecognised spot, so currentMasterCable
                    // stays null.
                    Debug.LogWarning($"Newly created master cable origins was set to {WireMasterCable.CableOrigins.None}, so it was not created");
                break;
            }
        }
        
    }

    /// <summary>
    /// Initializes a master cable with a specified origin point and origin type.
    /// </summary>
    private void MasterCableInitialization(CableSpot cableSpot, WireMasterCable.CableOrigins origins)
    {
        CreateNewCable(cableSpot.cableAttachPosition, masterPrefab);
        currentMasterCable.startingSpot = cableSpot;
        currentMasterCable.cableOrigins = origins;
    }
    
    /// <summary>
    /// Adds a cable part to a cable hole, retracting the needed length from it.
    /// </summary>
    public override void AddPointToLastCable(RaycastHit point, Transform cableStartPosition, out WireConnector connector)
    {
        connector = null;
        if (!currentCableSegment) return;
        // The check runs from the segment's anchor to the hit object's pivot, not to the exact hit
        // point.
        if (!AddCollidersAlongCable(currentCableSegment.initialAttachment.target.position,  point.transform.position)) return;
        
        connector = currentCableSegment.connectorObject;
        connector.transform.rotation = Quaternion.identity;
        // cableStartPosition's world position is written as a local position, so the result
        // depends on the connector's parent.
        connector.transform.localPosition = cableStartPosition.position;
        
        // The wall channel element that was hit is stored on the connector.
        ChannelElement wallPoint = point.collider.GetComponent<ChannelElement>();
        if (wallPoint != null)
        {
            connector.attachedWallPoint = wallPoint;
        }
        
        connector.ActivateConnector(true);
        // Length is charged only once the channel check has passed.
        DecreaseCable(point);
        
        // The next segment is started even when the cable was used up, so that ending the cable
        // drops it rather than the segment just laid.
        CreateNewCable(connector.transform, point.transform, cablePrefab);
        
    }

    
    /// <summary>
    /// Ends the current cable and removes it from the current cable segment.
    /// </summary>
    public override void EndCable()
    {
        if (currentMasterCable == null || currentCableSegment == null) return;

        currentMasterCable.cableSegments.Remove(currentCableSegment.mainCableSolver);
        Destroy(currentCableSegment.gameObject);
        if (currentMasterCable.cableSegments.Count == 0)
        {
            _cables.Remove(currentMasterCable);
            if (currentMasterCable.cableOrigins == WireMasterCable.CableOrigins.Fusebox)
            {
                // Frees the fuse so a new cable can start from it.
                currentMasterCable.sourceFuse.isUsed = false;
            }
            if(currentMasterCable.startingSpot != null && currentMasterCable.startingSpot.attachedConnector != null)
            {
                currentMasterCable.startingSpot.attachedConnector = null;
            }
            Destroy(currentMasterCable.gameObject);
        }

        currentMasterCable = null;
        currentCableSegment = null;
    }

    /// <summary>
    /// Adds colliders along the cable's length and checks that each of them lies in a channel.
    /// </summary>
    protected override bool AddCollidersAlongCable(Vector3 start, Vector3 end)
    {
        Vector3 direction = (end - start).normalized;
        var numColliders = Mathf.FloorToInt(Vector3.Distance(start, end) / colliderSpacing);

        for (int i = 0; i < numColliders; i++)
        {
            Vector3 position = start + direction * (colliderSpacing * (i + 1));
            GameObject newCollider = Instantiate(cableColliderPrefab, position, Quaternion.identity);
            // Probes are parented to the segment, so they are destroyed along with it and can be
            // used to pick that segment for removal.
            newCollider.transform.parent = currentCableSegment.transform;
            newCollider.GetComponent<WireCableRemovalPoint>().cable = currentCableSegment;
            _currentColliders.Add(newCollider);

            // Every sample along the run must overlap an object tagged "Channel"; a single miss
            // ends the cable.
            if(!IsColliderInChannel(newCollider))
            {
                if (TutorialManager.gameplayTutorialPassed)
                {
                    TutorialManager.Instance.ShowTutorial("IncorrectCable_1");
                }
                // On failure the probes go away with the destroyed segment. On success they stay
                // on the segment, because RemoveAllColliders is not called here.
                EndCable();
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes all colliders added for cable placement checks.
    /// </summary>
    private void RemoveAllColliders()
    {
        foreach (GameObject col in _currentColliders)
        {
            if (col != null)
            {
                Destroy(col);
            }
        }
        _currentColliders.Clear();
    }

    /// <summary>
    /// Checks if a collider is within a valid channel element tagged as "Channel".
    /// </summary>
    private bool IsColliderInChannel(GameObject colliderObject)
    {
        Collider col = colliderObject.GetComponent<Collider>();
        if (col == null) return false;

        // The box uses the probe's world bounds, so the probe's own collider is among the results
        // but only "Channel"-tagged objects count.
        Collider[] colliders = Physics.OverlapBox(col.bounds.center, col.bounds.extents,col.transform.rotation);
        foreach (Collider channel in colliders)
        {
            if (channel.CompareTag("Channel"))
                return true;
        }
        return false;
    }
}
