/*
 * Drives cable laying through the scene helpers and checks what the player would see. Each test
 * builds a rig, places spots, channels and a roll, then aims and clicks with Use or Lay. It then
 * checks prompts and their colors, the controller's current cable, which spots are taken, segment
 * counts and what is left on the roll. CableTests covers wire cables from fuses, refused origins
 * and ends, removing an unended cable, and an underground cable through a dug hole.
 * SolarCableTests covers plus and minus cables through a splitter to a roof junction, and placing
 * splitters, frames and panels. Within a test the order of clicks matters: a cable exists only
 * after a click on a valid origin, and cables.currentMasterCable stays set until an end spot or an
 * empty roll finishes it.
 */
using System.Linq;
using UnityEngine;
using static UnityEngine.EngineHost;
using static Rig;
using static Scenery;
using Xunit;
using static CableKit;

public class CableTests : GameTest
{
    /// <summary>
    /// Aims at the target first, because the prompt text and color follow whatever is aimed at,
    /// then reads both from the actionPrompt field so a test can compare message and tint as one
    /// tuple.
    /// </summary>
    private static (string, Color) Prompt(Component target)
    {
        Aim(target);
        var prompt = Get<TMPro.TMP_Text>(Prompts, "actionPrompt");
        return (prompt.text, prompt.color);
    }

    [Fact]
    public void CableFromAFuseAlongAChannelFeedsThePattressBox()
    {
        Build();
        var cables = Wire();
        Solar();
        // An Obi fixed updater carrying a CablesFetcher, so the test can later check that the
        // solvers of laid segments end up in updater.solvers.
        var updater = Make<Obi.ObiFixedUpdater>("Updater");
        updater.gameObject.AddComponent<CablesFetcher>();
        Remover();
        FuseSpot fuse = Fuse(At(-0.6f));
        var channel = Channel(At(0), 1.2f);
        PattresCableSpot box = Pattress(At(0.6f));
        // Adds a CableLaying clip to the audio manager's private clip list; without it the check
        // that the sound source plays after the channel click could not pass.
        Get<System.Collections.Generic.List<SoundClip>>(DependencyManager.audioManager, "soundClips").Add(new SoundClip { type = Sound.CableLaying, clip = CreateAudioClip("Laying", 1) });
        // The stats manager's total cable length before laying; the difference after the box click
        // is the length this cable added.
        float before = DependencyManager.statsManager.GetCableLength();

        CableItem roll = Roll<CableItem>("Item_Cable", 10f);
        // A free fuse offers to start a cable in white; once used, the same fuse answers in red
        // that it is taken.
        Assert.Equal(("Press LMB to start a cable", Color.white), Prompt(fuse));
        Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        Assert.True(fuse.linkedFuse.isUsed && master.sourceFuse == fuse.linkedFuse);
        Assert.Equal(("This spot is taken by another connector", Color.red), Prompt(fuse));
        // While a cable is in hand, the current segment's material previews the aimed target:
        // green over the channel, blue over the pattress box and red over bare floor.
        Assert.Equal(new[] { Color.green, Color.blue, Color.red }, new Component[] { channel, box, Rig.Floor }.Select(t => { Aim(t); return cables.currentCableSegment.cableRenderer.material.color; }));

        Use(channel);
        Assert.True(Get<AudioSource>(DependencyManager.audioManager, "soundSource").isPlaying);
        // Clicking the box finishes the cable: the controller lets go of it and the box's
        // controller keeps it as its fuse box cable.
        Use(box);
        Assert.Null(cables.currentMasterCable);
        Assert.Same(master, box.pattresCablesController.FuseBoxCable);
        Assert.True(master.endingSpot == box && box.takenByAnotherConnector);
        // The first two solvers registered with the updater are this cable's segments, in segment
        // order.
        Assert.Equal(master.cableSegments, updater.solvers.Take(2));
        float laid = DependencyManager.statsManager.GetCableLength() - before;
        // Fuse and box sit at -0.6 and 0.6 with a 1.2 long channel between them, so about 1.2
        // should be laid; the range allows 0.1 either side.
        Assert.InRange(laid, 1.1f, 1.3f);
        // Laid length is taken off the 10 unit roll, compared to three decimal places.
        Assert.Equal(10f - laid, roll.currentUsingValue, 3);
        Aim(master.GetComponentInChildren<WireCableRemovalPoint>());
        // A finished cable's removal probe shows an empty removal prompt, unlike the unended cable
        // in the next test.
        Assert.Equal("", PromptText("removal"));
    }

