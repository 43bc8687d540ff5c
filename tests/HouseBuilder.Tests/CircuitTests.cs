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
