/*
 * Checks the electrical chain from fuse box to devices. Box and Fed place a fuse box on the wall
 * and switch on its first fuse slot. Each test wires lamps, switches, sockets or an inverter to
 * that fuse, flips and interacts with them, waits and checks bulbs, diodes, powered flags, tips,
 * money and quest counts. A broken wire on a fuse lets power flow at first; within 11 seconds the
 * fuse blows, costing 10 money, until the wire is fixed.
 */
using System.Collections.Generic;
using System.Linq;
using HouseBuilder.Assembling;
using HouseBuilder.Electricity;
using UnityEngine;
using Xunit;
using static Electric;
using static Rig;

public class CircuitTests : GameTest
{
    [Fact]
    public void FusesGoIntoTheOpenFuseBoxUntilFullAndTheInverterOutputWaitsForTheJunctions()
    {
        // The tips the test expects to see are set up with the house.
        House("FuseBoxDoorClosed", "FullElectricBox");
        Quest(QuestObjectiveType.FuseInstallation);
        FuseBox box = Box(8);
        Aim(box);
        // With no fuse in hand the box only says so.
        Assert.Equal("No fuse in hand", PromptText("action"));
        Item fuse = Item<FuseItem>("Item_Fuse");
        // Stackable, so the fuses added here pile up in one slot.
        fuse.stackable = true;
        for (int i = 0; i < 8; i++) Inventory.AddItemToSlot(fuse);
        Hold(fuse);
        // While the door is closed a click shows the closed door tip and inserts nothing.
        Perform();
        Assert.Equal("FuseBoxDoorClosed", Tip);
        Assert.DoesNotContain(box.fuseSlots, f => f.isInserted);

        Aim(box.fuseBoxDoor);
        Assert.Equal("Press F to open", PromptText("generalInteraction"));
        Perform("InteractGeneral");
        Aim(box);
        Assert.Equal("Press LMB to insert the fuse", PromptText("action"));
        // Eight clicks fill all eight slots, and each inserted fuse is shown and tied to this box.
        for (int i = 0; i < 8; i++) Perform();
        Assert.All(box.fuseSlots, f => Assert.True(f.isInserted && f.gameObject.activeSelf && f.fuseBox == box));
        Assert.Equal("All fuse slots are taken", PromptText("action"));
        // A click on a full box shows the full box tip; one fuse stays in the first slot.
        Perform();
        Assert.Equal("FullElectricBox", Tip);
        Assert.Equal(1, Slots[0].Quantity);
        Assert.Equal(8, DependencyManager.statsManager.GetFusesUsed());
        Assert.Equal(8, Count(QuestObjectiveType.FuseInstallation));
        // Flipping the door closes it again, so it offers to open.
        Flip(box.fuseBoxDoor);
        Assert.Equal("Press F to open", PromptText("generalInteraction"));

        var junctions = new[] { 1, 2 }.Select(_ => Scenery.Make<SolarConjunction>("Junction", null, ("interiorSpot", Prefab<SolarConjuctiveSpot>("In")))).ToArray();
        // The inverter output stays hidden while only one junction is taken and appears once both
        // are.
        junctions[0].Taken = true;
        Assert.False(box.InverterOutSpot.gameObject.activeSelf);
        junctions[1].Taken = true;
        Assert.True(box.InverterOutSpot.gameObject.activeSelf);
    }

    [Fact]
    public void SwitchingAFuseFlipsItsDiodeAndFeedsItsDevices()
    {
        House();
        Fuse fuse = Fed();
        var lamp = Lamp<Lamp>(new Vector3(0, 2.8f, 1), 1, true);
        Pattress(fuse, lamp);
        // This lamp is tied to the fuse directly through linkedFuse rather than through a pattress
        // box.
        var house = Lamp<StaticLamp>(new Vector3(1, 2.8f, 1), 1, true, null, ("linkedFuse", fuse));
        EngineHost.RunFrames(1);
        Flip(fuse);
        // One flip of the fuse lights its diode and powers both the lamp behind the pattress box
        // and the directly linked lamp; a second flip undoes all of it.
        Assert.True(fuse.IsOn && Lit(fuse.diode) && lamp.powered && house.powered);
        Flip(fuse);
        Assert.False(fuse.IsOn || Lit(fuse.diode) || lamp.powered || house.powered);
    }

