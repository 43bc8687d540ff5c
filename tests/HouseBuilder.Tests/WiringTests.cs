using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CableKit;

public class WiringTests : GameTest
{
    private Camera view;

    /// <summary>A part of the fitting view's mini-game, on the assembling layer before its camera.</summary>
    private T Part<T>(string name, float x, float y, params (string, object)[] fields) where T : Component
    {
        T part = Scenery.Make<T>(name, null, fields);
        part.gameObject.layer = Rig.Assembling;
        part.transform.position = new Vector3(x, 10 + y, 2);
        part.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        return part;
    }

    private void Click(Component part, float dx = 0)
    {
        EngineHost.SetMousePosition(view.WorldToScreenPoint(part.transform.position + Vector3.right * dx));
        EngineHost.RunFrames(1);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void TheFedBoxOffersTheFittingForItsDevicesAndPassesTheFusePowerToThem()
    {
        Rig.Build();
        Wire();
        Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = Fuse(At(-0.9f));
        PattresCableSpot box = Pattress(At(-0.6f));
        var controller = box.GetComponentInParent<PattresCablesController>();
        var toLamps = new[] { -0.3f, 0.6f }.Select(x => Under<PattresCableSpot>(controller, "ToLamp", At(x))).ToArray();
        var lamps = new[] { 0f, 0.3f }.Select(x => Device(At(x))).ToArray();
        var lampBody = lamps[0].GetComponentInParent<DeviceCablesController>();
        lampBody.gameObject.layer = Rig.Interactable;
        lampBody.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.4f);
        string Fitting() => new[] { "socketSpot", "switchSpot", "doubleSwitchSpot" }.Single(f => EngineHost.Get<Component>(controller, f).gameObject.activeSelf);
        (Color, Color) Icons() => (EngineHost.Get<Image>(controller, "singleOutletIcon").color, EngineHost.Get<Image>(controller, "singleSwitchIcon").color);
        Color faded = new Color(1, 1, 1, 0.3f);

        Lay(fuse, box);
        Assert.Equal(("socketSpot", (Color.white, faded)), (Fitting(), Icons()));
        Rig.Aim(lampBody);
        Assert.Equal("Assembling not possible", Rig.PromptText("interaction"));
        Lay(toLamps[0], lamps[0]);
        Assert.Equal(("switchSpot", (faded, Color.white)), (Fitting(), Icons()));
        Assert.Same(controller, lampBody.connectedPattresBox);
        Rig.Aim(lampBody);
        Assert.Equal("Press E to start assembling", Rig.PromptText("interaction"));
        Lay(lamps[1], toLamps[1]);
        Assert.Equal("doubleSwitchSpot", Fitting());
        Assert.Equal(lamps.Select(l => l.deviceCablesController.device), controller.ConnectedDevices);

        Use(fuse.linkedFuse, "InteractGeneral");
        Assert.True(controller.powered && lamps.All(l => l.GetComponentInParent<Lamp>().powered));
        // The state display follows what the fitting view leaves on the current fitting.
        var state = EngineHost.Get<SpotStateData[]>(controller, "stateSpots")[0];
        var fitting = EngineHost.Get<AssemblingSpot>(controller, "doubleSwitchSpot");
        Assert.Equal("NotConnected", State(state));
        fitting.LinkedAssemblable = Scenery.Make<Assemblable>("DoubleSwitch");
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("NotWorking", State(state));
        fitting.LinkedAssemblable.CorrectlyAssembled = true;
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("Working", State(state));
    }

    [Fact]
    public void PlugsDropOnOpenFreeTerminalsScrewsAndClipsHoldThemInsulationPeelsAndALivePhaseShocks()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tips("ElectricShock");
        Wire();
        Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = Fuse(At(-0.9f));
        PattresCableSpot box = Pattress(At(-0.6f));
        Lay(fuse, box);
        var spot = EngineHost.Get<AssemblingSpot>(box.pattresCablesController, "switchSpot");
        spot.LinkedAssemblable = Scenery.Make<Assemblable>("Switch");
        var assembling = Scenery.Make<AssemblingController>("Assembling");
        (assembling.CurrentSpot, assembling.transform.position) = (spot, Vector3.up * 10);
        view = assembling.assemblingCamera;
        var damage = Scenery.Make<DamageManager>("Damage", null, ("playerCameraShake", Scenery.Make<CameraShake>("Shake")));
        var vignette = EngineHost.Get<CanvasGroup>(damage, "damageCanvasOpacity");
        vignette.alpha = 0;