    [Fact]
    public void UsedUpRollsAndEndSpansOutOfTheChannelKeepTheLaidCable()
    {
        Build();
        var cables = Wire();
        FuseSpot fuse = Fuse(At(-0.6f));
        Channel(At(-0.2f), 0.8f);
        PattresCableSpot box = Pattress(At(0.6f));
        // A roll of only 0.3 runs out on the first click into the channel, which ends the cable
        // there.
        Roll<CableItem>("Item_Cable", 0.3f);
        Use(fuse);
        WireMasterCable master = cables.currentMasterCable;
        Use(At(-0.2f));
        // Running out removes the spawned item and ends the cable while keeping what was laid.
        Assert.Null(Inventory.SpawnedItem);
        Assert.Null(cables.currentMasterCable);
        WireConnector last = master.GetComponentInChildren<WireConnector>();
        // The free end is marked as the last connection, and its collider stays enabled so it can
        // be aimed at and continued.
        Assert.True(last.LastConnection && last.connectorCollider.enabled);

        // A new roll goes on from the free end; the span to the box leaves the channel.
        Roll<CableItem>("Item_Cable", 0.5f);
        Assert.Equal(("Press LMB to continue the cable", Color.white), Prompt(last));
        Use(last);
        // Continuing from the free end picks up the same master cable, not a new one.
        Assert.Same(master, cables.currentMasterCable);
        Use(box);
        Assert.Null(cables.currentMasterCable);
        // The span from the channel to the box is not laid: the box stays free and has no fuse box
        // cable, yet the cable already laid keeps its fuse in use.
        Assert.False(box.pattresCablesController.FuseBoxCable || box.takenByAnotherConnector);
        Assert.True(master.cableSegments.Count == 1 && fuse.linkedFuse.isUsed);

        // With the channel cut to the box, the roll runs out on the end click.
        Channel(At(0.4f), 0.6f);
        Lay(last, box);
        Assert.Null(Inventory.SpawnedItem);
        Assert.Same(master, box.pattresCablesController.FuseBoxCable);
        // With the second channel the end click lays a second segment and ends the cable at the
        // box.
        Assert.True(master.cableSegments.Count == 2 && master.endingSpot == box);
    }

    [Fact]
    public void OriginsLinkOnlyWhatTheyAllowAndUnendedCablesComeOffFromTheEnd()
    {
        Build();
        var cables = Wire();
        Remover();
        Roll<CableItem>("Item_Cable", 10f);
        // Two fuses at the same x, the second offset to 1.3 in the second coordinate, so a
        // separate cable can be started from it.
        FuseSpot fuse = Fuse(At(-0.9f)), other = Fuse(At(-0.9f, 1.3f));
        PattresCableSpot unfed = Pattress(At(-0.3f));
        DeviceCableSpot lamp = Device(At(0.3f));
        // The inverter gets a fitting spot as its cable assembly, and its fuse box spot sits under
        // it at -0.6.
        var inverter = Make<Inverter>("Inverter", null, ("inverterCablesAssembling", Make<HouseBuilder.Assembling.AssemblingSpot>("Fitting")));
        var inverterSpot = Under<InverterFuseboxSpot>(inverter, "FromFuseBox", At(-0.6f));

        Use(unfed);
        // Clicking a pattress box that has no fuse box cable logs this message and starts nothing.
        Assert.Contains(Log, l => l.message == "There is no fusebox cable coming out of the PattresBox.");
        // The inverter's fuse box spot refuses to start a cable, with a red prompt, and clicking
        // it leaves the controller empty.
        Assert.Equal(("The cable must start at the fuse box", Color.red), Prompt(inverterSpot));
        Use(inverterSpot);
        Assert.Null(cables.currentMasterCable);
        Lay(fuse, inverterSpot);
        // Laying from a fuse to the inverter spot hands the fuse's linked fuse to the inverter.
        Assert.Same(fuse.linkedFuse, inverter.LinkedFuse);
        // Solver count before the refused cables; it must be the same after them.
        int solvers = Object.FindObjectsOfType<Obi.ObiSolver>().Length;
        // A lamp spot, an already used fuse and bare floor are each refused as an end: the cable
        // is dropped, and neither fuse nor lamp is marked used or taken.
        foreach (Component end in new Component[] { lamp, fuse, Rig.Floor })
        {
            Lay(other, end);
            Assert.Null(cables.currentMasterCable);
            Assert.False(other.linkedFuse.isUsed || other.takenByAnotherConnector || lamp.takenByAnotherConnector);
        }
        Assert.Equal(solvers, Object.FindObjectsOfType<Obi.ObiSolver>().Length);

        Use(other);
        WireMasterCable master = cables.currentMasterCable;
        // Two channels laid, then a click on the floor that leaves the cable unended and still
        // held by the controller.
        Lay(Channel(At(-0.3f, 1.3f), 0.6f), Channel(At(0.3f, 1.3f), 0.6f), Rig.Floor);
        // The first segment's probe is not removable while the second stands.
        var probes = master.GetComponentsInChildren<WireCableRemovalPoint>();
        Aim(probes[1]);
        Assert.Equal("", PromptText("removal"));
        // Probes are removed in the order GetComponentsInChildren returns them; each offers the
        // ESCAPE prompt, and Cancel removes it, with two frames for the destruction to take
        // effect.
        foreach (var probe in probes)
        {
            Aim(probe);
            Assert.Equal("Press ESCAPE to remove the cable", PromptText("removal"));
            PerformAction("Cancel");
            RunFrames(2);
        }
        // The master cable reads as false once destroyed, and its fuse is free again.
        Assert.False(master || other.linkedFuse.isUsed || other.takenByAnotherConnector);
    }