    [Fact]
    public void AssembledSwitchTurnsThePattressBoxLampOnAndOffWhilePowered()
    {
        House();
        Fuse fuse = Fed();
        var lamp = Lamp<Lamp>(new Vector3(0, 2.8f, 1), 2, true);
        var key = Switch<SwitchController>(Pattress(fuse, lamp), 0);
        // The switch can be turned on with no power: the lamp counts as turned on, but its two
        // bulbs stay dark until the fuse is on.
        Flip(key);
        Assert.True(lamp.turnedOn);
        Assert.Equal(new[] { false, false }, Bulbs(lamp));
        Flip(fuse);
        Assert.Equal(new[] { true, true }, Bulbs(lamp));
        Flip(key);
        Assert.Equal(new[] { false, false }, Bulbs(lamp));
    }

    [Fact]
    public void DoubleSwitchTurnsOneDeviceEachAndALampNeedsItsFittingWorking()
    {
        House();
        Fuse fuse = Fed();
        SpotStateData icon = CableKit.States(Scenery.Make<SpotStateData>("StateIcon"));
        var left = Lamp<Lamp>(new Vector3(0, 2.8f, 1), 1, true, null, ("spotStateData", icon));
        // The left lamp needs this fitting to work before it lights.
        var fitting = Part<AssemblingSpot>(left);
        EngineHost.Set(left, "requiredAssembledDevice", fitting);
        var right = Lamp<Lamp>(new Vector3(1, 2.8f, 1), 1, true);
        var box = Pattress(fuse, left, right);
        var a = Switch<DoubleSwitchController>(box, -0.04f, ("deviceIndex", 0));
        // A second double switch next to the first under the same parent, driving device 1 while
        // the first drives device 0.
        var b = At<DoubleSwitchController>(a.transform.parent, new Vector3(0.04f, 0, -0.05f), GeneralInteractable, ("deviceIndex", 1));
        Flip(fuse);
        Flip(b);
        // The right lamp lights from b, while the left lamp stays dark after a because its fitting
        // has nothing assembled.
        Assert.Equal(new[] { false, true }, Bulbs(left).Concat(Bulbs(right)));
        Flip(a);
        Assert.Equal(new[] { false }, Bulbs(left));
        // The icon reads NotConnected until the fitting sends its message, then NotWorking while
        // it has no correctly assembled part, and Working once it has one.
        Assert.Equal("NotConnected", CableKit.State(icon));
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("NotWorking", CableKit.State(icon));

        fitting.LinkedAssemblable = Part<Assemblable>(fitting);
        fitting.LinkedAssemblable.CorrectlyAssembled = true;
        fitting.SendAssemblingSpotMessage();
        Assert.Equal("Working", CableKit.State(icon));
        // Two flips of a re-apply the switch after the fitting changed, and the left lamp lights.
        Flip(a);
        Flip(a);
        Assert.Equal(new[] { true }, Bulbs(left));
        // After the pattress box's own fitting is marked incorrectly assembled, flipping b leaves
        // the right lamp lit.
        box.CurrentSpot.LinkedAssemblable.CorrectlyAssembled = false;
        Flip(b);
        Assert.Equal(new[] { true }, Bulbs(right));
    }

