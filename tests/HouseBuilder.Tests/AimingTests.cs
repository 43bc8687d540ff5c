using HouseBuilder.Player;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class AimingTests : GameTest
{
    private static ItemObject Pickup(Item item, Vector3 at, int layer = Rig.Interactable)
    {
        var pickup = Rig.Solid<ItemObject>(item.id, at, layer, new Vector3(0.3f, 0.3f, 0.3f));
        EngineHost.Set(pickup, "item", item);
        pickup.gameObject.AddComponent<OutlineObject>();
        return pickup;
    }

    [Fact]
    public void AimedPickupIsOutlinedPromptedAndPickedUpWithInteract()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        ItemObject pickup = Pickup(hammer, new Vector3(0, 1, 1.5f));

        Rig.Aim(pickup);
        Assert.True(pickup.GetComponent<OutlineObject>().enabled);
        Assert.Equal("Press E to pick up", Rig.PromptText("interaction"));

        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.Same(hammer, Rig.Slots[0].CurrentItem);
        Assert.False(pickup);
        Assert.Equal("", Rig.PromptText("interaction"));
    }

    [Fact]
    public void TheRayStopsAtItsReachAtWallsAndAtBlockersAndMovesTheOutline()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        ItemObject near = Pickup(hammer, new Vector3(-0.5f, 1.6f, 2)), far = Pickup(hammer, new Vector3(0.5f, 1.6f, 4));
        ItemObject blocked = Pickup(hammer, new Vector3(1.5f, 1.6f, 2), Rig.Blocking);
        Rig.Aim(near);
        Rig.Aim(far);
        Assert.False(near.GetComponent<OutlineObject>().enabled);
        Assert.False(far.GetComponent<OutlineObject>().enabled);
        Assert.Equal("", Rig.PromptText("interaction"));
        Rig.Aim(blocked);
        Assert.Equal("", Rig.PromptText("interaction"));

        EngineHost.SwitchControlScheme(Rig.Input, "Gamepad");
        Rig.Aim(near);
        Assert.Equal("Press X to pick up", Rig.PromptText("interaction"));
        Rig.Solid<BoxCollider>("Wall", new Vector3(-0.5f, 1.6f, 1.5f), 0, new Vector3(1, 1, 0.1f));
        EngineHost.RunFrames(1);
        Assert.Equal("", Rig.PromptText("interaction"));
        Assert.False(near.GetComponent<OutlineObject>().enabled);

        var block = Rig.Solid<BlockAction>("WallBlock", new Vector3(0, 0.5f, 1.5f), Rig.ToolTarget);
        Rig.Aim(block);
        Assert.Null(EngineHost.Get<IToolAction>(Rig.Action, "CurrentFetchedComponent"));
    }

    [Fact]
    public void FreeingTheCursorStopsEveryControlOfThePlayerAndTheInventoryAndLockingRestoresThem()
    {
        Rig.Build();
        Rig.Inventory.AddItemToSlot(Rig.Item<HammerItem>("Item_Hammer"));
        var image = Rig.Crosshair.GetComponentInChildren<UnityEngine.UI.Image>();
        Rig.Crosshair.SetCursorActivity(true);
        EngineHost.HoldKey(KeyCode.W);
        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.MoveMouse(5, 0);
        EngineHost.RunFrames(5);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.False(image.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, Rig.Player.transform.position - new Vector3(0, 1, 0));
        Assert.Null(Rig.Inventory.currentSelectedSlot);
        Assert.All(new Systems.IInputAction[] { Rig.Movement, Rig.Look, Rig.Interaction, Rig.GeneralInteraction, Rig.Action, Rig.Inventory }, a => Assert.False(a.IsActive));

        Rig.Crosshair.SetCursorActivity(false);
        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.RunFrames(2);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Assert.True(image.gameObject.activeSelf);
        Assert.True(Rig.Player.transform.position.z > 0);
        Assert.IsType<HammerItem>(Rig.Inventory.SpawnedItem);
    }
}
