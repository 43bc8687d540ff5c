/*
 * Drives placement of plus or minus solar cables through the shared solar CablesController
 * singleton. Each Use first pushes this item's cable type and colour into the controller, then
 * acts on what was hit. A free cable spot starts a master cable when none is in progress;
 * otherwise it ends the current cable, and the origin recorded on that master cable decides which
 * targets are valid. Roofs and channel elements add route points, a free last connector lets a
 * cable be continued, and anything else ends the cable. Type checks against the spot, splitter or
 * conjunction run before a cable starts or ends, and ShowPreview only moves and tints the loose
 * cable end.
 */
using UnityEngine;

public class SolarCableItem : UtilityItem
{
    /// <summary>
    /// Set per item asset: Plus draws red and Minus black, and every compatibility check compares
    /// spot, splitter and conjunction types against it.
    /// </summary>
    [SerializeField]
    private SolarCableType solarCableType;
    /// <summary>
    /// Connector returned by the last AddPointToLastCable on a channel element or cable spot. The
    /// roof path discards its connector, so this keeps the previous one there, and it is cleared
    /// when a hit ends the cable.
    /// </summary>
    protected SolarConnector _connector;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        // Runs before any dispatch so the controller, which every solar cable item shares, holds
        // this item's colour and type before a point is added.
        EstablishCurrentSolarCable();

