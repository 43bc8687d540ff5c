using System.Linq;
using UnityEngine;
using Xunit;
using static CableKit;

public class WireCableTests : GameTest
{
    private static (TMPro.TMP_Text, Color) Prompt(Component target)
    {
        Rig.Aim(target);
        var prompt = EngineHost.Get<TMPro.TMP_Text>(Rig.Prompts, "actionPrompt");
        return (prompt, Object.FindObjectOfType<WireCablesController>().currentCableSegment?.cableRenderer.material.color ?? default);
    }

    [Fact]
    public void CableFromAFuseThroughAChannelFeedsThePattressBox()
    {
        Rig.Build();
        var cables = Wire();
        Solar();
        var updater = Scenery.Make<Obi.ObiFixedUpdater>("Updater");
        updater.gameObject.AddComponent<CablesFetcher>();
        Remover();
        FuseSpot fuse = Fuse(At(-0.6f));
        var channel = Channel(At(0), new Vector3(1.2f, 0.1f, 0.02f));
        PattresCableSpot box = Pattress(At(0.6f));
        EngineHost.Get<System.Collections.Generic.List<SoundClip>>(DependencyManager.audioManager, "soundClips").Add(new SoundClip { type = Sound.CableLaying, clip = EngineHost.CreateAudioClip("Laying", 1) });
        float before = DependencyManager.statsManager.GetCableLength();

        Assert.Equal("No cable in hand", Prompt(fuse).Item1.text);
        CableItem roll = Roll<CableItem>("Item_Cable", 10f);
        Assert.Equal("Press LMB to start a cable", Prompt(fuse).Item1.text);
        Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        Assert.True(fuse.linkedFuse.isUsed && master.sourceFuse == fuse.linkedFuse);
        var (prompt, _) = Prompt(fuse);
        Assert.Equal(("This spot is taken by another connector", Color.red), (prompt.text, prompt.color));
        Assert.Equal(new[] { Color.green, Color.blue, Color.red }, new Component[] { channel, box, Rig.Floor }.Select(t => Prompt(t).Item2));

        Use(channel);
        Assert.True(EngineHost.Get<AudioSource>(DependencyManager.audioManager, "soundSource").isPlaying);
        Use(box);
        Assert.Null(cables.currentMasterCable);
        Assert.Same(master, box.pattresCablesController.FuseBoxCable);
        Assert.True(master.endingSpot == box && box.takenByAnotherConnector);
        Assert.Equal(master.cableSegments, updater.solvers.Take(2));
        float laid = DependencyManager.statsManager.GetCableLength() - before;
        Assert.InRange(laid, 1.1f, 1.3f);
        Assert.Equal(10f - laid, roll.currentUsingValue, 3);
        Rig.Aim(master.GetComponentInChildren<WireCableRemovalPoint>());
        Assert.Equal("", Rig.PromptText("removal"));
    }

    [Fact]
    public void RollsUsedUpOnAChannelOrOnTheEndSpotAndEndSpansOutOfTheChannelKeepTheLaidCable()
    {
        Rig.Build();
        var cables = Wire();
        FuseSpot fuse = Fuse(At(-0.6f));
        Channel(At(-0.2f), new Vector3(0.8f, 0.1f, 0.02f));
        PattresCableSpot box = Pattress(At(0.6f));
        Roll<CableItem>("Item_Cable", 0.3f);
        Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        Use(At(-0.2f));
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.Null(cables.currentMasterCable);
        WireConnector last = master.GetComponentInChildren<WireConnector>();
        Assert.True(last.LastConnection && last.connectorCollider.enabled);

        // A new roll goes on from the free connector; the span to the box leaves the channel.
        Roll<CableItem>("Item_Cable", 0.5f);
        Assert.Equal("Press LMB to continue the cable", Prompt(last).Item1.text);
        Use(last);
        Assert.Same(master, cables.currentMasterCable);
        Use(box);
        Assert.Null(cables.currentMasterCable);
        Assert.False(box.pattresCablesController.FuseBoxCable || box.takenByAnotherConnector);
        Assert.True(master.cableSegments.Count == 1 && fuse.linkedFuse.isUsed);

        // With the channel cut on to the box, the roll runs out on the click that ends the cable.
        Channel(At(0.4f), new Vector3(0.6f, 0.1f, 0.02f));
        Lay(last, box);
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.Same(master, box.pattresCablesController.FuseBoxCable);
        Assert.True(master.cableSegments.Count == 2 && master.endingSpot == box);
    }

    [Fact]
    public void EachOriginLinksOnlyTheEndsItAllowsAndAnythingElseAbandonsTheCable()
    {
        Rig.Build();
        var cables = Wire();
        Roll<CableItem>("Item_Cable", 10f);
        FuseSpot fuse = Fuse(At(-0.9f)), other = Fuse(At(0));
        PattresCableSpot unfed = Pattress(At(-0.3f));
        DeviceCableSpot lamp = Device(At(0.3f));
        Inverter inverter = Inverter();
        var inverterSpot = Under<InverterFuseboxSpot>(inverter, "FromFuseBox", At(-0.6f));

        Use(unfed);
        Assert.Contains(EngineHost.Log, l => l.message == "There is no fusebox cable coming out of the PattresBox.");
        var (prompt, _) = Prompt(inverterSpot);
        Assert.Equal(("The cable must start at the fuse box", Color.red), (prompt.text, prompt.color));
        Use(inverterSpot);
        Assert.Null(cables.currentMasterCable);
        Lay(fuse, inverterSpot);
        Assert.Same(fuse.linkedFuse, inverter.LinkedFuse);

        foreach (Component end in new Component[] { lamp, fuse, Rig.Floor })
        {
            Lay(other, end);
            Assert.Null(cables.currentMasterCable);
            Assert.False(other.linkedFuse.isUsed || other.takenByAnotherConnector || lamp.takenByAnotherConnector);
        }
    }

    [Fact]
    public void OnlyTheLastSegmentOfAnUnendedCableGoesAndTheLastOneFreesTheCableAndItsFuse()
    {
        Rig.Build();
        var cables = Wire();
        Remover();
        FuseSpot fuse = Fuse(At(-0.9f));
        Roll<CableItem>("Item_Cable", 10f);
        Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        Lay(Channel(At(-0.3f), new Vector3(0.6f, 0.1f, 0.02f)), Channel(At(0.3f), new Vector3(0.6f, 0.1f, 0.02f)), Rig.Floor);
        // Found from the free end back: the first segment's probe is not removable while the second stands.
        var probes = master.GetComponentsInChildren<WireCableRemovalPoint>();
        Rig.Aim(probes[1]);
        Assert.Equal("", Rig.PromptText("removal"));
        foreach (var probe in probes)
        {
            Rig.Aim(probe);
            Assert.Equal("Press ESCAPE to remove the cable", Rig.PromptText("removal"));
            EngineHost.PerformAction("Cancel");
            EngineHost.RunFrames(2);
        }
        Assert.False(master || fuse.linkedFuse.isUsed || fuse.takenByAnotherConnector);
    }
}