    [Fact]
    public void CableThroughTheDugHoleReachesThePlacedElectricBox()
    {
        Build();
        // Marks the gameplay tutorial as passed before the underground cable tip is set.
        TutorialManager.gameplayTutorialPassed = true;
        Tip("CableUnderGroundTutorial");
        QuestObjective connections = Quest(QuestObjectiveType.PowerSourceConnection);
        // Ground at y 0 on a terrain 10 m wide, with a hole 0.2 m deep before the player.
        Rig.Floor.enabled = false;
        // Heights are fractions of the 2 m size: 0.5 puts the ground at 1 m, which the terrain
        // position of -1 brings to y 0, and 0.4 puts the hole floor at y -0.2.
        var data = new TerrainData { heightmapResolution = 33, size = new Vector3(10, 2, 10) };
        float[,] ground = new float[33, 33], hole = new float[5, 7];
        // Flat index i maps to row i / 33 and column i % 33, covering all 33 by 33 samples; the
        // hole loop does the same with 7 columns.
        for (int i = 0; i < ground.Length; i++) ground[i / 33, i % 33] = 0.5f;
        for (int i = 0; i < hole.Length; i++) hole[i / 7, i % 7] = 0.4f;
        data.SetHeights(0, 0, ground);
        var terrain = Make<TerrainAction>("Terrain");
        (terrain.gameObject.layer, terrain.transform.position) = (ToolTarget, new Vector3(-5, -1, -5));
        var collider = terrain.gameObject.AddComponent<TerrainCollider>();
        collider.terrainData = data;
        var confirmation = Make<HoleFillingConfirmation>("HoleFilling");
        Get<Canvas>(confirmation, "canvas").enabled = false;
        var dirt = Solid<DirtStack>("Dirt", new Vector3(-0.6f, 0.3f, 0.3f), Interactable, Vector3.one * 0.3f);
        var digging = Make<DiggingController>("Digging", null, ("terrain", terrain.gameObject.AddComponent<Terrain>()), ("originalTerrainData", data),
            ("terrainCollider", collider), ("holeFillingConfirmation", confirmation), ("dirtStack", dirt));
        // One frame lets the digging controller set up its own terrainData; the hole is written
        // into that copy, and the collider is pointed at it afterwards.
        RunFrames(1);
        // Samples are 10 / 32 = 0.3125 m apart, so 7 columns from column 13 and 5 rows from row 18
        // cover about x -0.94 to 0.94 and z 0.63 to 1.88.
        digging.terrainData.SetHeights(13, 18, hole);
        collider.terrainData = digging.terrainData;

        // The electric box goes on the outer wall; its cable spot reaches down into the hole.
        var box = Prefab<Transform>("ElectricBox");
        var boxSpot = Under<UndergroundCableEndingSpot>(box, "BoxSpot", Vector3.zero, ("spotStateData", States(Make<SpotStateData>("State", box))));
        boxSpot.transform.localPosition = new Vector3(-0.1f, -0.45f, 0);
        Hold<ElectricBoxItem>("Item_ElectricBox", ("electricBoxPrefab", box.gameObject), ("electricBoxPreviewPrefab", Prefab<BoxCollider>("BoxPreview").On(2, 0.2f).gameObject),
            ("insideCollidersCount", 2));
        Solid<OuterWallAction>("OuterWall", new Vector3(0.8f, 0.5f, 0.9f), ToolTarget, new Vector3(0.1f, 1, 1));
        // Clicking the outer wall places the box, and its spot is then read back through the
        // digging controller's powerTargetPoint.
        Use(new Vector3(0.75f, 0.3f, 0.9f));
        var target = (UndergroundCableEndingSpot)digging.powerTargetPoint;

        Controller<UndergroundCablesController, WireMasterCable, WireConnectibleCable, WireConnector>(null);
        // The first roll runs out in the hole, the second on the click at the box.
        var roll = Roll<UndergroundCableItem>("Item_UndergroundCable", 0.5f, ("maxRange", 4f));
        var pole = Under<UndergroundCableStartSpot>(null, "Pole", new Vector3(-0.5f, -0.1f, 0.9f));
        Use(pole);
        // A point at z 0.3 lies outside the hole, so the roll stays at 0.5 and the underground
        // cable tip is current.
        Use(new Vector3(-0.3f, 0, 0.3f));
        Assert.Equal((0.5f, "CableUnderGroundTutorial"), (roll.currentUsingValue, TutorialManager.currentTutorial.tutorialName));
        // Ended with no point laid, the cable leaves nothing behind.
        Use(Vector3.up * 4);
        // No Obi solver remains in the scene after the cable is ended.
        Assert.Empty(Object.FindObjectsOfType<Obi.ObiSolver>());
        Use(pole);
        Use(new Vector3(-0.1f, -0.2f, 0.9f));
        Use(new Vector3(0.3f, -0.2f, 0.9f));
        // Two points inside the hole use up the 0.5 roll, leaving no item in hand and two segments
        // laid.
        Assert.Equal((null, 2), (Inventory.SpawnedItem, Object.FindObjectOfType<WireMasterCable>().cableSegments.Count));
        Roll<UndergroundCableItem>("Item_UndergroundCable", 0.3f, ("maxRange", 4f));
        // The new roll continues from the last hole point, and the click on the box's spot ends
        // the cable with a third segment.
        Use(new Vector3(0.3f, -0.2f, 0.9f));
        Use(target);
        Assert.True(target.takenByAnotherConnector && Inventory.SpawnedItem == null);
        Assert.Equal(3, Object.FindObjectOfType<WireMasterCable>().cableSegments.Count);
        // The box spot's state becomes Working and the power source connection objective counts
        // one.
        Assert.Equal("Working", State(target.spotStateData));
        Assert.Equal(1, connections.currentAmount);
        // Interacting with the dirt stack after the cable is in opens the hole filling
        // confirmation.
        Use(dirt, "Interact");
        Assert.True(confirmation.IsActive);
    }
}

