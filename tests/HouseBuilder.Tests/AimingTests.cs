using System.Linq;
using UnityEngine;
using Xunit;

public class AimingTests : GameTest
{
    [Fact]
    public void AimedPickupIsOutlinedPromptedAndPickedUpWithInteract()
    {
        Rig.Build();
        Item hammer = Rig.Item<HammerItem>("Item_Hammer");
        var pickup = Rig.Solid<ItemObject>("Hammer", new Vector3(0, 1, 1.5f), Rig.Interactable, new Vector3(0.3f, 0.3f, 0.3f));
        EngineHost.Set(pickup, "item", hammer);
        var outline = pickup.gameObject.AddComponent<OutlineObject>();

        Rig.Aim(pickup);
        Assert.True(outline.enabled);
        Assert.Equal("Press E to pick up", Rig.PromptText("interaction"));

        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.Same(hammer, Rig.Slots[0].CurrentItem);
        Assert.False(pickup);
        Assert.Equal("", Rig.PromptText("interaction"));

        HammerItem held = (HammerItem)Rig.Hold(hammer);
        Assert.Same(held, HouseBuilder.Player.ActionController.CurrentItem);
    }
}
