using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PattressBoxTests : GameTest
{
    [Fact]
    public void TheFedBoxOffersTheFittingForItsDevicesAndPassesTheFusePowerToThem()
    {
        Rig.Build();
        CableKit.Wire();
        CableKit.Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.9f, 1.6f, 1.2f));
        PattresCableSpot box = CableKit.Pattress(new Vector3(-0.6f, 1.6f, 1.2f));
        var controller = box.GetComponentInParent<PattresCablesController>();
        var toLamps = new[] { -0.3f, 0.6f }.Select(x => CableKit.Under<PattresCableSpot>(controller, "ToLamp", new Vector3(x, 1.6f, 1.2f))).ToArray();
        var lamps = new[] { 0f, 0.3f }.Select(x => CableKit.Device(new Vector3(x, 1.6f, 1.2f))).ToArray();
        var lampBody = lamps[0].deviceCablesController ?? lamps[0].GetComponentInParent<DeviceCablesController>();
        lampBody.gameObject.layer = Rig.Interactable;
        lampBody.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.4f);
        string Fitting() => new[] { "socketSpot", "switchSpot", "doubleSwitchSpot" }.Single(f => EngineHost.Get<Component>(controller, f).gameObject.activeSelf);
        Color Icon(string icon) => EngineHost.Get<Image>(controller, icon).color;

        CableKit.Use(fuse);
        CableKit.Use(box);
        Assert.Equal("socketSpot", Fitting());
        Assert.Equal((Color.white, new Color(1, 1, 1, 0.3f)), (Icon("singleOutletIcon"), Icon("singleSwitchIcon")));
        Rig.Aim(lampBody);
        Assert.Equal("Assembling not possible", Rig.PromptText("interaction"));
        CableKit.Use(toLamps[0]);
        CableKit.Use(lamps[0]);
        Assert.Equal("switchSpot", Fitting());
        Assert.Equal((new Color(1, 1, 1, 0.3f), Color.white), (Icon("singleOutletIcon"), Icon("singleSwitchIcon")));
        Rig.Aim(lampBody);
        Assert.Equal("Press E to start assembling", Rig.PromptText("interaction"));
        CableKit.Use(lamps[1]);
        CableKit.Use(toLamps[1]);
        Assert.Equal("doubleSwitchSpot", Fitting());

        CableKit.Use(fuse.linkedFuse, "InteractGeneral");
        Assert.True(fuse.linkedFuse.IsOn && controller.powered);
        Assert.All(lamps, l => Assert.True(l.GetComponentInParent<Lamp>().powered));
        var state = EngineHost.Get<SpotStateData[]>(controller, "stateSpots")[0];
        Assert.Equal("NotConnected", CableKit.State(state));
        var fitting = EngineHost.Get<AssemblingSpot>(controller, "doubleSwitchSpot");
        fitting.LinkedAssemblable = Scenery.Make<Assemblable>("DoubleSwitch");
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("NotWorking", CableKit.State(state));
        fitting.LinkedAssemblable.CorrectlyAssembled = true;
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("Working", CableKit.State(state));
    }
}

public class MiniGameTests : GameTest
{
    private Camera view;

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
    public void PlugsDropOnOpenFreeTerminalsScrewsAndClipsHoldThemInsulationPeelsAndALivePhaseShocks()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        CableKit.Tips("ElectricShock");
        CableKit.Wire();
        CableKit.Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.9f, 1.6f, 1.2f));
        PattresCableSpot box = CableKit.Pattress(new Vector3(-0.6f, 1.6f, 1.2f));
        CableKit.Use(fuse);
        CableKit.Use(box);
        var spot = EngineHost.Get<AssemblingSpot>(box.pattresCablesController, "switchSpot");
        var assembling = Scenery.Make<AssemblingController>("Assembling", null, ("interaction", null));
        assembling.transform.position = Vector3.up * 10;
        view = assembling.assemblingCamera;
        assembling.CurrentSpot = spot;
        var damage = Scenery.Make<DamageManager>("Damage", null, ("playerCameraShake", Scenery.Make<CameraShake>("Shake")));
        var vignette = EngineHost.Get<CanvasGroup>(damage, "damageCanvasOpacity");
        vignette.alpha = 0;

        spot.LinkedAssemblable = Scenery.Make<Assemblable>("Socket");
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
        CableKit.Use(fuse.linkedFuse, "InteractGeneral");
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
            Assert.Equal(open, neutral.Plugged);
            Assert.Equal(open ? terminals[0].attachmentPoint.position : start, neutral.transform.position);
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
}