        if (toolAction is SolarCableSpot solarSpot)
        {
            EstablishSolarSpotAction(hit, solarSpot);
        }
        else if (toolAction is Roof)
        {
            // Route point on the roof; the connector it creates is discarded, so _connector is
            // left as it was.
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.AddPointToLastCable(hit, hit.transform, out _);
            EndCableIfUsedUp();
        }
        else if (toolAction is ChannelElement)
        {
            HandleChannelElementConnection(hit);
        }
        else if (toolAction is SolarConnector solarConnector)
        {
            // A cable continues only from a connector that is not plugged into a spot and is
            // flagged as its cable's last; any other connector is ignored without ending anything.
            if (solarConnector.connectedSolarPoint == null && solarConnector.LastConnection)
            {
                HandleSolarConnectorConnection(hit, solarConnector);
            }
        }
        else
        {
            // Any other target ends the cable in progress.
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            _connector = null;
        }
    }

    private void HandleChannelElementConnection(RaycastHit hit)
    {
        // Without a cable in progress a channel element is ignored, so it can never start a cable.
        if (Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable == null)
            return;

        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.AddPointToLastCable(hit, hit.transform, out _connector);
        EndCableIfUsedUp();
    }

    /// <summary>
    /// A cable used up on a route point ends there, its last connector free to continue.
    /// </summary>
    private void EndCableIfUsedUp()
    {
        if (Singleton<InventoryController>.Instance.SpawnedItem == null)
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
    }

    private void HandleSolarConnectorConnection(RaycastHit hit, SolarConnector solarConnector)
    {
        // A connector already plugged into a spot is a finished cable end and is not continued.
        if (solarConnector.connectedSolarPoint != null)
        {
            Debug.LogWarning($"{solarConnector} is attached to solar cable spot, cannot continue it.");
            return;
        }

        // Only a cable of the same polarity may continue from the connector; for example, a Minus
        // item on a Plus connector only logs.
        if (solarConnector.cableType != solarCableType)
        {
            Debug.LogWarning($"Cable types don't match.");
            return;
        }

        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.ContinueCable(hit);
    }

    private void EstablishSolarSpotAction(RaycastHit hit, SolarCableSpot solarSpot)
    {
        //Create new solar cable
        if (Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable == null && !solarSpot.takenByAnotherConnector)
        {
            // No cable exists yet, so a rejected start spot returns without ending anything.
            if (!IsSpotCompatibleWithCurrentCableType(solarSpot))
                return;

            // The conjuction point at the roof shouldn't be start of any cable
            if (solarSpot is SolarConjuctiveSpot scs && scs.IsRoofSpot)
                return;

            // The hit collider's object is handed to the controller as the start of the new master
            // cable.
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.CreateMasterCable(hit.collider.gameObject);
        }
        else if (!solarSpot.takenByAnotherConnector) //Finish existing solar cable
        {
            // currentMasterCable is non-null here: for a free spot the null case was taken by the
            // first branch, and the origin switch relies on that.
            HandleSolarCableOriginConnection(hit, solarSpot);

            // The cable ends whether or not the origin handler connected it, so a rejected end
            // spot also drops the cable in progress.
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
        }
        else if (solarSpot.takenByAnotherConnector)
        {
            // A taken spot ends any cable in progress, and with none in progress it cannot start
            // one.
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            Debug.LogWarning($"{solarSpot} already taken");
        }
    }

    private void HandleSolarCableOriginConnection(RaycastHit hit, SolarCableSpot solarSpot)
    {
        // The origin kind of the master cable picks which targets may end it; for example, a cable
        // started at a panel may only end on a non-exit SolarSpot.
        switch (Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable.cableOrigins)
        {
            case SolarMasterCable.SolarCableOrigins.Panel:
                HandlePanelConnection(solarSpot, hit);
                break;
            case SolarMasterCable.SolarCableOrigins.Splitter:
                HandleSplitterConnection(solarSpot, hit);
                break;
            case SolarMasterCable.SolarCableOrigins.Conjuction:
                HandleConjuctionConnection(solarSpot, hit);
                break;
            case SolarMasterCable.SolarCableOrigins.Energy:
                HandleEnergyConnection(solarSpot, hit);
                break;
            case SolarMasterCable.SolarCableOrigins.Inverter:
                HandleInverterConnection(solarSpot, hit);
                break;
            default:
                Debug.LogError("Unknown cable origin.");
                break;
        }
    }

    private void HandlePanelConnection(SolarCableSpot cableSpot, RaycastHit hit)
    {
        // Panel cables end only on a SolarSpot, and its exit spot is kept for cables coming from a
        // conjunction point.
        if (cableSpot is SolarSpot solarSpot)
        {
            if (solarSpot.exitSpot)
            {
                Debug.LogWarning($"Cables that go from panel to splitter should not go to the exit spot.");
                return;
            }
            else
            {
                TrySolarSpotConnection(hit, solarSpot);
            }
        }
        else
        {
            // EndCable runs here and again in the caller after this returns.
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            Debug.LogError($"Connecting device cable to {typeof(SolarCableSpot)} other than {typeof(SolarSpot)} is not valid.");
        }
    }

    private void HandleSplitterConnection(SolarCableSpot cableSpot, RaycastHit hit)
    {
        // Targets are tried in order: a SolarSpot (non-exit only), then a spot under a SolarPanel,
        // then a conjuctive spot, so a SolarSpot under a panel takes the first branch.
        if (cableSpot is SolarSpot solarSpot)
        {
            if (solarSpot.exitSpot)
            {
                Debug.LogWarning($"Cables that go from panel to splitter should not go to the exit spot.");
                return;
            }
            else
            {
                TrySolarSpotConnection(hit, solarSpot);
            }
        }
        else if (cableSpot.GetComponentInParent<SolarPanel>())
        {
            ConnectToCableSpot(hit, cableSpot);
        }
        else if (cableSpot is SolarConjuctiveSpot)
        {
            // ConnectToCableSpot also marks the conjunction of a conjuctive spot as taken.
            ConnectToCableSpot(hit, cableSpot);

            // The objective follows this item's polarity, so a cable of any other type counts for
            // neither.
            if (solarCableType == SolarCableType.Minus && QuestManager.currentQuest != null)
                QuestManager.currentQuest.IncrementObjective(QuestObjectiveType.SolarMinusCableRoofInstallation);
            if (solarCableType == SolarCableType.Plus && QuestManager.currentQuest != null)
                QuestManager.currentQuest.IncrementObjective(QuestObjectiveType.SolarPlusCableRoofInstallation);
        }
        else
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            Debug.LogError($"Invalid connection goal.");
        }
    }

    private void HandleConjuctionConnection(SolarCableSpot cableSpot, RaycastHit hit)
    {
        // Conjunction cables must land on a splitter's exit spot, or on a conjuctive spot under an
        // inverter.
        if (cableSpot is SolarSpot solarSpot)
        {
            if (!solarSpot.exitSpot)
            {
                Debug.LogWarning($"Cables that go from conjuctive point to splitter should go to the exit spot.");
                return;
            }
            else
            {
                if (TrySolarSpotConnection(hit, solarSpot))
                {
                    // The conjunction is marked taken only when the spot is also a conjuctive
                    // spot.
                    if (cableSpot is SolarConjuctiveSpot sportConjuctiveSpot)
                    {
                        sportConjuctiveSpot.conjunction.Taken = true;
                    }

                    // Here the objective is counted only after a successful connection, and
                    // through the quest manager instance.
                    if (solarCableType == SolarCableType.Minus)
                        DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarMinusCableRoofInstallation);
                    if (solarCableType == SolarCableType.Plus)
                        DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarPlusCableRoofInstallation);
                }
            }
        }
        else if (cableSpot.GetComponentInParent<Inverter>())
        {
            // Under an inverter only a conjuctive spot is accepted; any other spot falls through
            // without a log, and the caller still ends the cable.
            if (cableSpot is SolarConjuctiveSpot solarConjuctiveSpot)
            {
                if (TrySolarSpotConnection(hit, solarConjuctiveSpot))
                {
                    // After each successful connection the inverter re-checks whether it can be
                    // assembled.
                    cableSpot.GetComponentInParent<Inverter>().CheckIfAssemblingPossible();
                }
            }
        }
        else
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            Debug.LogError($"Connecting conjuction cable to {typeof(SolarCableSpot)} other than {typeof(SolarSpot)} or Inverter is not valid.");
        }
    }

    private void HandleEnergyConnection(SolarCableSpot cableSpot, RaycastHit hit)
    {
        // Energy storage cables end only on a non-conjuctive spot under an inverter; for example,
        // an inverter's conjuctive spot is refused and ends the cable.
        if (!(cableSpot is SolarConjuctiveSpot) && cableSpot.GetComponentInParent<Inverter>())
        {
            if (TrySolarSpotConnection(hit, cableSpot))
            {
                cableSpot.GetComponentInParent<Inverter>().CheckIfAssemblingPossible();
            }
        }
        else
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            Debug.LogError("Energy storage can only be connected to Inverter.");
        }
    }

    private void HandleInverterConnection(SolarCableSpot cableSpot, RaycastHit hit)
    {
        // The inverter re-checked later is the one the cable started from, found through the
        // master cable's starting spot rather than the target's parent.
        Inverter inverter = Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable.startingSpot.GetComponentInParent<Inverter>();

        // An energy storage target is tried first; otherwise only a conjuctive spot with a
        // conjunction object is accepted.
        if (cableSpot.GetComponentInParent<EnergyStorage>())
        {
            if (TrySolarSpotConnection(hit, cableSpot))
            {
                inverter.CheckIfAssemblingPossible();
            }
        }
        else if (cableSpot is SolarConjuctiveSpot solarConjuctiveSpot && solarConjuctiveSpot.conjunction != null)
        {
            if (TrySolarSpotConnection(hit, solarConjuctiveSpot))
            {
                inverter.CheckIfAssemblingPossible();
            }
        }
        else
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
            Debug.LogError("Inverted solar cable can only go to conjuction point or energy storage.");
        }
    }

    /// <summary>
    /// Ends the master cable on a spot: after the type check, the last point goes to the spot's
    /// attach position, the spot becomes the cable's ending spot, and spot and connector are linked
    /// both ways. When the types don't match it returns false and changes nothing.
    /// </summary>
    private bool TrySolarSpotConnection(RaycastHit hit, SolarCableSpot solarSpot)
    {
        if (!IsSpotCompatibleWithCurrentCableType(solarSpot))
            return false;

        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.AddPointToLastCable(hit, solarSpot.cableAttachPosition, out _connector);
        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable.endingSpot = solarSpot;

        solarSpot.SolarConnector = _connector;
        _connector.connectedSolarPoint = solarSpot;
        // Disabled colliders aren't hit by raycasts, so the plugged-in connector can no longer be
        // picked as a SolarConnector target.
        _connector.connectorCollider.enabled = false;

        return true;
    }

    /// <summary>
    /// Same steps as TrySolarSpotConnection but with no result, plus marking a conjuctive spot's
    /// conjunction as taken.
    /// </summary>
    private void ConnectToCableSpot(RaycastHit hit, SolarCableSpot cableSpot)
    {
        if (!IsSpotCompatibleWithCurrentCableType(cableSpot))
            return;

        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.AddPointToLastCable(hit, cableSpot.cableAttachPosition, out _connector);
        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable.endingSpot = cableSpot;

        if (cableSpot is SolarConjuctiveSpot solarConjuctiveSpot)
        {
            solarConjuctiveSpot.conjunction.Taken = true;
        }

        cableSpot.SolarConnector = _connector;
        _connector.connectedSolarPoint = cableSpot;
        _connector.connectorCollider.enabled = false;
    }

    /// <summary>
    /// White spots refuse every cable. Otherwise the rule depends on the spot kind: splitter spots
    /// defer to their splitter's type, conjuctive spots to their conjunction or initial type, and
    /// other spots to their own initial type.
    /// </summary>
    private bool IsSpotCompatibleWithCurrentCableType(SolarCableSpot cableSpot)
    {
        if (cableSpot.initialEstablishedType == SolarCableType.White)
        {
            return false;
        }

        if (cableSpot is SolarSpot solarSplitterSpot)
        {
            return IsSplitterSpotCompatible(solarSplitterSpot);
        }
        else if (cableSpot is SolarConjuctiveSpot solarConjuctiveSpot)
        {
            return IsConjuctiveSpotCompatible(solarConjuctiveSpot);
        }
        else
        {
            return IsCableSpotCompatible(cableSpot);
        }
    }

    private bool IsSplitterSpotCompatible(SolarSpot splitterSpot)
    {
        // None lets the splitter take either polarity; for example, a Plus cable is refused by a
        // splitter established as Minus and accepted by a None splitter.
        if (splitterSpot.splitter.establishedType != SolarCableType.None && splitterSpot.splitter.establishedType != solarCableType)
        {
            Debug.Log($"You are trying to attach {solarCableType} cable to splitter that has established type as {splitterSpot.splitter.establishedType}");
            return false;
        }
        return true;
    }

    private bool IsConjuctiveSpotCompatible(SolarConjuctiveSpot solarConjuctiveSpot)
    {
        // Without a conjunction, the initial type must equal this cable's type exactly, so a None
        // spot refuses both Plus and Minus; with a conjunction, None on it accepts any type.
        if (solarConjuctiveSpot.conjunction == null && solarConjuctiveSpot.initialEstablishedType != solarCableType)
        {
            Debug.Log($"You are trying to attach {solarCableType} cable to conjuctive spot that has established type as {solarConjuctiveSpot.initialEstablishedType}");
            return false;
        }
        else if (solarConjuctiveSpot.conjunction != null && solarConjuctiveSpot.conjunction.establishedCableType != SolarCableType.None && solarConjuctiveSpot.conjunction.establishedCableType != solarCableType)
        {
            Debug.Log($"You are trying to attach {solarCableType} cable to conjuctive spot that has established type as {solarConjuctiveSpot.conjunction.establishedCableType}");
            return false;
        }
        return true;
    }

    private bool IsCableSpotCompatible(SolarCableSpot cableSpot)
    {
        // None accepts any cable; otherwise the types must match.
        if (cableSpot.initialEstablishedType != SolarCableType.None && cableSpot.initialEstablishedType != solarCableType)
        {
            Debug.Log($"You are trying to attach {solarCableType} cable to splitter that has established type as {cableSpot.initialEstablishedType}");
            return false;
        }
        return true;
    }
    /// <summary>
    /// Sets the controller's default cable colour from the polarity and publishes the type through
    /// the static SolarCablesController.currentlyPlacedCableType.
    /// </summary>
    private void EstablishCurrentSolarCable()
    {
        switch (solarCableType)
        {
            case SolarCableType.Plus:
                Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.defaultCableColor = Color.red;
                break;
            case SolarCableType.Minus:
                Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.defaultCableColor = Color.black;
                break;
            default:
                // Any type other than Plus or Minus, White included, keeps the previous colour.
                Debug.LogWarning("Your solar cable type is set to None, leaving default cable color.");
                break;
        }

        SolarCablesController.currentlyPlacedCableType = solarCableType;
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        // Runs only while this instance is the player's current item.
        if (HouseBuilder.Player.ActionController.CurrentItem != this)
        {
            return;
        }

        // The loose cable end follows the hit point. Its colour hints at the target: green for
        // roof and channel route points, blue for a cable spot, red for any other target.
        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.FollowRaycast(hit.point);

        if (toolAction is Roof)
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.SetCableColor(Color.green);
        }
        else if (toolAction is ChannelElement)
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.SetCableColor(Color.green);
        }
        else if (toolAction is SolarCableSpot)
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.SetCableColor(Color.blue);
        }
        else
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.SetCableColor(Color.red);
        }
    }

    public override void CancelUsage()
    {
        // Ends any cable in progress on the shared controller.
        Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.EndCable();
    }
}
