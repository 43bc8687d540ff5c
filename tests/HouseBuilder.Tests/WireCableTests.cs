using UnityEngine;
using Xunit;

public class WireCableTests : GameTest
{
    [Fact]
    public void CableFromAFuseThroughAChannelFeedsThePattressBox()
    {
        Rig.Build();
        var cables = CableKit.Wire();
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.6f, 1.6f, 1.2f));
        var channel = CableKit.Channel(new Vector3(0, 1.6f, 1.2f), new Vector3(1.2f, 0.1f, 0.02f));
        PattresCableSpot box = CableKit.Pattress(new Vector3(0.6f, 1.6f, 1.2f));
        AudioSource sounds = CableKit.Sounds(Sound.CableLaying);
        CableItem roll = CableKit.Roll<CableItem>("Item_Cable", 10f);
        float before = DependencyManager.statsManager.GetCableLength();

        Rig.Aim(fuse);
        Assert.Equal("Press LMB to start a cable", Rig.PromptText("action"));
        CableKit.Use(fuse);
        Assert.True(fuse.linkedFuse.isUsed);
        WireMasterCable master = cables.currentMasterCable;
        Assert.Same(fuse.linkedFuse, master.sourceFuse);

        CableKit.Use(channel);
        Assert.True(sounds.isPlaying);
        CableKit.Use(box);

        Assert.Null(cables.currentMasterCable);
        Assert.Same(master, box.pattresCablesController.FuseBoxCable);
        Assert.Same(box, master.endingSpot);
        Assert.True(box.takenByAnotherConnector && fuse.takenByAnotherConnector);
        Assert.Equal(2, master.cableSegments.Count);
        float laid = DependencyManager.statsManager.GetCableLength() - before;
        Assert.InRange(laid, 1.1f, 1.3f);
        Assert.Equal(10f - laid, roll.currentUsingValue, 3);
    }
}

public class WireCableEndTests : GameTest
{
    [Fact]
    public void RollsUsedUpOnAChannelOrOnTheEndSpotAndEndSpansOutOfTheChannelKeepTheLaidCable()
    {
        Rig.Build();
        var cables = CableKit.Wire();
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.6f, 1.6f, 1.2f));
        var channel = CableKit.Channel(new Vector3(-0.2f, 1.6f, 1.2f), new Vector3(0.8f, 0.1f, 0.02f));
        PattresCableSpot box = CableKit.Pattress(new Vector3(0.6f, 1.6f, 1.2f));
        CableKit.Roll<CableItem>("Item_Cable", 0.3f);

        CableKit.Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        CableKit.Use(channel);
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.Null(cables.currentMasterCable);
        Assert.Single(master.cableSegments);
        WireConnector last = master.GetComponentInChildren<WireConnector>();
        Assert.True(last.LastConnection && last.connectorCollider.enabled);

        // A new roll goes on from the free connector; the span to the box leaves the channel.
        CableKit.Roll<CableItem>("Item_Cable", 0.5f);
        CableKit.Use(last);
        Assert.Same(master, cables.currentMasterCable);
        CableKit.Use(box);
        Assert.Null(cables.currentMasterCable);
        Assert.Null(box.pattresCablesController.FuseBoxCable);
        Assert.False(box.takenByAnotherConnector);
        Assert.Single(master.cableSegments);
        Assert.True(fuse.linkedFuse.isUsed);

        // With the channel cut on to the box, the roll runs out on the click that ends the cable.
        CableKit.Channel(new Vector3(0.4f, 1.6f, 1.2f), new Vector3(0.6f, 0.1f, 0.02f));
        CableKit.Use(last);
        CableKit.Use(box);
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.Same(master, box.pattresCablesController.FuseBoxCable);
        Assert.Equal(2, master.cableSegments.Count);
        Assert.Same(box, master.endingSpot);
    }
}