        var screws = new[] { Part<Screw>("ScrewA", 0.3f, 0.1f, ("screwingDuration", 0.1f), ("unscrewingDistance", 0.05f)), Part<Screw>("ScrewB", 0.3f, -0.5f) };
        var terminals = screws.Select((s, i) => Part<ScrewPoint>("Terminal" + i, 0.3f, -0.4f * i, ("screw", s))).ToArray();
        foreach (var t in terminals) t.attachmentPoint.localPosition = Vector3.back * 0.1f;
        var neutral = Part<CablePlug>("Neutral", -0.5f, 0, ("goal", new[] { terminals[0] }), ("initialParent", spot.LinkedAssemblable.gameObject));
        var live = Part<CablePlug>("Live", -0.5f, -0.4f, ("goal", terminals), ("phaseCable", true), ("linkedAssemblingSpot", spot));
        var clip = Part<TerminalClips>("Clip", 0.3f, -0.9f);
        clip.attachmentPoint.localPosition = new Vector3(0, 0.15f, -0.1f);
        var wire = Part<BrokenCablePlug>("Wire", -0.5f, -0.9f, ("goal", new[] { clip }), ("initialParent", spot.LinkedAssemblable.gameObject));
        var insulation = new[] { Part<CableInsulationRemover>("InsulationA", -0.9f, -0.9f, ("endPosition", Vector3.left)), Part<CableInsulationRemover>("InsulationB", -0.9f, -1.2f) };
        var sleeve = Scenery.Make<CableInsulationController>("Insulation", null, ("cableInsulations", insulation.ToList()));
        Scenery.Make<InterfaceInteraction>("Interaction", null, ("interactAction", Rig.Reference("Use")), ("originCamera", view),
            ("layerMask", (LayerMask)(1 << Rig.Assembling)), ("_controller", assembling));
        Use(fuse.linkedFuse, "InteractGeneral");
        assembling.ForceOpen();

        Click(live);
        EngineHost.RunSeconds(0.5f);
        Assert.True(vignette.alpha > 0);
        Assert.Equal("ElectricShock", TutorialManager.currentTutorial.tutorialName);
        Vector3 start = neutral.transform.position;
        foreach (bool open in new[] { false, true })
        {
            if (open) Click(terminals[0]);
            Click(neutral);
            Click(terminals[0], 0.2f);
            Assert.Equal((open, open ? terminals[0].attachmentPoint.position : start), (neutral.Plugged, neutral.transform.position));
        }
        Click(screws[0]);
        Click(neutral);
        Assert.True(neutral.CorrectlyPlugged && !terminals[0].IsEmpty);

        foreach (bool pressed in new[] { true, false })
        {
            Click(clip);
            Click(wire);
            Click(clip, 0.1f);
            Assert.Equal(!pressed, wire.Plugged);
        }
        Click(clip);
        Click(wire);
        Assert.True(wire.CorrectlyPlugged && clip.ClipsPressed);