public class PlugTests : GameTest
{
    [Fact]
    public void ACarriedPlugPowersItsDeviceFromAFreeSocketAndKeepsThePlayerWithinReach()
    {
        Rig.Build();
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.9f, 1.6f, 1.2f));
        var lamp = Scenery.Make<Lamp>("WorkLight", null, ("bulbSlots", new System.Collections.Generic.List<BulbSingleSpot>()));
        lamp.turnedOn = true;
        lamp.transform.position = new Vector3(0.4f, 1, 1);
        var plug = Rig.Solid<Plug>("Plug", new Vector3(0.4f, 1, 1), Rig.Interactable, Vector3.one * 0.1f);
        EngineHost.Set(plug, "dropAction", Rig.Reference("Drop"));
        plug.controlledDevice = lamp;
        Scenery.Make<DeviceSwitch>("Switch", lamp.transform, ("controlledDevice", lamp), ("plug", plug));
        Scenery.Make<CablesRange>("Range", lamp.transform, ("centralPoint", lamp.transform), ("plug", plug), ("maxDistance", 3f));
        var source = Scenery.Make<StaticPowerSource>("Wall", null, ("linkedFuse", fuse.linkedFuse));
        var socket = Rig.Solid<StaticPlugPoint>("Socket", new Vector3(-0.4f, 1, 1), Rig.Interactable, Vector3.one * 0.1f);
        socket.transform.SetParent(source.transform, true);
        CableKit.Use(fuse.linkedFuse, "InteractGeneral");

        CableKit.Use(plug, "Interact");
        Assert.Same(plug, ItemToCarry.CurrentlyCarried);
        EngineHost.HoldKey(KeyCode.S);
        EngineHost.RunSeconds(1);
        EngineHost.ReleaseKey(KeyCode.S);
        Assert.Equal(3f, Vector3.Distance(Rig.Player.transform.position, new Vector3(0.4f, 1, 1)), 1);
        EngineHost.HoldKey(KeyCode.W);
        EngineHost.RunSeconds(0.5f);
        EngineHost.ReleaseKey(KeyCode.W);
        Rig.Aim(socket);
        Assert.Equal("Plug in", Rig.PromptText("interaction"));
        CableKit.Use(socket, "Interact");
        Assert.True(lamp.powered && plug.PlugPoint == socket && source.ConnectedDevices.Contains(lamp));
        CableKit.Use(socket, "Interact");
        Assert.False(lamp.powered || source.ConnectedDevices.Contains(lamp));
        Assert.Same(plug, ItemToCarry.CurrentlyCarried);
    }
}

public class AluminumTests : GameTest
{
    private AluminumCablesController Elements(out AluminumElementAction cable, out AluminumElementAction outlet)
    {
        Rig.Build();
        var controller = Scenery.Make<AluminumCablesController>("Aluminum", null, ("cableRemovingParticleEffect", Rig.Prefab<Transform>("Dust").gameObject));
        cable = Rig.Solid<AluminumElementAction>("OldCable", new Vector3(0, 1.6f, 1), 0, new Vector3(0.6f, 0.05f, 0.05f));
        outlet = Rig.Solid<AluminumElementAction>("OldOutlet", new Vector3(0.5f, 1.2f, 1), 0, Vector3.one * 0.1f);
        outlet.elementType = AluminumElementType.Outlet;
        return controller;
    }

    private static void Hit(Component element)
    {
        Rig.Aim(element);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void EachElementRaisesTheRequiredAmountAndHammerHitsRemoveThemForTheObjective()
    {
        var controller = Elements(out var cable, out var outlet);
        QuestObjective removing = CableKit.Quest(QuestObjectiveType.AluminumElementsRemoving).objectives[0];
        removing.requiredAmount = 0;
        Scenery.Make<QuestProgressBar>("QuestBar", null, ("objectiveEntryPrefab", Rig.Prefab<QuestObjectiveEntry>("Entry")));
        EngineHost.RunFrames(1);
        Assert.Equal(2, removing.requiredAmount);

        Rig.Hold<HammerItem>("Item_Hammer");
        Hit(outlet);
        Assert.False(outlet);
        Assert.Equal((1, 1), (removing.currentAmount, controller.CableCount));
    }

    [Fact]
    public void WithoutAQuestElementsRegisterACableOnlyComesOffOverAChannelAndTheLastRaisesTheEvent()
    {
        var controller = Elements(out var cable, out var outlet);
        int done = 0;
        controller.onAllCablesDestroyed.AddListener(() => done++);
        Rig.Hold<HammerItem>("Item_Hammer");
        Hit(cable);
        Assert.True(cable);
        CableKit.Channel(new Vector3(0, 1.6f, 1.05f), new Vector3(0.6f, 0.1f, 0.02f));
        foreach (var element in new[] { cable, outlet }) Hit(element);
        Assert.False(cable || outlet);
        Assert.Equal((0, 1), (controller.CableCount, done));
    }
}

public class CableDetectorTests : GameTest
{
    [Fact]
    public void HoldingUseShowsTheCablesAndCountsTheObjectiveReleasingHidesThem()
    {
        Rig.Build();
        CableKit.Quest(QuestObjectiveType.FindCablesWithDetector);
        var renderer = ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.UniversalRendererData>();
        var cableView = ScriptableObject.CreateInstance<UnityEngine.Experimental.Rendering.Universal.RenderObjects>();
        cableView.SetActive(false);
        renderer.rendererFeatures.Add(cableView);
        Rig.Hold<CableDetectorItem>("Item_CableDetector", ("rendererData", renderer), ("draggingUsage", true), ("useInterval", 0.05f));
        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(0.2f);
        Assert.True(cableView.isActive);
        Assert.True(CableKit.Objective(QuestObjectiveType.FindCablesWithDetector).currentAmount > 0);
        EngineHost.ReleaseAction("Use");
        EngineHost.RunFrames(1);
        Assert.False(cableView.isActive);
    }
}
