/*
 * Applies the held cable to whatever the player targets, working one shared CablesController
 * instance through the life of a master cable. A click on a free cable spot starts a cable,
 * channel elements add bend points, a loose end connector resumes a cable, and a second free spot
 * ends it. The cable's origin, read from currentMasterCable.cableOrigins, decides which end spots
 * are valid. It also decides which links are set on attach: pattress box to fusebox cable, device
 * to pattress box, or inverter to fuse. ShowPreview tints the loose cable end and drags it to the
 * hit point. CancelUsage or an unrelated target ends the cable.
 */
using UnityEngine;

public class CableItem : UtilityItem
{
    public float durability;

    protected WireConnector _connector;
    protected bool _canMount;

    /// <summary>
    /// The CableSpot checks give three outcomes. With no cable in progress, a free spot starts one.
    /// With a cable in progress, a free spot finishes it. A spot already taken ends whatever is in
    /// progress, and with no cable running that EndCable call is the only effect.
    /// </summary>
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is CableSpot cableSpot)
        {
            if (CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable == null && !cableSpot.takenByAnotherConnector)
            {
                // A cable cannot start at an inverter fusebox spot, so the click is ignored and
                // nothing is ended.
                if (cableSpot is InverterFuseboxSpot)
                    return;

                // The hit object becomes the start of a new master cable, and from then on
                // currentMasterCable is set, so the next free-spot click takes the branch below.
                CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.CreateMasterCable(hit.collider.gameObject);
            }
            else if (!cableSpot.takenByAnotherConnector)
            {
                // Each handler accepts only the spot types that fit the cable's origin. On a wrong
                // type the fusebox, device and pattress handlers end the cable and log an error,
                // while the fusebox-out and inverter handlers do nothing.
                switch (CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.cableOrigins)
                {
                    case WireMasterCable.CableOrigins.Fusebox:
                        HandleFuseboxConnection(cableSpot, hit);
                        break;

                    case WireMasterCable.CableOrigins.Device:
                        HandleDeviceConnection(cableSpot, hit);
                        break;

                    case WireMasterCable.CableOrigins.Pattres:
                        HandlePattresConnection(cableSpot, hit);
                        break;

                    case WireMasterCable.CableOrigins.Inverter:
                        HandleInverterConnection(cableSpot, hit);
                        break;

                    case WireMasterCable.CableOrigins.FuseboxOut:
                        HandleFuseboxOutConnection(cableSpot, hit);
                        break;

                    default:
                        Debug.LogError("Unknown cable origin.");
                        break;
                }

                // EndCable runs after every handler, so one end-spot click finishes the cable
                // whether the handler attached it, rejected it or ignored the spot.
                CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
            }
            else
            {
                CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
                return;
            }
        }
        else if (toolAction is ChannelElement)
        {
            // Passing hit.transform makes the channel element the anchor of the new point; the
            // connector output is discarded because no spot is linked here.
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.AddPointToLastCable(hit, hit.transform, out _);
            // A cable used up here ends at this point, its last connector free to continue.
            if (InventoryController.Instance.SpawnedItem == null)
                CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
        }
        else if (toolAction is WireConnector wireConnector)
        {
            // Only a loose end can be resumed: a connector already plugged into a spot, or one
            // that is not the last connection, is ignored.
            if (wireConnector.connectedCableSpot != null || !wireConnector.LastConnection)
                return;

            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.ContinueCable(hit);
        }
        else
        {
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
            // _connector is cleared only here; the attach paths overwrite it with each new
            // connector.
            _connector = null;
        }
    }

    /// <summary>
    /// For a fusebox-origin cable, a pattress spot records this master cable as the box's
    /// FuseBoxCable, which HandleDeviceConnection later requires. A spot under an Inverter gives
    /// the inverter the cable's source fuse and rechecks whether it can be assembled.
    /// </summary>
    private void HandleFuseboxConnection(CableSpot cableSpot, RaycastHit hit)
    {
        if (cableSpot is PattresCableSpot pattresCableSpot)
        {
            if (!AttachCableToSpot(cableSpot, hit)) return;
            pattresCableSpot.pattresCablesController.FuseBoxCable = CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable;
        }
        else if (cableSpot.GetComponentInParent<Inverter>())
        {
            if (!AttachCableToSpot(cableSpot, hit)) return;
            Inverter inverter = cableSpot.GetComponentInParent<Inverter>();
            inverter.LinkedFuse = CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.sourceFuse;
            inverter.CheckIfAssemblingPossible();
        }
        else
        {
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
            Debug.LogError($"Connecting fusebox cable to {typeof(CableSpot)} other than {typeof(PattresCableSpot)} is not valid.");
        }
    }

    /// <summary>
    /// A cable from the fusebox output may end only on a spot under an Inverter. Other spots get no
    /// attach and no error, and Use then ends the cable.
    /// </summary>
    private void HandleFuseboxOutConnection(CableSpot cableSpot, RaycastHit hit)
    {
        if (cableSpot.GetComponentInParent<Inverter>())
        {
            if (!AttachCableToSpot(cableSpot, hit)) return;
            Inverter inverter = cableSpot.GetComponentInParent<Inverter>();
            inverter.CheckIfAssemblingPossible();
        }
    }

    /// <summary>
    /// An inverter-origin cable may end only on an InverterOutSpot. The attach steps match
    /// AttachCableToSpot, after which the inverter above the cable's startingSpot rechecks whether
    /// it can be assembled.
    /// </summary>
    private void HandleInverterConnection(CableSpot cableSpot, RaycastHit hit)
    {
        if (cableSpot is InverterOutSpot inverterOutSpot)
        {
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.AddPointToLastCable(hit, inverterOutSpot.cableAttachPosition, out _connector);
            if (_connector == null) return;
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.endingSpot = inverterOutSpot;
            _connector.connectedCableSpot = inverterOutSpot;
            _connector.connectorCollider.enabled = false;
            _connector.connectorCollider.enabled = false;
            cableSpot.attachedConnector = _connector;
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.startingSpot.GetComponentInParent<Inverter>().CheckIfAssemblingPossible();
        }
    }

    /// <summary>
    /// A device-origin cable must end on a pattress box that already has a fusebox cable. The
    /// startingSpot is cast to DeviceCableSpot, so the cable must have started on one or the cast
    /// throws InvalidCastException.
    /// </summary>
    private void HandleDeviceConnection(CableSpot cableSpot, RaycastHit hit)
    {
        if (cableSpot is PattresCableSpot pattresCableSpot)
        {
            if (pattresCableSpot.pattresCablesController.FuseBoxCable == null)
            {
                Debug.LogError("There is no fusebox cable coming out of the PattresBox.");
                return;
            }

            // Once attached, the link is made both ways: the device keeps its pattress box, its
            // optional assembling spot is switched on, and the pattress box is given the device
            // through AddNewDevice.
            if (!AttachCableToSpot(cableSpot, hit)) return;
            DeviceCableSpot deviceCableSpot = (DeviceCableSpot)CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.startingSpot;
            deviceCableSpot.deviceCablesController.connectedPattresBox = pattresCableSpot.pattresCablesController;
            deviceCableSpot.deviceCablesController.optionalDeviceAssemblingSpot.gameObject.SetActive(true);
            pattresCableSpot.pattresCablesController.AddNewDevice(deviceCableSpot.deviceCablesController.device);
        }
        else
        {
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
            Debug.LogError($"Connecting device cable to {typeof(CableSpot)} other than {typeof(PattresCableSpot)} is not valid.");
        }
    }

    /// <summary>
    /// Mirror of HandleDeviceConnection for a cable drawn from the pattress box to a device. The
    /// startingSpot must be a PattresCableSpot, and the same three links are set.
    /// </summary>
    private void HandlePattresConnection(CableSpot cableSpot, RaycastHit hit)
    {
        if (cableSpot is DeviceCableSpot deviceCableSpot)
        {
            if (!AttachCableToSpot(cableSpot, hit)) return;
            PattresCableSpot pattresCableSpot = (PattresCableSpot)CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.startingSpot;
            deviceCableSpot.deviceCablesController.connectedPattresBox = pattresCableSpot.pattresCablesController;
            deviceCableSpot.deviceCablesController.optionalDeviceAssemblingSpot.gameObject.SetActive(true);
            pattresCableSpot.pattresCablesController.AddNewDevice(deviceCableSpot.deviceCablesController.device);
        }
        else
        {
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
            Debug.LogError($"Connecting Pattres cable to {typeof(CableSpot)} other than {typeof(DeviceCableSpot)} is not valid.");
        }
    }

    /// <summary>
    /// Fixes the last cable point at the spot's attach position and links connector and spot both
    /// ways; the connector collider is turned off so it can't be clicked again. False when the last
    /// span failed its check, which has already ended the cable.
    /// </summary>
    private bool AttachCableToSpot(CableSpot cableSpot, RaycastHit hit)
    {
        CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.AddPointToLastCable(hit, cableSpot.cableAttachPosition, out _connector);
        if (_connector == null) return false;
        CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.currentMasterCable.endingSpot = cableSpot;
        _connector.connectedCableSpot = cableSpot;
        _connector.connectorCollider.enabled = false;
        cableSpot.attachedConnector = _connector;
        return true;
    }

    /// <summary>
    /// Does nothing unless this item is the player's current item. The loose end is tinted green
    /// over a fusebox or channel element, blue over any cable spot and red elsewhere, then moved to
    /// the hit point.
    /// </summary>
    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (HouseBuilder.Player.ActionController.CurrentItem != this)
            return;

        if (toolAction is FuseBox || toolAction is ChannelElement)
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.SetCableColor(Color.green);
        else if (toolAction is CableSpot)
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.SetCableColor(Color.blue);
        else
            CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.SetCableColor(Color.red);

        CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.FollowRaycast(hit.point);
    }

    /// <summary>
    /// Cancelling drops the cable in progress through the same EndCable used when a cable is
    /// finished.
    /// </summary>
    public override void CancelUsage()
    {
        CablesController<WireMasterCable, WireConnectibleCable, WireConnector>.Instance.EndCable();
    }
}
