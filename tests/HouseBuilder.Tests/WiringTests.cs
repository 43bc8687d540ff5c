/*
 * Exercises wiring in a built house: cables between fuse, pattress box and lamps, the assembling
 * mini-game, a carried plug in a socket, aluminium removal by hammer and the cable detector.
 * Mini-game parts sit on the Assembling layer near height 10 and are clicked through the camera
 * kept in view, which must be set first.
 */
using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;
using static UnityEngine.EngineHost;
using static Rig;
using static Scenery;
using UnityEngine.UI;
using Xunit;
using static CableKit;

public class WiringTests : GameTest
{
    private Camera view;

    /// <summary>A part of a mini-game of the fitting view, before its camera.</summary>
    private T Part<T>(string name, float x, float y, params (string, object)[] fields) where T : Component
    {
        // Places the part at (x, 10 + y, 2), so y is relative to the assembling controller at
        // height 10.
        T part = Make<T>(name, null, fields).On(Assembling);
        part.transform.position = new Vector3(x, 10 + y, 2);
        return part;
    }

    private void Click(Component part, float dx = 0)
    {
        // Points the mouse at the part, dx world units to its right, waits a frame so the pointer
        // registers, fires Use and gives the click two frames.
        SetMousePosition(view.WorldToScreenPoint(part.transform.position + Vector3.right * dx));
        RunFrames(1);
        PerformAction("Use");
        RunFrames(2);
    }

    /// <summary>Picks the plug up and drops it by the terminal.</summary>
    private void Drop(Component plug, Component terminal)
    {
        Click(plug);
        Click(terminal, 0.15f);
    }

    [Fact]
    public void AFedBoxOffersTheFittingForItsDevicesAndPowersThem()
    {
        Build();
        Wire();
        Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = Fuse(At(-0.9f));
        PattresCableSpot box = Pattress(At(-0.6f));
        var controller = box.GetComponentInParent<PattresCablesController>();
        var toLamps = new[] { -0.3f, 0.6f }.Select(x => Under<PattresCableSpot>(controller, "ToLamp", At(x))).ToArray();
        var lamps = new[] { 0f, 0.3f }.Select(x => Device(At(x))).ToArray();
        var lampBody = lamps[0].GetComponentInParent<DeviceCablesController>().On(Interactable, 0.3f);
        // Fitting names the single active spot; it follows how many devices the box feeds.
        string Fitting() => new[] { "socketSpot", "switchSpot", "doubleSwitchSpot" }.Single(f => Get<Component>(controller, f).gameObject.activeSelf);
        Color Switch() => Get<Image>(controller, "singleSwitchIcon").color;

        // Feed only: socket spot, switch icon at alpha 0.3, and the lamp can be neither assembled
        // nor powered.
        Lay(fuse, box);
        Assert.Equal(("socketSpot", new Color(1, 1, 1, 0.3f)), (Fitting(), Switch()));
        Aim(lampBody);
        Assert.Equal("Assembling not possible", PromptText("interaction"));
        Assert.False(lamps[0].deviceCablesController.SendsPower());
        // One lamp gives the switch spot, a white icon and an assemblable lamp; a second, laid the
        // other way, gives the double switch and both devices in order.
        Lay(toLamps[0], lamps[0]);
        Assert.Equal(("switchSpot", Color.white), (Fitting(), Switch()));
        Aim(lampBody);
        Assert.Equal("Press E to start assembling", PromptText("interaction"));
        Lay(lamps[1], toLamps[1]);
        Assert.Equal("doubleSwitchSpot", Fitting());
        Assert.Equal(lamps.Select(l => l.deviceCablesController.device), controller.ConnectedDevices);

        Use(fuse.linkedFuse, "InteractGeneral");
        Assert.True(controller.powered && lamps.All(l => l.GetComponentInParent<Lamp>().powered));
        // The state display follows the fitting view's result.
        var state = Get<SpotStateData[]>(controller, "stateSpots")[0];
        var fitting = Get<AssemblingSpot>(controller, "doubleSwitchSpot");
        // The state reads NotWorking until the assemblable is marked correct and the message is
        // resent.
        fitting.LinkedAssemblable = Make<Assemblable>("DoubleSwitch");
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("NotWorking", State(state));
        fitting.LinkedAssemblable.CorrectlyAssembled = true;
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("Working", State(state));
    }