/// <summary>
/// Scene and state shared by the solar tests, filled in by Scene before each test uses them.
/// </summary>
public class SolarCableTests : GameTest
{
    private SolarCablesController cables;
    private SolarCableSpot plus;
    private SolarSpot entry, exit;
    private SolarCableSplitter splitter;
    private SolarConjuctiveSpot roofSpot;
    private Roof roof;

    /// <summary>A panel, a splitter, a roof junction, the roof and a roll.</summary>
    private void Scene(SolarCableType type, float length = 10f)
    {
        Build();
        cables = Solar();
        var panel = Make<SolarPanel>("Panel");
        // The panel's plus spot starts with Plus as its established type.
        plus = Under<SolarCableSpot>(panel, "Plus", At(-0.9f), ("initialEstablishedType", SolarCableType.Plus));
        splitter = Solid<SolarCableSplitter>("Splitter", new Vector3(-0.2f, 1.6f, 1.3f), Interactable, new Vector3(0.6f, 0.2f, 0.1f));
        entry = Under<SolarSpot>(splitter, "In", At(-0.4f));
        // The splitter has an entry spot and an exit spot, told apart only by exitSpot.
        exit = Under<SolarSpot>(splitter, "Out", At(0), ("exitSpot", true));
        BuildScene(() =>
        {
            var junction = Make<SolarConjunction>("Junction");
            junction.interiorSpot = Under<SolarConjuctiveSpot>(junction, "Interior", At(0.6f, 1.3f));
            // The roof spot belongs to the same junction as the interior spot that the first test
            // checks.
            roofSpot = Under<SolarConjuctiveSpot>(junction, "RoofSpot", At(0.5f), ("IsRoofSpot", true));
        });
        roof = Solid<Roof>("Roof", new Vector3(0, 2.4f, 1), ToolTarget, new Vector3(3, 0.2f, 1));
        // The item id is built from the type, for example Item_SolarCablePlus.
        Roll<SolarCableItem>("Item_SolarCable" + type, length, ("solarCableType", type));
    }

