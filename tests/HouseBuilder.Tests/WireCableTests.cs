using System.Linq;
using UnityEngine;
using Xunit;

public class WireCableTests : GameTest
{
    [Fact]
    public void CableFromAFuseThroughAChannelFeedsThePattressBox()
    {
        Rig.Build();
        var cables = CableKit.Wire();
        CableKit.Controller<SolarCablesController, SolarMasterCable, SolarConnectibleCable, SolarConnector>(null);
        var updater = Scenery.Make<Obi.ObiFixedUpdater>("Updater");
        updater.gameObject.AddComponent<CablesFetcher>();
        CableKit.Remover();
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
        Assert.Equal(3, updater.solvers.Count);
        Assert.Equal(master.cableSegments, updater.solvers.Take(2));
        float laid = DependencyManager.statsManager.GetCableLength() - before;
        Assert.InRange(laid, 1.1f, 1.3f);
        Assert.Equal(10f - laid, roll.currentUsingValue, 3);
        Rig.Aim(master.GetComponentInChildren<WireCableRemovalPoint>());
        Assert.Equal("", Rig.PromptText("removal"));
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

public class WireCableOriginTests : GameTest
{
    private static void Lay(Component from, Component to)
    {
        CableKit.Use(from);
        CableKit.Use(to);
    }

    [Fact]
    public void EachOriginLinksOnlyTheEndsItAllowsAndAnythingElseAbandonsTheCable()
    {
        Rig.Build();
        var cables = CableKit.Wire();
        CableKit.Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.9f, 1.6f, 1.2f)), second = CableKit.Fuse(new Vector3(-0.9f, 1.3f, 1.2f)), third = CableKit.Fuse(new Vector3(0, 1.3f, 1.2f));
        PattresCableSpot box = CableKit.Pattress(new Vector3(-0.6f, 1.6f, 1.2f)), unfed = CableKit.Pattress(new Vector3(-0.3f, 1.3f, 1.2f));
        var controller = box.GetComponentInParent<PattresCablesController>();
        var toLamp = CableKit.Under<PattresCableSpot>(controller, "ToLamp", new Vector3(-0.3f, 1.6f, 1.2f));
        var fromLamp = CableKit.Under<PattresCableSpot>(controller, "FromLamp", new Vector3(0.6f, 1.6f, 1.2f));
        DeviceCableSpot lamp = CableKit.Device(new Vector3(0, 1.6f, 1.2f)), lamp2 = CableKit.Device(new Vector3(0.3f, 1.6f, 1.2f)), spare = CableKit.Device(new Vector3(0.3f, 1.3f, 1.2f));
        Inverter inverter = CableKit.Inverter(new Vector3(-0.6f, 1.3f, 2));
        var inverterSpot = CableKit.Under<InverterFuseboxSpot>(inverter, "FromFuseBox", new Vector3(-0.6f, 1.3f, 1.2f));

        CableKit.Use(unfed);
        CableKit.Use(inverterSpot);
        Assert.Null(cables.currentMasterCable);
        Assert.Contains(EngineHost.Log, l => l.type == LogType.Error && l.message == "There is no fusebox cable coming out of the PattresBox.");

        Lay(fuse, box);
        Lay(toLamp, lamp);
        Lay(lamp2, fromLamp);
        Lay(second, inverterSpot);
        Assert.Equal(new Device[] { lamp.deviceCablesController.device, lamp2.deviceCablesController.device }, controller.ConnectedDevices);
        Assert.All(new[] { lamp, lamp2 }, l => Assert.Same(controller, l.deviceCablesController.connectedPattresBox));
        Assert.True(lamp.deviceCablesController.optionalDeviceAssemblingSpot.gameObject.activeSelf);
        Assert.True(EngineHost.Get<HouseBuilder.Assembling.AssemblingSpot>(controller, "doubleSwitchSpot").gameObject.activeSelf);
        Assert.Same(second.linkedFuse, inverter.LinkedFuse);

        foreach (Component end in new Component[] { spare, fuse, Rig.Floor })
        {
            Lay(third, end);
            Assert.Null(cables.currentMasterCable);
            Assert.False(third.linkedFuse.isUsed || third.takenByAnotherConnector || spare.takenByAnotherConnector);
        }
    }
}

public class WireCablePromptTests : GameTest
{
    private static Color Colour(Component target)
    {
        Rig.Aim(target);
        return Object.FindObjectOfType<WireCablesController>().currentCableSegment.cableRenderer.material.color;
    }

    [Fact]
    public void PromptsFollowTheSpotAndTheHeldItemAndThePreviewColoursTheTarget()
    {
        Rig.Build();
        CableKit.Wire();
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.6f, 1.6f, 1.2f));
        var channel = CableKit.Channel(new Vector3(0, 1.6f, 1.2f), new Vector3(1.2f, 0.1f, 0.02f));
        var inverterSpot = CableKit.Under<InverterFuseboxSpot>(CableKit.Inverter(new Vector3(0.6f, 1.6f, 2)), "FromFuseBox", new Vector3(0.6f, 1.6f, 1.2f));
        var prompt = EngineHost.Get<TMPro.TMP_Text>(Rig.Prompts, "actionPrompt");

        Rig.Aim(fuse);
        Assert.Equal("No cable in hand", prompt.text);
        CableKit.Roll<CableItem>("Item_Cable", 10f);
        Rig.Aim(inverterSpot);
        Assert.Equal(("The cable must start at the fuse box", Color.red), (prompt.text, prompt.color));
        CableKit.Use(fuse);
        Rig.Aim(fuse);
        Assert.Equal(("This spot is taken by another connector", Color.red), (prompt.text, prompt.color));

        Assert.Equal(Color.green, Colour(channel));
        Assert.Equal(Color.blue, Colour(inverterSpot));
        Assert.Equal(Color.red, Colour(Rig.Floor));
        CableKit.Use(channel);
        CableKit.Use(Rig.Floor);
        Rig.Aim(channel.transform.position);
        Assert.Equal(("Press LMB to continue the cable", Color.white), (prompt.text, prompt.color));
    }
}

public class WireCableRemovalTests : GameTest
{
    [Fact]
    public void OnlyTheLastSegmentOfAnUnendedCableGoesAndTheLastOneFreesTheCableAndItsFuse()
    {
        Rig.Build();
        var cables = CableKit.Wire();
        CableKit.Remover();
        FuseSpot fuse = CableKit.Fuse(new Vector3(-0.9f, 1.6f, 1.2f));
        var first = CableKit.Channel(new Vector3(-0.3f, 1.6f, 1.2f), new Vector3(0.6f, 0.1f, 0.02f));
        var second = CableKit.Channel(new Vector3(0.3f, 1.6f, 1.2f), new Vector3(0.6f, 0.1f, 0.02f));
        CableKit.Roll<CableItem>("Item_Cable", 10f);
        CableKit.Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        CableKit.Use(first);
        CableKit.Use(second);
        CableKit.Use(Rig.Floor);
        var probes = master.GetComponentsInChildren<WireCableRemovalPoint>();
        Assert.Equal(2, probes.Length);

        // Found from the free end back: the first segment's probe is not removable while the second stands.
        Rig.Aim(probes[1]);
        Assert.Equal("", Rig.PromptText("removal"));
        foreach (var probe in probes)
        {
            Rig.Aim(probe);
            Assert.Equal("Press ESCAPE to remove the cable", Rig.PromptText("removal"));
            EngineHost.PerformAction("Cancel");
            EngineHost.RunFrames(2);
        }
        Assert.False(master);
        Assert.False(fuse.linkedFuse.isUsed || fuse.takenByAnotherConnector);
    }
}
