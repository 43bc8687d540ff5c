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

    [Fact]
    public void InteractOpensADeliveredBoxIntoOneStackAndPicksUpStackedAndSingleItems()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer"), bulb = Rig.Item<BulbItem>("Item_Bulb");
        bulb.stackable = true;
        Rig.Inventory.AddItemToSlot(hammer);
        Cardboard box = Kit.Pickup<Cardboard>(null);
        box.SetCardboardData(bulb, 3);
        box.currentUsingValue = 2;

        Rig.Aim(box);
        Assert.Equal("Press E to pick up x3", Rig.PromptText("interaction"));
        Kit.Interact();
        Assert.False(box);
        Assert.Equal((bulb, 3, 2f), (Rig.Slots[1].CurrentItem, Rig.Slots[1].Quantity, Rig.Slots[1].usingValue));

        Kit.Interact(Kit.Pickup<ItemObject>(bulb));
        Kit.Interact(Kit.Pickup<ItemObject>(hammer));
        Assert.Equal(4, Rig.Slots[1].Quantity);
        Assert.Same(hammer, Rig.Slots[2].CurrentItem);
    }

    [Fact]
    public void AFullInventoryRefusesAndTheObjectStaysWithTheInventoryFullTipOnlyAfterTheTutorial()
    {
        Rig.Build();
        var full = Kit.Tutorial<TipTutorial>("InventoryFull");
        Kit.Tutorials(full);
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        for (int i = 0; i < Rig.Slots.Count; i++) Rig.Inventory.AddItemToSlot(hammer);

        foreach (bool passed in new[] { false, true })
        {
            TutorialManager.gameplayTutorialPassed = passed;
            ItemObject pickup = Kit.Pickup<ItemObject>(hammer);
            Kit.Interact(pickup);
            EngineHost.RunFrames(1);
            Assert.True(pickup);
            Assert.Equal(passed, TutorialManager.currentTutorial == full);
            Object.Destroy(pickup.gameObject);
        }
        Cardboard box = Kit.Pickup<Cardboard>(null);
        box.SetCardboardData(hammer, 2);
        Kit.Interact(box);
        Assert.True(box);
    }

    [Fact]
    public void DropThrowsOneUnitForwardWithItsUsageAndTheLastOneEmptiesTheSlot()
    {
        Rig.Build();
        Item cable = Kit.Cable();
        Rig.Inventory.AddItemToSlot(cable, 7);
        UtilityItem held = Rig.Hold(cable);

        foreach (int left in new[] { 1, 0 })
        {
            Vector3 hand = Rig.Inventory.bothHandsPoint.position;
            EngineHost.PerformAction("Drop");
            EngineHost.RunFrames(1);
            ItemObject thrown = Object.FindObjectsOfType<ItemObject>().Last();
            Assert.Equal(7f, thrown.currentUsingValue);
            Assert.Equal(hand, thrown.transform.position);
            Assert.Equal(Rig.Inventory.bothHandsPoint.forward * 3f, thrown.GetComponent<Rigidbody>().velocity);
            Assert.Equal(left, Rig.Slots[0].Quantity);
        }
        Assert.False(held);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.False(Rig.UsingBar.gameObject.activeSelf);
        Assert.Equal(2, Object.FindObjectsOfType<ItemObject>().Length);
    }

    [Fact]
    public void UsingUpOneUnitOfAStackRefillsTheHeldItemAndTheSlotAlikeAndTheLastUnitClearsTheSlot()
    {
        Rig.Build();
        Item cable = Kit.Cable();
        Rig.Inventory.AddItemToSlot(cable, 10);
        Rig.Hold(cable);
        Rig.Inventory.SubtractItemUsingValue(4);
        Assert.Equal(6f, Rig.Slots[0].usingValue);
        Rig.Inventory.SubtractItemUsingValue(6);
        Assert.Equal(1, Rig.Slots[0].Quantity);
        Assert.Equal(10f, Rig.Inventory.SpawnedItem.currentUsingValue);

        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.RunFrames(1);
        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.RunFrames(1);
        Assert.Equal(10f, Rig.Inventory.SpawnedItem.currentUsingValue);
        Rig.Inventory.SubtractItemUsingValue(10);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Null(Rig.Inventory.SpawnedItem);
    }

    [Fact]
    public void BSellsTheHeldItemAtItsPriceOnlyAfterTheTutorialAndNeverTheHammer()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer"), drill = Rig.Item<DrillItem>("Item_Drill");
        hammer.price = drill.price = 40;
        Rig.Hold(drill);
        EngineHost.PressKey(KeyCode.B);
        EngineHost.RunFrames(1);
        Assert.Equal(0, DependencyManager.moneyManager.Money);

        TutorialManager.gameplayTutorialPassed = true;
        EngineHost.PressKey(KeyCode.B);
        EngineHost.RunFrames(1);
        Assert.Equal(40, DependencyManager.moneyManager.Money);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Null(Rig.Inventory.SpawnedItem);

        Rig.Hold(hammer);
        EngineHost.PressKey(KeyCode.B);
        EngineHost.RunFrames(1);
        Assert.Equal(40, DependencyManager.moneyManager.Money);
        Assert.Same(hammer, Rig.Slots[0].CurrentItem);

        Item cable = Kit.Cable();
        cable.price = 5;
        Rig.Inventory.AddItemToSlot(cable, 4);
        Rig.Hold(cable);
        EngineHost.PressKey(KeyCode.B);
        EngineHost.RunFrames(1);
        Assert.Equal(45, DependencyManager.moneyManager.Money);
        Assert.Equal((1, 10f), (Rig.Slots[1].Quantity, Rig.Slots[1].usingValue));
    }

    [Fact]
    public void InteractCarriesInTheLeftHandOneAtATimeAndDropSendsItBack()
    {
        Rig.Build();
        var box = Rig.Solid<ItemToCarry>("Toolbox", new Vector3(0, 1, 1.5f), Rig.Interactable, new Vector3(0.3f, 0.3f, 0.3f));
        var plug = Rig.Solid<Plug>("Plug", new Vector3(0.5f, 1, 1.5f), Rig.Interactable, new Vector3(0.2f, 0.2f, 0.2f));
        foreach (ItemToCarry carried in new[] { box, plug }) EngineHost.Set(carried, "dropAction", Rig.Reference("Drop"));

        Kit.Interact(plug);
        Assert.Same(Rig.Inventory.leftHandPoint, plug.transform.parent);
        Assert.Equal(Rig.Inventory.leftHandPoint.position, plug.transform.position);
        Rig.Aim(box);
        Assert.Equal("Your hands are full", Rig.PromptText("interaction"));
        Kit.Interact();
        Assert.Null(box.transform.parent);

        EngineHost.PerformAction("Drop");
        EngineHost.RunSeconds(1.1f);
        Assert.Null(plug.transform.parent);
        Assert.False(plug.IsCarried);
        Assert.Equal(new Vector3(0.5f, 1, 1.5f), plug.transform.position);

        Kit.Interact(box);
        Assert.Same(box, ItemToCarry.CurrentlyCarried);
        EngineHost.PerformAction("Drop");
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(new Vector3(0, 1, 1.5f), box.transform.position);
        Assert.Equal(new Vector3(0.5f, 1, 1.5f), plug.transform.position);
    }
}

/// <summary>Shared helpers of the shop, inventory and tool tests.</summary>
public static partial class Kit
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

    /// <summary>A stackable cable used up by length, 10 metres a unit, with the scene's cables controller.</summary>
    public static Item Cable()
    {
        Scenery.Make<WireCablesController>("WireCablesController");
        Item cable = Rig.Item<CableItem>("Item_Cable");
        cable.stackable = cable.useUsingUnit = cable.removeWhenUsed = true;
        cable.usingUnit = 10;
        return cable;
    }

    /// <summary>A pickup of the item on the Interactable layer in front of the player (ItemObject, Cardboard or a bucket).</summary>
    public static T Pickup<T>(Item item, Vector3? position = null) where T : ItemObject
    {
        T pickup = Rig.Solid<T>(typeof(T).Name, position ?? new Vector3(0, 1, 1.5f), Rig.Interactable, new Vector3(0.3f, 0.3f, 0.3f));
        if (item != null) EngineHost.Set(pickup, "item", item);
        return pickup;
    }

    /// <summary>Aims at the target (when given) and presses the Interact action.</summary>
    public static void Interact(Component target = null)
    {
        if (target != null) Rig.Aim(target);
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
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