    [Fact]
    public void PlugsScrewsClipsInsulationAndALivePhase()
    {
        Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tip("ElectricShock");
        FuseSpot fuse = Fuse(At(-0.9f));
        // The spot sits under a shock source fed by the fuse, so the live cable shocks once the
        // fuse is on.
        var spot = Make<AssemblingSpot>("Switch", Make<SimpleFuseShockSource>("Box", null, ("poweringFuse", fuse.linkedFuse)).transform);
        spot.LinkedAssemblable = Make<Assemblable>("Switch");
        var assembling = Make<AssemblingController>("Assembling");
        (assembling.CurrentSpot, assembling.transform.position) = (spot, Vector3.up * 10);
        view = assembling.assemblingCamera;
        var damage = Make<DamageManager>("Damage", null, ("playerCameraShake", Make<CameraShake>("Shake")));
        var vignette = Get<CanvasGroup>(damage, "damageCanvasOpacity");
        vignette.alpha = 0;

        var screw = Part<Screw>("Screw", 0.3f, 0.1f, ("screwingDuration", 0.1f), ("unscrewingDistance", 0.05f));
        var terminal = Part<ScrewPoint>("Terminal", 0.3f, 0, ("screw", screw));
        terminal.attachmentPoint.localPosition = Vector3.back * 0.1f;
        var neutral = Part<CablePlug>("Neutral", -0.5f, 0, ("goal", new[] { terminal }), ("initialParent", spot.LinkedAssemblable.gameObject));
        var live = Part<CablePlug>("Live", -0.5f, -0.4f, ("goal", new[] { terminal }), ("phaseCable", true));
        var clip = Part<TerminalClips>("Clip", 0.3f, -0.9f);
        clip.attachmentPoint.localPosition = new Vector3(0, 0.15f, -0.1f);
        var wire = Part<BrokenCablePlug>("Wire", -0.5f, -0.9f, ("goal", new[] { clip }), ("initialParent", spot.LinkedAssemblable.gameObject));
        var insulation = new[] { Part<CableInsulationRemover>("InsulationA", -0.9f, -0.9f, ("endPosition", Vector3.left)), Part<CableInsulationRemover>("InsulationB", -0.9f, -1.2f) };
        var sleeve = Make<CableInsulationController>("Insulation", null, ("cableInsulations", insulation.ToList()));
        // Raycasts from the assembling camera against the Assembling layer only (mask 1 <<
        // Assembling).
        Make<InterfaceInteraction>("Interaction", null, ("interactAction", Reference("Use")), ("originCamera", view),
            ("layerMask", (LayerMask)(1 << Assembling)), ("_controller", assembling));
        Use(fuse.linkedFuse, "InteractGeneral");
        assembling.ForceOpen();

        // Touching the live cable raises the damage vignette and shows the ElectricShock tip.
        Click(live);
        RunSeconds(0.5f);
        Assert.True(vignette.alpha > 0);
        Assert.Equal("ElectricShock", TutorialManager.currentTutorial.tutorialName);
        Vector3 start = neutral.transform.position;
        // On a closed terminal the plug returns to its start; after the terminal is clicked, the
        // same drop plugs it at the attachment point.
        foreach (bool open in new[] { false, true })
        {
            if (open) Click(terminal);
            Drop(neutral, terminal);
            Assert.Equal((open, open ? terminal.attachmentPoint.position : start), (neutral.Plugged, neutral.transform.position));
        }
        Click(screw);
        Click(neutral);
        Assert.True(neutral.CorrectlyPlugged && !terminal.IsEmpty);

        // pressed is the clip state after the first click of a pass: pressed clips refuse the
        // wire, released ones take it.
        foreach (bool pressed in new[] { true, false })
        {
            Click(clip);
            Drop(wire, clip);
            Assert.Equal(!pressed, wire.Plugged);
        }
        Click(clip);
        Click(wire);
        Assert.True(wire.CorrectlyPlugged && clip.ClipsPressed);

        // The sleeve stays while any insulation piece is left.
        foreach (var piece in insulation)
        {
            Assert.True(sleeve.gameObject.activeSelf);
            Click(piece);
            RunSeconds(0.5f);
        }
        Assert.False(sleeve.gameObject.activeSelf || insulation[0].gameObject.activeSelf);
    }