        foreach (var piece in insulation)
        {
            Assert.True(sleeve.gameObject.activeSelf);
            Click(piece);
            EngineHost.RunSeconds(0.5f);
        }
        Assert.False(sleeve.gameObject.activeSelf || insulation[0].gameObject.activeSelf);
    }

    [Fact]
    public void ACarriedPlugPowersItsDeviceFromAFreeSocketAndKeepsThePlayerWithinReach()
    {
        Rig.Build();
        FuseSpot fuse = Fuse(At(-0.9f));
        var lamp = Scenery.Make<Lamp>("WorkLight", null, ("bulbSlots", new System.Collections.Generic.List<BulbSingleSpot>()));
        lamp.turnedOn = true;
        lamp.transform.position = new Vector3(0.4f, 1, 1);
        var plug = Rig.Solid<Plug>("Plug", lamp.transform.position, Rig.Interactable, Vector3.one * 0.1f);
        EngineHost.Set(plug, "dropAction", Rig.Reference("Drop"));
        plug.controlledDevice = lamp;
        Scenery.Make<DeviceSwitch>("Switch", lamp.transform, ("controlledDevice", lamp), ("plug", plug));
        Scenery.Make<CablesRange>("Range", lamp.transform, ("centralPoint", lamp.transform), ("plug", plug), ("maxDistance", 3f));
        var source = Scenery.Make<StaticPowerSource>("Wall", null, ("linkedFuse", fuse.linkedFuse));
        var socket = Rig.Solid<StaticPlugPoint>("Socket", new Vector3(-0.4f, 1, 1), Rig.Interactable, Vector3.one * 0.1f);
        socket.transform.SetParent(source.transform, true);
        Use(fuse.linkedFuse, "InteractGeneral");

        Use(plug, "Interact");
        Assert.Same(plug, ItemToCarry.CurrentlyCarried);
        foreach (var (key, time) in new[] { (KeyCode.S, 1f), (KeyCode.W, 0.5f) })
        {
            EngineHost.HoldKey(key);
            EngineHost.RunSeconds(time);
            EngineHost.ReleaseKey(key);
            Assert.InRange(Vector3.Distance(Rig.Player.transform.position, lamp.transform.position), 0.5f, 3.05f);
        }
        Rig.Aim(socket);
        Assert.Equal("Plug in", Rig.PromptText("interaction"));
        Use(socket, "Interact");
        Assert.True(lamp.powered && plug.PlugPoint == socket && source.ConnectedDevices.Contains(lamp));
        Use(socket, "Interact");
        Assert.False(lamp.powered || source.ConnectedDevices.Contains(lamp));
        Assert.Same(plug, ItemToCarry.CurrentlyCarried);
    }

    private static AluminumCablesController Elements(out AluminumElementAction cable, out AluminumElementAction outlet)
    {
        Rig.Build();
        Rig.Hold<HammerItem>("Item_Hammer");
        cable = Rig.Solid<AluminumElementAction>("OldCable", new Vector3(0, 1.6f, 1), 0, new Vector3(0.6f, 0.05f, 0.05f));
        outlet = Rig.Solid<AluminumElementAction>("OldOutlet", new Vector3(0.5f, 1.2f, 1), 0, Vector3.one * 0.1f);
        outlet.elementType = AluminumElementType.Outlet;
        return Scenery.Make<AluminumCablesController>("Aluminum", null, ("cableRemovingParticleEffect", Rig.Prefab<Transform>("Dust").gameObject));
    }

    [Fact]
    public void EachAluminumElementRaisesTheRequiredAmountAndAHammerHitRemovesItForTheObjective()
    {
        var controller = Elements(out _, out var outlet);
        QuestObjective removing = Quest(QuestObjectiveType.AluminumElementsRemoving);
        removing.requiredAmount = 0;
        Scenery.Make<QuestProgressBar>("QuestBar", null, ("objectiveEntryPrefab", Rig.Prefab<QuestObjectiveEntry>("Entry")));
        EngineHost.RunFrames(1);
        Assert.Equal(2, removing.requiredAmount);
        Use(outlet);
        Assert.False(outlet);
        Assert.Equal((1, 1), (removing.currentAmount, controller.CableCount));
    }

    [Fact]
    public void WithoutAQuestAluminumElementsRegisterACableOnlyComesOffOverAChannelAndTheLastRaisesTheEvent()
    {
        var controller = Elements(out var cable, out var outlet);
        int done = 0;
        controller.onAllCablesDestroyed.AddListener(() => done++);
        Use(cable);
        Assert.True(cable);
        Channel(new Vector3(0, 1.6f, 1.05f), new Vector3(0.6f, 0.1f, 0.02f));
        Lay(cable, outlet);
        EngineHost.RunFrames(1);
        Assert.False(cable || outlet);
        Assert.Equal((0, 1), (controller.CableCount, done));
    }

    [Fact]
    public void HoldingTheDetectorShowsTheCablesAndCountsTheObjectiveReleasingHidesThem()
    {
        Rig.Build();
        QuestObjective found = Quest(QuestObjectiveType.FindCablesWithDetector);
        var renderer = ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.UniversalRendererData>();
        var cableView = ScriptableObject.CreateInstance<UnityEngine.Experimental.Rendering.Universal.RenderObjects>();
        cableView.SetActive(false);
        renderer.rendererFeatures.Add(cableView);
        Rig.Hold<CableDetectorItem>("Item_CableDetector", ("rendererData", renderer), ("draggingUsage", true), ("useInterval", 0.05f));
        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(0.2f);
        Assert.True(cableView.isActive && found.currentAmount > 0);
        EngineHost.ReleaseAction("Use");
        EngineHost.RunFrames(1);
        Assert.False(cableView.isActive);
    }
}