    /// <summary>
    /// Color of the first connectible segment's material; plus cables show red and minus cables
    /// black.
    /// </summary>
    private static Color Laid(SolarMasterCable master) => master.GetComponentInChildren<SolarConnectibleCable>().cableRenderer.material.color;

    [Fact]
    public void PlusFromThePanelThroughTheSplitterToTheJunctionShowsTheInverterOutput()
    {
        Scene(SolarCableType.Plus);
        QuestObjective roofCables = Quest(QuestObjectiveType.SolarPlusCableRoofInstallation);
        // The fuse box's inverter output spot is placed far from the player and checked only for
        // being active.
        var fuseBox = Make<FuseBox>("FuseBox", null, ("InverterOutSpot", Under<InverterOutSpot>(null, "InverterOut", new Vector3(0, 1, 3))));
        var updater = Make<Obi.ObiFixedUpdater>("Updater");
        updater.gameObject.AddComponent<CablesFetcher>();
        RunFrames(1);
        // After one frame the output spot is hidden while no junction is taken.
        Assert.False(fuseBox.InverterOutSpot.gameObject.activeSelf);

        Use(plus);
        SolarMasterCable master = cables.currentMasterCable;
        Lay(roof, entry);
        Assert.Equal(Color.red, Laid(master));
        // The first plus cable into the splitter gives it Plus polarity and takes one of its cable
        // spots.
        Assert.Equal((SolarCableType.Plus, 1), (splitter.establishedType, splitter.CableSpotsTaken));

        Lay(exit, roofSpot);
        // Ending at the roof spot marks the junction taken and shows its interior spot, which in
        // turn shows the fuse box's inverter output.
        Assert.True(roofSpot.conjunction.Taken && roofSpot.conjunction.interiorSpot.gameObject.activeSelf);
        Assert.True(fuseBox.InverterOutSpot.gameObject.activeSelf);
        Assert.Equal(1, roofCables.currentAmount);
        // Every solver in the scene is registered with the updater, compared as sets so order does
        // not matter.
        Assert.Equal(Object.FindObjectsOfType<Obi.ObiSolver>().ToHashSet(), updater.solvers.ToHashSet());
        // A minus cable from the junction to another splitter's exit is no plus roof cable.
        Roll<SolarCableItem>("Item_SolarCableMinus", 10f, ("solarCableType", SolarCableType.Minus));
        var out2 = Under<SolarSpot>(Make<SolarCableSplitter>("Splitter2"), "Out2", At(0.3f, 1.3f), ("exitSpot", true));
        Lay(roofSpot.conjunction.interiorSpot, out2);
        // The minus cable takes the second splitter's exit but does not raise the plus roof cable
        // count.
        Assert.True(out2.takenByAnotherConnector && roofCables.currentAmount == 1);
    }

