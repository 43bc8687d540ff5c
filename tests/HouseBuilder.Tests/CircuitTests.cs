using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Electric;

public class CircuitTests : GameTest
{
    [Fact]
    public void FusesGoIntoTheFirstFreeSlotsOfTheOpenedFuseBoxUntilItIsFull()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tutorials("FuseBoxDoorClosed", "FullElectricBox");
        Quest(QuestObjectiveType.FuseInstallation);
        FuseBox box = Box(8);
        Rig.Aim(box);
        Assert.Equal("No fuse in hand", Rig.PromptText("action"));
        Item fuse = Rig.Item<FuseItem>("Item_Fuse");
        fuse.stackable = true;
        for (int i = 0; i < 8; i++) Rig.Inventory.AddItemToSlot(fuse);
        Rig.Hold(fuse);
        Press();
        Assert.Equal("FuseBoxDoorClosed", Tip);
        Assert.DoesNotContain(box.fuseSlots, f => f.isInserted);

        Rig.Aim(box.fuseBoxDoor);
        Assert.Equal("Press F to open", Rig.PromptText("generalInteraction"));
        Press("InteractGeneral");
        Assert.Equal("Press F to close", Rig.PromptText("generalInteraction"));
        Rig.Aim(box);
        Assert.Equal("Press LMB to insert the fuse", Rig.PromptText("action"));
        for (int i = 0; i < 8; i++) Press();
        Assert.All(box.fuseSlots, f => Assert.True(f.isInserted && f.gameObject.activeSelf && f.fuseBox == box));
        Assert.Equal("All fuse slots are taken", Rig.PromptText("action"));
        Assert.Equal(1, Rig.Slots[0].Quantity);
        Press();
        Assert.Equal("FullElectricBox", Tip);
        Assert.Equal(1, Rig.Slots[0].Quantity);
        Assert.Equal(8, DependencyManager.statsManager.GetFusesUsed());
        Assert.Equal(8, Count(QuestObjectiveType.FuseInstallation));
    }

    [Fact]
    public void SwitchingAFuseFlipsItsDiodeAndFeedsWhatHangsOnIt()
    {
        Rig.Build();
        Fuse fuse = Fed();
        var lamp = Lamp<Lamp>(new Vector3(0, 2.8f, 1), 1, true);
        Pattress(fuse, lamp);
        var house = Lamp<StaticLamp>(new Vector3(1, 2.8f, 1), 1, true, null, ("linkedFuse", fuse));
        EngineHost.RunFrames(1);
        Flip(fuse);
        Assert.Equal("Press F to switch", Rig.PromptText("generalInteraction"));
        Assert.True(fuse.IsOn && Lit(fuse.diode) && lamp.powered && house.powered);
        Flip(fuse);
        Assert.False(fuse.IsOn || Lit(fuse.diode) || lamp.powered || house.powered);
    }

    [Fact]
    public void AnAssembledSwitchTurnsThePattressBoxLampOnAndOffWhilePowered()
    {
        Rig.Build();
        Fuse fuse = Fed();
        var lamp = Lamp<Lamp>(new Vector3(0, 2.8f, 1), 2, true);
        var key = Switch<SwitchController>(Pattress(fuse, lamp), 0);
        Flip(key);
        Assert.True(lamp.turnedOn);
        Assert.Equal(new[] { false, false }, Bulbs(lamp));
        Flip(fuse);
        Assert.Equal(new[] { true, true }, Bulbs(lamp));
        Flip(key);
        Assert.Equal(new[] { false, false }, Bulbs(lamp));
        Flip(key);
        Assert.Equal(new[] { true, true }, Bulbs(lamp));
    }

    [Fact]
    public void ADoubleSwitchTurnsOneDeviceEachAndALampLightsOnlyWhenItsFittingWorks()
    {
        Rig.Build();
        Fuse fuse = Fed();
        SpotStateData icon = Icon();
        var left = Lamp<Lamp>(new Vector3(0, 2.8f, 1), 1, true, null, ("spotStateData", icon));
        var fitting = Part<HouseBuilder.Assembling.AssemblingSpot>(left);
        EngineHost.Set(left, "requiredAssembledDevice", fitting);
        var right = Lamp<Lamp>(new Vector3(1, 2.8f, 1), 1, true);
        var box = Pattress(fuse, left, right);
        var a = Switch<HouseBuilder.Electricity.DoubleSwitchController>(box, -0.04f, ("deviceIndex", 0));
        var b = At<HouseBuilder.Electricity.DoubleSwitchController>(a.transform.parent, new Vector3(0.04f, 0, -0.05f), Rig.GeneralInteractable, ("deviceIndex", 1));
        Flip(fuse);
        Flip(b);
        Assert.Equal(new[] { false, true }, Bulbs(left).Concat(Bulbs(right)));
        Flip(a);
        Assert.True(left.turnedOn);
        Assert.Equal(new[] { false }, Bulbs(left));
        Assert.Equal("NotConnected", Shown(icon));
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("NotWorking", Shown(icon));

        fitting.LinkedAssemblable = Part<HouseBuilder.Assembling.Assemblable>(fitting);
        fitting.LinkedAssemblable.CorrectlyAssembled = true;
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("Working", Shown(icon));
        Flip(a);
        Flip(a);
        Assert.Equal(new[] { true }, Bulbs(left));
        box.CurrentSpot.LinkedAssemblable.CorrectlyAssembled = false;
        Flip(b);
        Assert.Equal(new[] { true }, Bulbs(right));
    }

    [Fact]
    public void TheHousesOwnLampFollowsItsFuseAndSwitchAndBlowsTheFuseWhileAWireIsBroken()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tutorials("FuseBlowTutorial");
        DependencyManager.moneyManager.AddMoney(100);
        Fuse fuse = Fed();
        var wire = Part<BrokenWire>(fuse);
        var lamp = Lamp<StaticLamp>(new Vector3(0, 2.8f, 1), 1, true, null, ("linkedFuse", fuse), ("brokenWires", new List<BrokenWire> { wire }));
        var key = At<StaticSwitchController>(fuse.transform.parent, new Vector3(-0.6f, 0, 0), Rig.GeneralInteractable, ("deviceToToggle", lamp));
        Flip(key);
        Assert.Equal(new[] { false }, Bulbs(lamp));
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));
        EngineHost.RunSeconds(11);
        Assert.False(fuse.IsOn || Lit(fuse.diode) || Bulbs(lamp)[0]);
        Assert.Equal(90, DependencyManager.moneyManager.Money);
        Assert.Equal("FuseBlowTutorial", Tip);

        wire.SetFixedState();
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));
        Flip(key);
        Assert.Equal(new[] { false }, Bulbs(lamp));
        Assert.Equal(90, DependencyManager.moneyManager.Money);
    }

    [Fact]
    public void BulbsAreScrewedInAndOutByHoldingButNotOutWhileLit()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tutorials("BulbUnscrewing_1");
        Quest(QuestObjectiveType.BulbInstallation);
        Item bulb = Rig.Item<BulbItem>("Item_Bulb", ("draggingUsage", true), ("useInterval", 0.1f));
        Fuse fuse = Fed();
        var lamp = Lamp<StaticLamp>(new Vector3(0.6f, 1.4f, 1), 1, false, bulb, ("linkedFuse", fuse));
        lamp.turnedOn = true;
        Rig.Hold(bulb);
        Rig.Aim(lamp.transform.position);
        Assert.Equal("Hold LMB to screw in the bulb", Rig.PromptText("action"));
        Hold(2.5f);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Equal((1, 1), (DependencyManager.statsManager.GetBulbsScrewed(), Count(QuestObjectiveType.BulbInstallation)));
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));

        Rig.Aim(lamp.transform.position);
        Assert.Equal("Hold LMB to unscrew the bulb", Rig.PromptText("action"));
        Hold(2.5f);
        Assert.Equal("BulbUnscrewing_1", Tip);
        Flip(fuse);
        Rig.Aim(lamp.transform.position);
        Hold(2.5f);
        Assert.Same(bulb, Rig.Slots[0].CurrentItem);
        Assert.False(lamp.GetComponentInChildren<BulbSingleSpot>().bulb.gameObject.activeSelf);
        Assert.Equal(0, Count(QuestObjectiveType.BulbInstallation));
    }

    [Fact]
    public void AnExtensionCordOnTheFloorPluggedIntoASocketFollowsItsFuseAndPowersWhatIsPluggedIntoIt()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Solid<Floor>("Tiles", new Vector3(0, 0.05f, 1.7f), Rig.ToolTarget, new Vector3(2, 0.1f, 2));
        var prefab = Rig.Prefab<ExtensionCord>("Cord");
        prefab.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        prefab.gameObject.layer = Rig.PlayerIgnore;
        EngineHost.Set(prefab, "diode", Diode(prefab));
        EngineHost.Set(prefab, "plug", Plug(prefab, prefab, 0.3f));
        At<PlugPoint>(prefab, new Vector3(-0.1f, 0.05f, 0), Rig.Interactable);
        At<ExtensionCordSwitch>(prefab, new Vector3(0.1f, 0.05f, 0), Rig.Interactable, ("extensionCord", prefab));
        Rig.Hold<ExtensionCordItem>("Item_ExtensionCord", ("cordPrefab", prefab.gameObject), ("cordPreviewPrefab", prefab.gameObject), ("insideCollidersCount", 4), ("localOffset", Vector3.up * 0.05f),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Rig.Reference("Rotate")));
        Rig.Aim(new Vector3(0, 0.1f, 1.2f));
        Press("Rotate");
        Press();
        var cord = Placed("Cord").GetComponent<ExtensionCord>();
        Assert.Null(Rig.Slots[0].CurrentItem);
        Near(new Vector3(0, 0.15f, 1.2f), cord.transform.position);
        Near(Vector3.back, cord.transform.right);

        Fuse fuse = Fed();
        var wallSocket = At<PlugPoint>(Pattress(fuse), new Vector3(0, 0, -0.05f), Rig.Interactable);
        Carry(cord.GetComponentInChildren<Plug>(), wallSocket);
        Assert.True(cord.connected);
        Flip(fuse);
        Assert.True(cord.powered);
        Rig.Aim(cord.GetComponentInChildren<ExtensionCordSwitch>());
        Press("Interact");
        EngineHost.RunSeconds(1.3f);
        Assert.True(cord.turnedOn && Lit(EngineHost.Get<Diode>(cord, "diode")));

        var lamp = Lamp<Lamp>(new Vector3(-0.6f, 0.3f, 1.2f), 1, true);
        var own = At<DeviceSwitch>(lamp, new Vector3(-0.1f, 0, 0), Rig.Interactable, ("controlledDevice", lamp), ("plug", Plug(lamp, lamp, 0.1f)));
        Carry(lamp.GetComponentInChildren<Plug>(), cord.GetComponentInChildren<PlugPoint>());
        Rig.Aim(own);
        Press("Interact");
        Assert.Equal(new[] { true }, Bulbs(lamp));
        Rig.Aim(cord.GetComponentInChildren<ExtensionCordSwitch>());
        Press("Interact");
        EngineHost.RunSeconds(1.3f);
        Assert.False(cord.turnedOn || Lit(EngineHost.Get<Diode>(cord, "diode")) || Bulbs(lamp)[0]);
    }

    [Fact]
    public void TheCabledInverterOpensItsFittingAndItsSwitchTurnsItOnOnceConnectedAndPowered()
    {
        Rig.Build();
        Quest(QuestObjectiveType.SolarInverterCorrectConnection, QuestObjectiveType.EnergyStorageCorrectConnection);
        Fuse fuse = Fed();
        Flip(fuse);
        var inverter = Scenery.Make<Inverter>("Inverter");
        inverter.transform.position = new Vector3(0.6f, 1.5f, 1.45f);
        var fitting = Part<HouseBuilder.Assembling.AssemblingSpot>(inverter);
        (fitting.LinkedAssemblable = Part<HouseBuilder.Assembling.Assemblable>(fitting)).CorrectlyAssembled = true;
        var diode = Diode(inverter);
        EngineHost.Set(inverter, "inverterCablesAssembling", fitting);
        EngineHost.Set(inverter, "diode", diode);
        var toFuse = At<InverterFuseboxSpot>(inverter, Vector3.left, Rig.ToolTarget);
        var storage = Scenery.Make<EnergyStorage>("Storage");
        var solar = new[] { At<SolarCableSpot>(inverter, Vector3.left, Rig.ToolTarget), At<SolarCableSpot>(inverter, Vector3.left, Rig.ToolTarget) };
        var key = At<InverterSwitch>(inverter, new Vector3(0, 0, -0.05f), Rig.GeneralInteractable, ("inverter", inverter));
        EngineHost.RunFrames(1);
        foreach (var spot in solar)
        {
            var cable = Part<SolarMasterCable>(storage, "Cable", ("startingSpot", spot), ("endingSpot", At<SolarCableSpot>(storage, Vector3.left, Rig.ToolTarget)));
            spot.SolarConnector = Rig.Prefab<SolarConnector>("Connector", ("masterCable", cable));
            inverter.CheckIfAssemblingPossible();
        }
        Assert.False(fitting.gameObject.activeSelf);
        toFuse.attachedConnector = Rig.Prefab<WireConnector>("Connector");
        inverter.LinkedFuse = fuse;
        inverter.CheckIfAssemblingPossible();
        Assert.True(fitting.gameObject.activeSelf);
        Assert.False(EngineHost.Get<GameObject>(inverter, "staticPartsToDisable").activeSelf);

        Flip(key);
        EngineHost.RunSeconds(0.5f);
        Assert.False(Lit(diode));
        EngineHost.RunSeconds(0.5f);
        Assert.True(inverter.turnedOn && Lit(diode));
        EngineHost.RunSeconds(0.6f);
        Flip(key);
        EngineHost.RunSeconds(1.6f);
        Flip(key);
        EngineHost.RunSeconds(1.6f);
        Assert.True(Lit(diode));
        Assert.All(QuestManager.currentQuest.objectives, o => Assert.Equal(1, o.currentAmount));
    }

    [Fact]
    public void TouchingALivePhaseCableShakesTheViewAndFadesTheDamageScreenOnceAtATimeAndTheFlashlightToggles()
    {
        Rig.Build();
        Fuse fuse = Fed();
        Flip(fuse);
        Scenery.Make<HouseBuilder.Assembling.AssemblingController>("FittingView");
        var damage = Scenery.Make<DamageManager>("DamageManager", null, ("playerCameraShake", Rig.Player.AddComponent<CameraShake>()));
        var screen = EngineHost.Get<CanvasGroup>(damage, "damageCanvasOpacity");
        screen.alpha = 0;
        var spot = Part<HouseBuilder.Assembling.AssemblingSpot>(Scenery.Make<SimpleFuseShockSource>("Socket", null, ("poweringFuse", fuse)));
        var phase = Part<CablePlug>(spot, "Phase", ("phaseCable", true), ("linkedAssemblingSpot", spot));
        var light = Part<Flashlight>(Rig.VirtualCamera, null, ("reference", Rig.Reference("Flashlight"))).gameObject.AddComponent<Light>();
        EngineHost.RunFrames(1);
        phase.Interact();
        EngineHost.RunSeconds(0.5f);
        Assert.NotEqual(Vector3.zero, Rig.VirtualCamera.transform.localPosition);
        EngineHost.RunSeconds(2.5f);
        Assert.Equal(1, screen.alpha);
        EngineHost.RunSeconds(8);
        phase.Interact();
        EngineHost.RunSeconds(1);
        Assert.Equal(0, screen.alpha);
        EngineHost.RunSeconds(4);
        phase.Interact();
        EngineHost.RunSeconds(1);
        Assert.True(screen.alpha > 0);

        Assert.False(light.enabled);
        Press("Flashlight");
        Assert.True(light.enabled);
    }

    /// <summary>A plug of the device, 10 cm along x.</summary>
    private static Plug Plug(Component parent, Device device, float x) =>
        At<Plug>(parent, new Vector3(x, 0.05f, 0), Rig.Interactable, ("dropAction", Rig.Reference("Drop")), ("controlledDevice", device));

    /// <summary>Takes the plug with E and plugs it into the socket with E.</summary>
    private static void Carry(Plug plug, PlugPoint socket)
    {
        Rig.Aim(plug);
        Press("Interact");
        Rig.Aim(socket);
        Press("Interact");
    }

    /// <summary>Holds Use for the seconds, then lets the bulb's turn finish.</summary>
    private static void Hold(float seconds)
    {
        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(seconds);
        EngineHost.ReleaseAction("Use");
        EngineHost.RunSeconds(1.5f);
    }

    /// <summary>The fuse of a fuse box on the wall, inserted.</summary>
    private static Fuse Fed()
    {
        Fuse fuse = Box(1).fuseSlots[0];
        fuse.SetActivity(true);
        return fuse;
    }

    /// <summary>A fuse box on the wall in front of the player, its front to the player.</summary>
    private static FuseBox Box(int slots)
    {
        FuseBox box = FuseBox(null, slots);
        (box.transform.position, box.transform.rotation) = (new Vector3(0, 1.5f, 1.5f), Quaternion.Euler(0, 180, 0));
        return box;
    }
}