    [Fact]
    public void HouseLampFollowsFuseAndSwitchAndBlowsTheFuseWhileAWireIsBroken()
    {
        House("FuseBlowTutorial");
        // Starts with 100 money so the 10 taken when the fuse blows shows as 90.
        DependencyManager.moneyManager.AddMoney(100);
        Fuse fuse = Fed();
        var wire = Part<BrokenWire>(fuse);
        var lamp = Lamp<StaticLamp>(new Vector3(0, 2.8f, 1), 1, true, null, ("linkedFuse", fuse), ("brokenWires", new List<BrokenWire> { wire }));
        var key = At<StaticSwitchController>(fuse.transform.parent, new Vector3(-0.6f, 0, 0), GeneralInteractable, ("deviceToToggle", lamp));
        // Turning the key on before the fuse keeps the lamp dark until the fuse is on.
        Flip(key);
        Assert.Equal(new[] { false }, Bulbs(lamp));
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));
        Wait(11);
        Assert.False(fuse.IsOn || Lit(fuse.diode) || Bulbs(lamp)[0]);
        Assert.Equal(90, DependencyManager.moneyManager.Money);
        Assert.Equal("FuseBlowTutorial", Tip);

        // Once the wire is fixed the fuse stays on and the key alone turns the lamp off.
        wire.SetFixedState();
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));
        Flip(key);
        Assert.Equal(new[] { false }, Bulbs(lamp));
    }

    [Fact]
    public void LampInTheHouseSocketBlinksAndBlowsTheFuseWhileAWireIsBroken()
    {
        House();
        DependencyManager.moneyManager.AddMoney(100);
        Fuse fuse = Fed();
        var wire = Part<BrokenWire>(fuse);
        // Power for the socket comes from a static source tied to the fuse and the broken wire.
        var mains = Scenery.Make<StaticPowerSource>("Mains", null, ("linkedFuse", fuse), ("brokenWires", new List<BrokenWire> { wire }));
        var socket = At<StaticPlugPoint>(mains, new Vector3(0.5f, 1.2f, 1.45f), Interactable);
        var lamp = FloorLamp();
        Flip(fuse);
        Carry(lamp.GetComponentInChildren<Plug>(), socket);
        Interact(lamp.GetComponentInChildren<DeviceSwitch>());
        Assert.Equal(new[] { true }, Bulbs(lamp));
        // The fuse blows within 11 seconds while the wire is broken, dropping the lamp plugged
        // into the socket.
        Wait(11);
        Assert.False(fuse.IsOn || Bulbs(lamp)[0]);
        Assert.Equal(90, DependencyManager.moneyManager.Money);
        wire.SetFixedState();
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));
    }

    [Fact]
    public void BulbsAreScrewedInAndOutByHoldingButNotOutWhileLit()
    {
        House("BulbUnscrewing_1");
        Quest(QuestObjectiveType.BulbInstallation);
        // The bulb is used by holding, repeating every 0.1 seconds.
        Item bulb = Item<BulbItem>("Item_Bulb", ("draggingUsage", true), ("useInterval", 0.1f));
        Fuse fuse = Fed();
        var lamp = Lamp<StaticLamp>(new Vector3(0.6f, 1.4f, 1), 1, false, bulb, ("linkedFuse", fuse));
        // The lamp is switched on but gets no power until the fuse is flipped.
        lamp.turnedOn = true;
        Hold(bulb);
        Aim(lamp.transform.position);
        Assert.Equal("Hold LMB to screw in the bulb", PromptText("action"));
        // Holding for 2.5 seconds screws the bulb in, taking it from the slot and counting it once
        // in the stats and the quest.
        HoldUse(2.5f);
        Assert.Null(Slots[0].CurrentItem);
        Assert.Equal((1, 1), (DependencyManager.statsManager.GetBulbsScrewed(), Count(QuestObjectiveType.BulbInstallation)));
        Flip(fuse);
        Assert.Equal(new[] { true }, Bulbs(lamp));

        Aim(lamp.transform.position);
        // Holding on a lit bulb does not unscrew it and shows the first unscrewing tip instead.
        HoldUse(2.5f);
        Assert.Equal("BulbUnscrewing_1", Tip);
        Flip(fuse);
        Aim(lamp.transform.position);
        // With the fuse off the bulb comes out into the slot, and the installation count drops
        // back to 0.
        HoldUse(2.5f);
        Assert.Same(bulb, Slots[0].CurrentItem);
        Assert.Equal(0, Count(QuestObjectiveType.BulbInstallation));
    }

    [Fact]
    public void ExtensionCordFollowsItsSocketsFuseAndPowersWhatIsPluggedIn()
    {
        House();
        Tiles();
        var prefab = Prefab<ExtensionCord>("Cord");
        prefab.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        // The cord is on a layer the player's aim ignores, so aiming can pass through it.
        prefab.gameObject.layer = PlayerIgnore;
        EngineHost.Set(prefab, "diode", Diode(prefab));
        EngineHost.Set(prefab, "plug", Plug(prefab, prefab, 0.3f));
        At<PlugPoint>(prefab, new Vector3(-0.1f, 0.05f, 0), Interactable);
        At<ExtensionCordSwitch>(prefab, new Vector3(0.1f, 0.05f, 0), Interactable, ("extensionCord", prefab));
        Item cordItem = Hold<ExtensionCordItem>("Item_ExtensionCord", ("cordPrefab", prefab.gameObject), ("cordPreviewPrefab", prefab.gameObject), ("insideCollidersCount", 4), ("localOffset", Vector3.up * 0.05f),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Reference("Rotate"))).item;
        Aim(new Vector3(0, 0.1f, 1.2f));
        Perform("Rotate");
        // One Rotate step turns the cord 90 degrees about y, so its right axis points back, and
        // localOffset lifts it from 0.1 to 0.15.
        Perform();
        var cord = Placed("Cord").GetComponent<ExtensionCord>();
        Near(Vector3.back, cord.transform.right);
        Near(new Vector3(0, 0.15f, 1.2f), cord.transform.position);

        Fuse fuse = Fed();
        var wallSocket = At<PlugPoint>(Pattress(fuse), new Vector3(0, 0, -0.05f), Interactable);
        Carry(cord.GetComponentInChildren<Plug>(), wallSocket);
        Flip(fuse);
        Assert.True(cord.powered);
        var lamp = FloorLamp();
        Carry(lamp.GetComponentInChildren<Plug>(), cord.GetComponentInChildren<PlugPoint>());
        Interact(lamp.GetComponentInChildren<DeviceSwitch>());
        // A lamp plugged into the cord stays dark while the cord's own switch is off.
        Assert.False(lamp.powered || Bulbs(lamp)[0]);
        Interact(cord.GetComponentInChildren<ExtensionCordSwitch>());
        // The cord switch acts after a delay; 1.3 seconds is enough for its diode and the lamp to
        // follow.
        Wait(1.3f);
        Assert.True(cord.turnedOn && Lit(EngineHost.Get<Diode>(cord, "diode")));
        Assert.Equal(new[] { true }, Bulbs(lamp));
        Interact(cord.GetComponentInChildren<ExtensionCordSwitch>());
        Wait(1.3f);
        Assert.False(cord.turnedOn || Lit(EngineHost.Get<Diode>(cord, "diode")) || Bulbs(lamp)[0]);

        // Picking up another lamp's plug and interacting with the plug already in the wall socket
        // leaves the cord plugged in and powered.
        Interact(FloorLamp().GetComponentInChildren<Plug>());
        Interact(wallSocket.CurrentlyPluggedIn);
        Assert.True(cord.powered && wallSocket.CurrentlyPluggedIn);

        // The first cord is renamed so the name Cord refers only to the second one.
        cord.name = "Placed";
        prefab.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineHost.Set(cordItem.holdingItemPrefab, "rotationAxis", RotateAxis.X);
        Hold(cordItem);
        Aim(new Vector3(-0.6f, 0.1f, 1.2f));
        Perform("Rotate");
        Perform();
        // The prefab starts at a yaw of 90, and one Rotate step about x adds 90 about x, giving
        // Euler(90, 90, 0).
        Assert.True(Quaternion.Euler(90, 90, 0) == Placed("Cord").rotation);
    }

    [Fact]
    public void CabledInverterOpensItsFittingAndSwitchesOnWhenConnectedAndPowered()
    {
        House();
        Quest(QuestObjectiveType.SolarInverterCorrectConnection, QuestObjectiveType.EnergyStorageCorrectConnection);
        Fuse fuse = Fed();
        Flip(fuse);
        var inverter = Scenery.Make<Inverter>("Inverter");
        inverter.transform.position = new Vector3(0.6f, 1.5f, 1.45f);
        var fitting = Part<AssemblingSpot>(inverter);
        (fitting.LinkedAssemblable = Part<Assemblable>(fitting)).CorrectlyAssembled = true;
        var diode = Diode(inverter);
        EngineHost.Set(inverter, "inverterCablesAssembling", fitting);
        EngineHost.Set(inverter, "diode", diode);
        var toFuse = At<InverterFuseboxSpot>(inverter, Vector3.left, ToolTarget);
        var storage = Scenery.Make<EnergyStorage>("Storage");
        var solar = new[] { At<SolarCableSpot>(inverter, Vector3.left, ToolTarget), At<SolarCableSpot>(inverter, Vector3.left, ToolTarget) };
        var key = At<InverterSwitch>(inverter, new Vector3(0, 0, -0.05f), GeneralInteractable, ("inverter", inverter));
        EngineHost.RunFrames(1);
        // Each solar spot gets a connector whose cable ends at the storage, and the inverter
        // checks again after each one.
        foreach (var spot in solar)
        {
            var cable = Part<SolarMasterCable>(storage, "Cable", ("startingSpot", spot), ("endingSpot", At<SolarCableSpot>(storage, Vector3.left, ToolTarget)));
            spot.SolarConnector = Prefab<SolarConnector>("Connector", ("masterCable", cable));
            inverter.CheckIfAssemblingPossible();
        }
        // Solar cables alone do not open the fitting.
        Assert.False(fitting.gameObject.activeSelf);
        toFuse.attachedConnector = Prefab<WireConnector>("Connector");
        inverter.LinkedFuse = fuse;
        // With a connector on the fuse box spot and a linked fuse, the check opens the fitting and
        // hides the static parts.
        inverter.CheckIfAssemblingPossible();
        Assert.True(fitting.gameObject.activeSelf);
        Assert.False(EngineHost.Get<GameObject>(inverter, "staticPartsToDisable").activeSelf);

        Flip(key);
        // The diode is still dark 0.5 seconds after the switch and lit by 1 second.
        Wait(0.5f);
        Assert.False(Lit(diode));
        Wait(0.5f);
        Assert.True(inverter.turnedOn && Lit(diode));
        Wait(0.6f);
        Flip(key);
        Wait(1.6f);
        // Switching off and on again, 1.6 seconds apart, leaves the inverter lit.
        Flip(key);
        Wait(1.6f);
        Assert.True(Lit(diode));
        AllCounted(1);
    }

    [Fact]
    public void LivePhaseCableShakesTheViewAndFadesTheDamageScreenFlashlightToggles()
    {
        House();
        Fuse fuse = Fed();
        Flip(fuse);
        Scenery.Make<AssemblingController>("FittingView");
        // The damage manager shakes a camera shake added to the player.
        var damage = Scenery.Make<DamageManager>("DamageManager", null, ("playerCameraShake", Player.AddComponent<CameraShake>()));
        var screen = EngineHost.Get<CanvasGroup>(damage, "damageCanvasOpacity");
        screen.alpha = 0;
        // The shock source is powered by the fuse that was switched on above.
        var spot = Part<AssemblingSpot>(Scenery.Make<SimpleFuseShockSource>("Socket", null, ("poweringFuse", fuse)));
        var phase = Part<CablePlug>(spot, "Phase", ("phaseCable", true), ("linkedAssemblingSpot", spot));
        var light = Part<Flashlight>(VirtualCamera, null, ("reference", Reference("Flashlight"))).gameObject.AddComponent<Light>();
        EngineHost.RunFrames(1);
        phase.Interact();
        // Half a second after touching the live phase the view has moved from its rest position.
        Wait(0.5f);
        Assert.NotEqual(Vector3.zero, VirtualCamera.transform.localPosition);
        Wait(2.5f);
        // The damage screen, hidden at alpha 0, is fully shown three seconds after the first
        // touch.
        Assert.Equal(1, screen.alpha);
        Wait(8);
        // After a second touch the screen reads 0, and after a third it rises above 0 again.
        phase.Interact();
        Wait(1);
        Assert.Equal(0, screen.alpha);
        Wait(4);
        phase.Interact();
        Wait(1);
        Assert.True(screen.alpha > 0);

        // The flashlight's light starts off, and the Flashlight action turns it on.
        Assert.False(light.enabled);
        Perform("Flashlight");
        Assert.True(light.enabled);
    }

    /// <summary>
    /// A plug under the parent, offset by x, that drives the given device and carries a Drop
    /// action.
    /// </summary>
    private static Plug Plug(Component parent, Device device, float x) =>
        At<Plug>(parent, new Vector3(x, 0.05f, 0), Interactable, ("dropAction", Reference("Drop")), ("controlledDevice", device));

    // A floor lamp with its own switch and plug.
    private static Lamp FloorLamp()
    {
        var lamp = Lamp<Lamp>(new Vector3(-0.6f, 0.3f, 1.2f), 1, true);
        At<DeviceSwitch>(lamp, new Vector3(-0.1f, 0, 0), Interactable, ("controlledDevice", lamp), ("plug", Plug(lamp, lamp, 0.1f)));
        return lamp;
    }

    // Carrying takes the plug and plugs it in.
    private static void Carry(Plug plug, PlugPoint socket)
    {
        Interact(plug);
        Interact(socket);
    }

    // Holds Use, then lets the bulb's turn finish.
    private static void HoldUse(float seconds)
    {
        EngineHost.HoldAction("Use");
        Wait(seconds);
        EngineHost.ReleaseAction("Use");
        Wait(1.5f);
    }

    // The inserted fuse of a fuse box on the wall before the player.
    private static Fuse Fed()
    {
        // Only the first slot is used, and SetActivity(true) is called on it before it is
        // returned.
        Fuse fuse = Box(1).fuseSlots[0];
        fuse.SetActivity(true);
        return fuse;
    }

    private static FuseBox Box(int slots)
    {
        FuseBox box = FuseBox(null, slots);
        (box.transform.position, box.transform.rotation) = (new Vector3(0, 1.5f, 1.5f), Quaternion.Euler(0, 180, 0));
        return box;
    }
}
