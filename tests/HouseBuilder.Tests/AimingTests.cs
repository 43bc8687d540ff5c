/*
 * Checks how the player's interaction ray picks targets. An aimed pickup within reach is outlined,
 * gets a prompt and is taken with Interact. Pickups that are too far, behind a wall or on the
 * blocking layer give no outline or prompt. Freeing the cursor turns off every player input action
 * until the cursor is locked again. Each test starts from a fresh rig with Rig.Build.
 */
using UnityEngine;
using Xunit;

public class AimingTests : GameTest
{
    /// <summary>
    /// Puts a 0.3 m solid pickup at eye height 1.6 at (x, z) and sets its private item field by
    /// reflection. The OutlineObject lets tests read the highlight. Passing a layer other than
    /// Rig.Interactable checks which layers the ray treats as targets.
    /// </summary>
    private static ItemObject Pickup(Item item, float x, float z, int layer = Rig.Interactable)
    {
        var pickup = Rig.Solid<ItemObject>(item.id, new Vector3(x, 1.6f, z), layer, new Vector3(0.3f, 0.3f, 0.3f));
        EngineHost.Set(pickup, "item", item);
        pickup.gameObject.AddComponent<OutlineObject>();
        return pickup;
    }

    private static bool Outlined(Component c) => c.GetComponent<OutlineObject>().enabled;

    [Fact]
    public void AimedPickupIsOutlinedPromptedAndPickedUpWithInteract()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        ItemObject pickup = Pickup(hammer, 0, 1.5f);
        Rig.Aim(pickup);
        // The interaction's private PreviousFetchedComponent shows which interactable the ray last
        // found.
        Assert.Same(pickup, EngineHost.Get<HouseBuilder.Interactions.IInteractable>(Rig.Interaction, "PreviousFetchedComponent"));
        Assert.True(Outlined(pickup));
        Assert.Equal("Press E to pick up", Rig.PromptText("interaction"));

        Rig.Perform("Interact");
        Assert.Same(hammer, Rig.Slots[0].CurrentItem);
        // A destroyed Unity object compares false, so this asserts the pickup was removed once the
        // hammer went to slot 0.
        Assert.False(pickup);
        Assert.Equal("", Rig.PromptText("interaction"));
    }

    [Fact]
    public void RayStopsAtReachWallsAndBlockers()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        // near and blocked are at z 2, far is at z 4. Aiming at far after near must clear near's
        // outline as well as leave far unlit.
        ItemObject near = Pickup(hammer, -0.5f, 2), far = Pickup(hammer, 0.5f, 4), blocked = Pickup(hammer, 1.5f, 2, Rig.Blocking);
        Rig.Aim(near);
        Rig.Aim(far);
        Assert.False(Outlined(near) || Outlined(far));
        Assert.Equal("", Rig.PromptText("interaction"));
        Rig.Aim(blocked);
        Assert.Equal("", Rig.PromptText("interaction"));

        // Under the Gamepad scheme the prompt names X instead of E.
        EngineHost.SwitchControlScheme(Rig.Input, "Gamepad");
        Rig.Aim(near);
        Assert.Equal("Press X to pick up", Rig.PromptText("interaction"));
        // A thin wall at z 1.5, on the same line as near at z 2, must stop the ray one frame after
        // it appears.
        Rig.Solid<BoxCollider>("Wall", new Vector3(-0.5f, 1.6f, 1.5f), 0, new Vector3(1, 1, 0.1f));
        EngineHost.RunFrames(1);
        Assert.Equal("", Rig.PromptText("interaction"));
        Assert.False(Outlined(near));

        Rig.Aim(Rig.Solid<BlockAction>("WallBlock", new Vector3(0, 0.5f, 1.5f), Rig.ToolTarget));
        Assert.Null(EngineHost.Get<IToolAction>(Rig.Action, "CurrentFetchedComponent"));
    }

    [Fact]
    public void FreeCursorStopsThePlayersControlsAndLockingRestoresThem()
    {
        Rig.Build();
        Rig.Inventory.AddItemToSlot(Rig.Item<HammerItem>("Item_Hammer"));
        GameObject image = Rig.Crosshair.GetComponentInChildren<UnityEngine.UI.Image>().gameObject;
        // With the cursor freed, pressing 1 for five frames must not select a slot. The cursor is
        // unlocked and shown, and the crosshair image is hidden.
        Rig.Crosshair.SetCursorActivity(true);
        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.RunFrames(5);
        Assert.Equal((CursorLockMode.None, true, false), (Cursor.lockState, Cursor.visible, image.activeSelf));
        Assert.Null(Rig.Inventory.currentSelectedSlot);
        Assert.All(new Systems.IInputAction[] { Rig.Movement, Rig.Look, Rig.Interaction, Rig.GeneralInteraction, Rig.Action, Rig.Inventory }, a => Assert.False(a.IsActive));

        Rig.Crosshair.SetCursorActivity(false);
        // After locking, the same key press selects the slot and spawns the hammer, showing that
        // input works again.
        EngineHost.PressKey(KeyCode.Alpha1);
        EngineHost.RunFrames(2);
        Assert.Equal((CursorLockMode.Locked, false, true), (Cursor.lockState, Cursor.visible, image.activeSelf));
        Assert.IsType<HammerItem>(Rig.Inventory.SpawnedItem);
    }
}
