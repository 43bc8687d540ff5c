/*
 * Covers the inventory as the player drives it: number keys and the wheel select slots, Interact
 * opens boxes and picks up or carries objects, Drop throws or returns them, and B sells the held
 * unit. Every test builds the rig and then steps frames through `Kit` helpers. `Kit.Key` presses a
 * key and runs one frame so the press is handled. `Kit.Tutorials` sets up a tutorial manager under
 * the HUD so that tips can be checked through `TutorialManager.currentTutorial`. The gameplay
 * tutorial flag is toggled inside tests to show which actions wait for it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests : GameTest
{
    [Fact]
    public void NumberKeyHoldsTheItemAtItsPoseWithUsageAndNameAndAgainPutsItAway()
    {
        Rig.Build();
        Item roller = Rig.Tool<PaintRollerItem>("Item_PaintRoller", 4), drill = Rig.Item<DrillItem>("Item_Drill");
        (roller.localHoldingPosition, drill.wayOfHolding) = (new Vector3(0.1f, 0.2f, 0.3f), WayOfHolding.TwoHands);
        Rig.Inventory.AddItemToSlot(roller, 3);
        Rig.Inventory.AddItemToSlot(drill);

        Kit.Key(KeyCode.Alpha1);
        UtilityItem held = Rig.Inventory.SpawnedItem;
        // The 3 given to `AddItemToSlot` shows up as the held usage. A one-hand roller hangs from
        // the right-hand point at its own holding position.
        Assert.Equal((Rig.Inventory.rightHandPoint, roller.localHoldingPosition, 3f), (held.transform.parent, held.transform.localPosition, held.currentUsingValue));
        Assert.True(Rig.UsingBar.gameObject.activeSelf);
        Assert.Equal("Paint roller", Rig.Inventory.itemNameDisplay.text);

        Kit.Key(KeyCode.Alpha2);
        // Switching slots destroys the roller. The two-hand drill goes to the both-hands point,
        // and pressing its key again puts it away.
        Assert.False(held);
        Assert.Same(Rig.Inventory.bothHandsPoint, Rig.Inventory.SpawnedItem.transform.parent);
        Kit.Key(KeyCode.Alpha2);
        Assert.Null(Rig.Inventory.SpawnedItem);
    }

    [Fact]
    public void WheelWrapsItemTutorialComesOnceAfterTheGameplayOneFullScreenOneBlocks()
    {
        Rig.Build();
        var tip = Kit.Tutorial<TipTutorial>("Drill");
        TutorialManager tutorials = Kit.Tutorials(tip, Kit.Tutorial<FullScreenTutorial>("Intro_1"));
        Rig.Inventory.AddItemToSlot(Rig.Item<DrillItem>("Item_Drill"));
        Rig.Slots[0].CurrentItem.tutorial = tip;
        EngineHost.Scroll(1);
        EngineHost.RunFrames(1);
        // Scrolling up from slot 0 wraps to the last slot, and scrolling down wraps back.
        Assert.Same(Rig.Slots[5], Rig.Inventory.currentSelectedSlot);
        EngineHost.Scroll(-1);
        EngineHost.RunFrames(1);
        Assert.Same(Rig.Slots[0], Rig.Inventory.currentSelectedSlot);
        // No item tip appears before the gameplay tutorial has passed.
        Assert.Null(TutorialManager.currentTutorial);

        TutorialManager.gameplayTutorialPassed = true;
        // Each round selects the drill slot twice. Only the first round shows its tip, so the tip
        // is offered once.
        foreach (bool offered in new[] { true, false })
        {
            Kit.Key(KeyCode.Alpha1);
            Kit.Key(KeyCode.Alpha1);
            Assert.Equal(offered, TutorialManager.currentTutorial == tip);
            tutorials.HideTutorial();
        }
        TutorialManager.gameplayTutorialPassed = false;
        tutorials.ShowTutorial("Intro_1");
        tutorials.fullScreenTutorialView.CloseTutorial();
        Assert.True(Rig.Inventory.IsActive);
        EngineHost.Scroll(-1);
        Kit.Key(KeyCode.Alpha2);
        // After the full-screen tutorial closes, the scroll and key that follow leave slot 0
        // selected.
        Assert.Same(Rig.Slots[0], Rig.Inventory.currentSelectedSlot);
    }

    [Fact]
    public void InteractOpensABoxIntoOneStackAndPicksUpStackingAndSingleItems()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer"), bulb = Kit.Bulb();
        Rig.Inventory.AddItemToSlot(hammer);
        Cardboard box = Kit.Pickup<Cardboard>(null);
        box.SetCardboardData(bulb, 3);
        box.currentUsingValue = 2;

        Rig.Interact(box);
        Assert.False(box);
        // Opening the box destroys it and puts all 3 bulbs into slot 1 as one stack with the box's
        // usage of 2.
        Assert.Equal((bulb, 3, 2f), (Rig.Slots[1].CurrentItem, Rig.Slots[1].Quantity, Rig.Slots[1].usingValue));
        Rig.Interact(Kit.Pickup<ItemObject>(bulb));
        Rig.Interact(Kit.Pickup<ItemObject>(hammer));
        // A loose bulb joins that stack, making 4. The hammer does not stack, so it takes slot 2.
        Assert.Equal((4, hammer), (Rig.Slots[1].Quantity, Rig.Slots[2].CurrentItem));

        box = Kit.Pickup<Cardboard>(null);
        box.SetCardboardData(hammer, 4);
        Rig.Interact(box);
        // Four hammers need four slots but only slots 3, 4 and 5 are free. Three leave the box,
        // one stays, and the prompt ends " x1".
        Assert.Equal((hammer, 1), (Rig.Slots[5].CurrentItem, box.itemsCount));
        Assert.EndsWith(" x1", Rig.PromptText("interaction"));
    }

    [Fact]
    public void FullInventoryRefusesLeavesTheObjectAndTipsOnlyAfterTheTutorial()
    {
        Rig.Build();
        var full = Kit.Tutorial<TipTutorial>("InventoryFull");
        Kit.Tutorials(full);
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        foreach (var _ in Rig.Slots) Rig.Inventory.AddItemToSlot(hammer);
        foreach (bool passed in new[] { false, true })
        {
            TutorialManager.gameplayTutorialPassed = passed;
            Cardboard box = Kit.Pickup<Cardboard>(null);
            box.SetCardboardData(hammer, 2);
            Rig.Interact(box);
            Assert.True(box);
            // With every slot taken, the box stays either way; the full-inventory tip shows only
            // once the tutorial has passed.
            Assert.Equal(passed, TutorialManager.currentTutorial == full);
            // Each round uses its own box, so the old one is destroyed first.
            Object.Destroy(box.gameObject);
        }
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
            Rig.Perform("Drop");
            ItemObject thrown = Object.FindObjectsOfType<ItemObject>().Last();
            // Each drop spawns one unit at the both-hands point with the held usage of 7 and takes
            // one from the slot.
            Assert.Equal((7f, hand, left), (thrown.currentUsingValue, thrown.transform.position, Rig.Slots[0].Quantity));
            Assert.Equal(Rig.Inventory.bothHandsPoint.forward * 3f, thrown.GetComponent<Rigidbody>().velocity);
        }
        // Dropping the last unit empties the slot and destroys the held object.
        Assert.False(held);
    }

    [Fact]
    public void BSellsAfterTheTutorialNotTheHammerAndAStackSlotKeepsTheHeldUsage()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer"), cable = Kit.Cable();
        cable.price = 40;
        Rig.Inventory.AddItemToSlot(cable, 10);
        Rig.Inventory.AddItemToSlot(cable);
        Rig.Hold(cable);
        Kit.Key(KeyCode.B);
        // Before the tutorial has passed, B sells nothing: quantity stays 3 and money 0.
        Assert.Equal((3, 0L), (Rig.Slots[0].Quantity, Kit.Money));

        TutorialManager.gameplayTutorialPassed = true;
        Rig.Inventory.SubtractItemUsingValue(4);
        Assert.Equal(6f, Rig.Slots[0].usingValue);
        Rig.Inventory.SubtractItemUsingValue(6);
        // Using 4 then 6 exhausts a 10 m unit. It is removed, the stack goes to 2 and the slot's
        // usage refills to 10.
        Assert.Equal((2, 10f), (Rig.Slots[0].Quantity, Rig.Slots[0].usingValue));
        Rig.Inventory.SubtractItemUsingValue(4);
        Kit.Key(KeyCode.B);
        // Selling a part-used unit (6 left) takes it away, earns its 40 and leaves a full unit of
        // 10.
        Assert.Equal((1, 10f, 40L), (Rig.Slots[0].Quantity, Rig.Slots[0].usingValue, Kit.Money));
        Kit.Key(KeyCode.Alpha1);
        Kit.Key(KeyCode.Alpha1);
        // Putting the item away and taking it out again shows the slot's usage of 10 on the held
        // object.
        Assert.Equal(10f, Rig.Inventory.SpawnedItem.currentUsingValue);
        Kit.Key(KeyCode.B);
        Assert.Equal((null, null, 80L), (Rig.Slots[0].CurrentItem, Rig.Inventory.SpawnedItem, Kit.Money));
        Rig.Hold(hammer);
        Kit.Key(KeyCode.B);
        // The hammer is not sold: it stays in slot 0 and money stays 80.
        Assert.Equal((hammer, 80L), (Rig.Slots[0].CurrentItem, Kit.Money));
    }

    [Fact]
    public void InteractCarriesInTheLeftHandOneAtATimeAndDropSendsItBack()
    {
        Rig.Build();
        var box = Rig.Solid<ItemToCarry>("Toolbox", new Vector3(0, 1, 1.5f), Rig.Interactable, Vector3.one * 0.3f);
        var plug = Rig.Solid<Plug>("Plug", new Vector3(0.5f, 1, 1.5f), Rig.Interactable, Vector3.one * 0.2f);
        foreach (ItemToCarry carried in new[] { box, plug }) EngineHost.Set(carried, "dropAction", Rig.Reference("Drop"));

        Rig.Interact(plug);
        Assert.Same(Rig.Inventory.leftHandPoint, plug.transform.parent);
        Rig.Aim(box);
        // Only one object can be carried; with the plug in the left hand, the toolbox is refused.
        Assert.Equal("Your hands are full", Rig.PromptText("interaction"));
        Rig.Interact();
        Assert.Null(box.transform.parent);
        Rig.Perform("Drop");
        EngineHost.RunSeconds(1.1f);
        // About a second after Drop, the carried object is back at its starting position with no
        // parent.
        Assert.Equal((null, false, new Vector3(0.5f, 1, 1.5f)), (plug.transform.parent, plug.IsCarried, plug.transform.position));

        Rig.Interact(box);
        Rig.Perform("Drop");
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(new Vector3(0, 1, 1.5f), box.transform.position);
    }
}

/// <summary>Helpers of the inventory, shop and tool tests.</summary>
public static partial class Kit
{
    public static void Key(KeyCode key)
    {
        // The frame after the press lets the inventory read the key.
        EngineHost.PressKey(key);
        EngineHost.RunFrames(1);
    }

    public static long Money => DependencyManager.moneyManager.Money;

    /// <summary>
    /// Each tutorial gets one page so the views have something to show.
    /// </summary>
    public static T Tutorial<T>(string name) where T : Tutorial
    {
        var tutorial = ScriptableObject.CreateInstance<T>();
        tutorial.tutorialName = name;
        if (tutorial is TipTutorial tip) tip.tutorialPages = new() { new TipTutorialPage { pageTranslationKey = "Version" } };
        if (tutorial is FullScreenTutorial full) full.fullScreenPages = new() { new FullScreenTutorialPage { contentTranslationKey = "Version" } };
        return tutorial;
    }

    /// <summary>
    /// The views go under the HUD that holds the prompts; the full-screen canvas starts switched
    /// off.
    /// </summary>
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

    public static Item Bulb()
    {
        Item bulb = Rig.Item<BulbItem>("Item_Bulb", ("draggingUsage", true), ("useInterval", 0.1f));
        bulb.stackable = true;
        return bulb;
    }

    /// <summary>A stackable cable of 10 m a unit.</summary>
    public static Item Cable()
    {
        // A `WireCablesController` is created alongside the cable item.
        Scenery.Make<WireCablesController>("WireCablesController");
        Item cable = Rig.Item<CableItem>("Item_Cable");
        (cable.stackable, cable.useUsingUnit, cable.removeWhenUsed, cable.usingUnit) = (true, true, true, 10);
        return cable;
    }

    /// <summary>
    /// Pickups spawn at (0, 1, 1.5), the point the interact tests aim at.
    /// </summary>
    public static T Pickup<T>(Item item) where T : ItemObject
    {
        T pickup = Rig.Solid<T>(typeof(T).Name, new Vector3(0, 1, 1.5f), Rig.Interactable, Vector3.one * 0.3f);
        // A null item leaves the pickup's item unset; boxes get their content through
        // `SetCardboardData` instead.
        if (item != null) EngineHost.Set(pickup, "item", item);
        return pickup;
    }
}