    [Fact]
    public void MinusIsBlackPlusIsRefusedAndAFreedSplitterLosesItsPolarity()
    {
        Scene(SolarCableType.Minus, 0.5f);
        Remover();
        // The roof spot does not start a cable.
        Use(roofSpot);
        Assert.Null(cables.currentMasterCable);
        Use(exit);
        SolarMasterCable master = cables.currentMasterCable;
        // The roll runs out on the roof, which ends the cable.
        Use(roof);
        Assert.Null(cables.currentMasterCable);
        // The minus cable is black and gives the splitter Minus polarity.
        Assert.Equal((Color.black, SolarCableType.Minus), (Laid(master), splitter.establishedType));

        Roll<SolarCableItem>("Item_SolarCablePlus", 0.3f, ("solarCableType", SolarCableType.Plus));
        // With the splitter set to Minus, a plus cable is refused at both its entry and its exit.
        foreach (Component end in new Component[] { entry, exit })
        {
            Lay(plus, end);
            Assert.False(plus.takenByAnotherConnector || entry.takenByAnotherConnector);
        }
        Aim(master.GetComponentInChildren<SolarCableRemovalPoint>());
        PerformAction("Cancel");
        RunFrames(2);
        Assert.False(master);
        // Removing the only cable frees every splitter spot and resets its polarity to None.
        Assert.Equal((SolarCableType.None, 0, false), (splitter.establishedType, splitter.CableSpotsTaken, exit.takenByAnotherConnector));
        // The plus roll runs out on the end click.
        Lay(plus, entry);
        Assert.Null(Inventory.SpawnedItem);
        // Once freed, the splitter takes Plus from the new cable.
        Assert.True(splitter.establishedType == SolarCableType.Plus && entry.takenByAnotherConnector);
    }

    [Fact]
    public void SplittersAndFramesGoOnFreeSpotsAFrameTakesOnePanel()
    {
        Build();
        TutorialManager.gameplayTutorialPassed = true;
        QuestObjective panels = Quest(QuestObjectiveType.SolarPanelInstallation);
        Solid<Roof>("Roof", new Vector3(0, 2.4f, 1), ToolTarget, new Vector3(3, 0.2f, 1));
        Vector3 left = new Vector3(-0.5f, 2.3f, 1), right = new Vector3(0.5f, 2.3f, 1);
        // The splitter item turns in 90 degree steps about y through the Rotate action.
        var splitterItem = Item<SolarCableSplitterItem>("Item_Splitter", ("splitterPreviewPrefab", Prefab<BoxCollider>("SplitterPreview").gameObject), ("insideCollidersCount", 2),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Reference("Rotate")));
        var splitter = Prefab<SolarCableSplitter>("Splitter", ("splitterItemReference", splitterItem)).On(Interactable, 0.2f);
        Set(splitterItem.holdingItemPrefab, "splitterPrefab", splitter.gameObject);
        Hold(splitterItem);
        Aim(left);
        PerformAction("Rotate");
        RunFrames(1);
        Use(left);
        var placed = Object.FindObjectOfType<SolarCableSplitter>();
        // One Rotate before placing gives a yaw of 90 to within one degree, and the first slot is
        // emptied.
        Assert.Equal(90f, placed.transform.eulerAngles.y, 1);
        Assert.Null(Slots[0].CurrentItem);

        var frame = Prefab<SolarPanelFrame>("Frame").On(ToolTarget, 0.2f);
        Get<GameObject>(frame, "solarPanelObject").SetActive(false);
        Hold<SolarPanelFrameItem>("Item_Frame", ("solarPanelFramePrefab", frame), ("solarPanelFramePreviewPrefab", Prefab<BoxCollider>("FramePreview").On(2, 0.1f).gameObject),
            ("insideCollidersCount", 2), ("rotationAngleStep", 90f), ("rotatingActionReference", Reference("Rotate")));
        Use(left);
        // The left spot is taken by the splitter, so clicking it with a frame places nothing.
        Assert.Null(Object.FindObjectOfType<SolarPanelFrame>());
        PerformAction("Rotate");
        RunFrames(1);
        Aim(Vector3.up * 5);
        Aim(right);
        // After one 90 degree step, the frame preview's forward axis points down.
        Near(Vector3.down, Electric.Placed("FramePreview").forward);
        Use(right);
        SolarPanelFrame placedFrame = Object.FindObjectOfType<SolarPanelFrame>();

        Use(placed, "Interact");
        // Interacting with the placed splitter picks it up, returning the same item to the first
        // slot.
        Assert.False(placed);
        Assert.Same(splitterItem, Slots[0].CurrentItem);
        // The first panel goes into the empty frame and leaves none in the slots; the second is
        // refused and stays, since a frame takes one panel.
        foreach (int stock in new[] { 0, 1 })
        {
            Hold<SolarPanelItem>("Item_SolarPanel");
            Use(placedFrame);
            Assert.Equal(stock, Slots.Count(s => s.CurrentItem?.id == "Item_SolarPanel"));
        }
        Assert.True(Get<GameObject>(placedFrame, "solarPanelObject").activeSelf);
        Assert.Equal(1, panels.currentAmount);
    }
}
