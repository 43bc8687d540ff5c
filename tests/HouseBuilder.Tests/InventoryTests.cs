using System.Linq;
using HouseBuilder.Player;
using UnityEngine;
using Xunit;

public class InventoryTests : GameTest
{
    [Fact]
    public void NumberKeySpawnsTheSlotItemAtItsPoseWithUsageAndNameAndTheSameKeyPutsItAway()
    {
        Rig.Build();
        Item roller = Rig.Item<PaintRollerItem>("Item_PaintRoller");
        roller.useUsingUnit = true;
        roller.usingUnit = 4;
        roller.localHoldingPosition = new Vector3(0.1f, 0.2f, 0.3f);
        roller.localHoldingRotation = new Vector3(0, 90, 0);
        Item shovel = Rig.Item<DrillItem>("Item_Drill");
        shovel.wayOfHolding = WayOfHolding.TwoHands;
        Rig.Inventory.AddItemToSlot(roller, 3);
        Rig.Inventory.AddItemToSlot(shovel);

        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.RunFrames(1);
        UtilityItem held = Rig.Inventory.SpawnedItem;
        Assert.IsType<PaintRollerItem>(held);
        Assert.Same(Rig.Inventory.rightHandPoint, held.transform.parent);
        Assert.Equal(roller.localHoldingPosition, held.transform.localPosition);
        Assert.Equal(90f, held.transform.localEulerAngles.y, 3);
        Assert.Equal(3f, held.currentUsingValue);
        Assert.True(Rig.UsingBar.gameObject.activeSelf);
        Assert.Equal(3f, EngineHost.Get<UnityEngine.UI.Slider>(Rig.UsingBar, "usingBar").value);
        Assert.Equal("Paint roller", Rig.Inventory.itemNameDisplay.text);
        Assert.Same(held, ActionController.CurrentItem);

        EngineHost.PressKey(KeyCode.Alpha2);
        EngineHost.RunFrames(1);
        Assert.False(held);
        Assert.Same(Rig.Inventory.bothHandsPoint, Rig.Inventory.SpawnedItem.transform.parent);
        Assert.False(Rig.UsingBar.gameObject.activeSelf);

        EngineHost.PressKey(KeyCode.Alpha2);
        EngineHost.RunFrames(2);
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.Null(Rig.Inventory.currentSelectedSlot);
        Assert.Same(Rig.Hands, ActionController.CurrentItem);
    }

    [Fact]
    public void ItemTutorialIsOfferedOnceOnlyAfterTheGameplayTutorial()
    {
        Rig.Build();
        var tip = Kit.Tutorial<TipTutorial>("Drill");
        Kit.Tutorials(tip);
        Item drill = Rig.Item<DrillItem>("Item_Drill");
        drill.tutorial = tip;
        Rig.Hold(drill);
        Assert.Null(TutorialManager.currentTutorial);

        TutorialManager.gameplayTutorialPassed = true;
        foreach (bool offered in new[] { true, false })
        {
            EngineHost.PressKey(KeyCode.Alpha1);
            EngineHost.RunFrames(1);
            EngineHost.PressKey(KeyCode.Alpha1);
            EngineHost.RunFrames(1);
            Assert.Equal(offered, TutorialManager.currentTutorial == tip);
            TutorialManager.Instance.HideTutorial();
        }
    }

    [Fact]
    public void WheelWrapsBothWaysAndAFullScreenTutorialBlocksKeysAndWheel()
    {
        Rig.Build();
        Item drill = Rig.Item<DrillItem>("Item_Drill");
        Rig.Inventory.AddItemToSlot(drill);
        EngineHost.Scroll(1);
        EngineHost.RunFrames(1);
        Assert.Same(Rig.Slots[5], Rig.Inventory.currentSelectedSlot);
        Assert.Null(Rig.Inventory.SpawnedItem);
        EngineHost.Scroll(-1);
        EngineHost.RunFrames(1);
        Assert.Same(Rig.Slots[0], Rig.Inventory.currentSelectedSlot);
        Assert.IsType<DrillItem>(Rig.Inventory.SpawnedItem);

        var intro = Kit.Tutorial<FullScreenTutorial>("Intro_1");
        TutorialManager tutorials = Kit.Tutorials(intro);
        tutorials.ShowTutorial("Intro_1");
        tutorials.fullScreenTutorialView.CloseTutorial();
        Assert.True(Rig.Inventory.IsActive);
        EngineHost.PressKey(KeyCode.Alpha2);
        EngineHost.Scroll(-1);
        EngineHost.RunFrames(1);
        Assert.Same(Rig.Slots[0], Rig.Inventory.currentSelectedSlot);
    }
}

/// <summary>Shared helpers of the shop, inventory and tool tests.</summary>
public static class Kit
{
    /// <summary>A tutorial asset of one page.</summary>
    public static T Tutorial<T>(string name) where T : Tutorial
    {
        var tutorial = ScriptableObject.CreateInstance<T>();
        tutorial.tutorialName = name;
        if (tutorial is TipTutorial tip) tip.tutorialPages = new() { new TipTutorialPage { pageTranslationKey = "Version" } };
        if (tutorial is FullScreenTutorial full) full.fullScreenPages = new() { new FullScreenTutorialPage { contentTranslationKey = "Version" } };
        return tutorial;
    }

    /// <summary>The HUD's TutorialManager with its tip and full-screen views, knowing these tutorials.</summary>
    public static TutorialManager Tutorials(params Tutorial[] tutorials)
    {
        var list = ScriptableObject.CreateInstance<TutorialList>();
        list.elements = tutorials.ToList();
        Transform hud = Rig.Prompts.transform.parent;
        var fullScreen = Scenery.Make<FullScreenTutorialView>("FullScreenTutorialView", hud);
        EngineHost.Get<Canvas>(fullScreen, "canvas").enabled = false;
        return Scenery.Make<TutorialManager>("TutorialManager", hud, ("tutorialList", list),
            ("tipTutorialView", Scenery.Make<TipTutorialView>("TipTutorialView", hud)), ("fullScreenTutorialView", fullScreen));
    }
}