    [Fact]
    public void ACarriedPlugPowersItsDeviceFromASocketWithinReach()
    {
        Build();
        FuseSpot fuse = Fuse(At(-0.9f));
        // The socket's source is fed by the fuse; the cable range caps the plug at 3 units from
        // the lamp.
        var lamp = Device(At(0.4f, 1)).GetComponentInParent<Lamp>();
        lamp.turnedOn = true;
        var plug = Under<Plug>(lamp, "Plug", At(0.4f, 1.2f), ("dropAction", Reference("Drop")), ("controlledDevice", lamp)).On(Interactable);
        Make<DeviceSwitch>("Switch", lamp.transform, ("controlledDevice", lamp), ("plug", plug));
        Make<CablesRange>("Range", lamp.transform, ("centralPoint", lamp.transform), ("plug", plug), ("maxDistance", 3f));
        var source = Make<StaticPowerSource>("Wall", null, ("linkedFuse", fuse.linkedFuse));
        var socket = Under<StaticPlugPoint>(source, "Socket", At(-0.4f, 1)).On(Interactable);
        Use(fuse.linkedFuse, "InteractGeneral");

        // Walking back a second while carrying the plug leaves the player about 3 units from the
        // lamp (one decimal place).
        Use(plug, "Interact");
        HoldKey(KeyCode.S);
        RunSeconds(1);
        ReleaseKey(KeyCode.S);
        Assert.Equal(3f, Vector3.Distance(Player.transform.position, lamp.transform.position), 1);
        // Using the socket plugs and powers the lamp; using it again unplugs it while the plug
        // stays carried.
        Use(socket, "Interact");
        Assert.True(lamp.powered && plug.PlugPoint == socket && source.ConnectedDevices.Contains(lamp));
        Use(socket, "Interact");
        Assert.False(lamp.powered || source.ConnectedDevices.Contains(lamp));
        Assert.Same(plug, ItemToCarry.CurrentlyCarried);
    }

    /// <summary>
    /// Hammer held, a 0.6-long cable at height 1.6 and an outlet at (0.5, 1.2), then the controller
    /// tracking them.
    /// </summary>
    private static AluminumCablesController Elements(out AluminumElementAction cable, out AluminumElementAction outlet)
    {
        Build();
        Hold<HammerItem>("Item_Hammer");
        cable = Solid<AluminumElementAction>("OldCable", At(0, 1.6f), 0, new Vector3(0.6f, 0.05f, 0.05f));
        outlet = Solid<AluminumElementAction>("OldOutlet", At(0.5f, 1.2f), 0, Vector3.one * 0.1f);
        outlet.elementType = AluminumElementType.Outlet;
        return Make<AluminumCablesController>("Aluminum", null, ("cableRemovingParticleEffect", Prefab<Transform>("Dust").gameObject));
    }

    [Fact]
    public void AluminumElementsRaiseTheObjectiveAndComeOffByHammer()
    {
        var controller = Elements(out var cable, out var outlet);
        // Reset to 0 so the test sees the controller set it to the element count, 2.
        QuestObjective removing = Quest(QuestObjectiveType.AluminumElementsRemoving);
        removing.requiredAmount = 0;
        Make<QuestProgressBar>("QuestBar", null, ("objectiveEntryPrefab", Prefab<QuestObjectiveEntry>("Entry")));
        int done = 0;
        controller.onAllCablesDestroyed.AddListener(() => done++);
        // A hit with no channel leaves the cable in place.
        Use(cable);
        Assert.True(cable);
        Assert.Equal(2, removing.requiredAmount);
        // With a channel along the cable and the cable laid to the outlet, both are gone a frame
        // later, the objective counts 2 and the event fires once.
        Channel(At(0, 1.6f) + Vector3.forward * 0.05f, 0.6f);
        Lay(cable, outlet);
        RunFrames(1);
        Assert.False(cable || outlet);
        Assert.Equal((2, 1), (removing.currentAmount, done));
    }

    [Fact]
    public void AluminumElementsRegisterWithoutAQuest()
    {
        var controller = Elements(out _, out var outlet);
        // Without a quest both elements still register; one hit removes the outlet.
        RunFrames(1);
        Assert.Equal(2, controller.CableCount);
        Use(outlet);
        Assert.Equal(1, controller.CableCount);
    }

    [Fact]
    public void TheDetectorShowsCablesWhileHeld()
    {
        Build();
        QuestObjective found = Quest(QuestObjectiveType.FindCablesWithDetector);
        var renderer = ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.UniversalRendererData>();
        var cableView = ScriptableObject.CreateInstance<UnityEngine.Experimental.Rendering.Universal.RenderObjects>();
        cableView.SetActive(false);
        renderer.rendererFeatures.Add(cableView);
        // Holding Use for 0.2 s with a 0.05 s interval enables the render feature and counts
        // toward the objective; release disables it a frame later.
        Hold<CableDetectorItem>("Item_CableDetector", ("rendererData", renderer), ("draggingUsage", true), ("useInterval", 0.05f));
        HoldAction("Use");
        RunSeconds(0.2f);
        Assert.True(cableView.isActive && found.currentAmount > 0);
        ReleaseAction("Use");
        RunFrames(1);
        Assert.False(cableView.isActive);
    }
}
