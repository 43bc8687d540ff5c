using System.Linq;
using UnityEngine;
using Xunit;

public class SolarCableTests : GameTest
{
    private SolarCablesController cables;
    private SolarCableSpot plus, minus;
    private SolarSpot entry, exit;
    private SolarCableSplitter splitter;
    private SolarConjuctiveSpot roofSpot;
    private Roof roof;

    /// <summary>A panel's plus and minus spots, a splitter's entry and exit, a roof junction (its interior spot hidden) and the roof between them.</summary>
    private void Roof(SolarCableType type, float length = 10f)
    {
        Rig.Build();
        cables = CableKit.Controller<SolarCablesController, SolarMasterCable, SolarConnectibleCable, SolarConnector>(typeof(SolarCableRemovalPoint));
        var panel = Scenery.Make<SolarPanel>("Panel");
        plus = CableKit.Under<SolarCableSpot>(panel, "Plus", new Vector3(-0.9f, 1.6f, 1.2f), ("initialEstablishedType", SolarCableType.Plus));
        minus = CableKit.Under<SolarCableSpot>(panel, "Minus", new Vector3(-0.7f, 1.6f, 1.2f), ("initialEstablishedType", SolarCableType.Minus));
        splitter = Rig.Solid<SolarCableSplitter>("Splitter", new Vector3(-0.2f, 1.6f, 1.3f), Rig.Interactable, new Vector3(0.6f, 0.2f, 0.1f));
        entry = CableKit.Under<SolarSpot>(splitter, "In", new Vector3(-0.4f, 1.6f, 1.2f));
        exit = CableKit.Under<SolarSpot>(splitter, "Out", new Vector3(0, 1.6f, 1.2f), ("exitSpot", true));
        EngineHost.BuildScene(() =>
        {
            var junction = Scenery.Make<SolarConjunction>("Junction");
            junction.interiorSpot = CableKit.Under<SolarConjuctiveSpot>(junction, "Interior", new Vector3(0.6f, 1.3f, 1.2f));
            roofSpot = CableKit.Under<SolarConjuctiveSpot>(junction, "RoofSpot", new Vector3(0.5f, 1.6f, 1.2f), ("IsRoofSpot", true));
        });
        roof = Rig.Solid<Roof>("Roof", new Vector3(0, 2.4f, 1), Rig.ToolTarget, new Vector3(3, 0.2f, 1));
        CableKit.Roll<SolarCableItem>("Item_SolarCable" + type, length, ("solarCableType", type));
    }

    private static Color Laid(SolarMasterCable master) => master.GetComponentInChildren<SolarConnectibleCable>().cableRenderer.material.color;

    [Fact]
    public void PlusCableFromThePanelOverTheRoofThroughTheSplitterToTheJunctionShowsTheInverterOutput()
    {
        Roof(SolarCableType.Plus);
        CableKit.Quest(QuestObjectiveType.SolarPlusCableRoofInstallation);
        var fuseBox = Scenery.Make<FuseBox>("FuseBox", null, ("InverterOutSpot", CableKit.Spot<InverterOutSpot>("InverterOut", new Vector3(0, 1, 3))));
        EngineHost.RunFrames(1);
        Assert.False(fuseBox.InverterOutSpot.gameObject.activeSelf);

        CableKit.Use(plus);
        SolarMasterCable master = cables.currentMasterCable;
        CableKit.Use(roof);
        CableKit.Use(entry);
        Assert.Same(entry, master.endingSpot);
        Assert.Equal(Color.red, Laid(master));
        Assert.Equal((SolarCableType.Plus, 1), (splitter.establishedType, splitter.CableSpotsTaken));

        CableKit.Use(exit);
        CableKit.Use(roofSpot);
        Assert.True(roofSpot.conjunction.Taken && roofSpot.conjunction.interiorSpot.gameObject.activeSelf);
        Assert.True(fuseBox.InverterOutSpot.gameObject.activeSelf);
        Assert.Equal(1, CableKit.Objective(QuestObjectiveType.SolarPlusCableRoofInstallation).currentAmount);
        Assert.Null(cables.currentMasterCable);
    }

    [Fact]
    public void MinusIsBlackAPlusCableIsRefusedByAMinusSplitterAndTakingItsOnlyCableOffFreesTheSplitter()
    {
        Roof(SolarCableType.Minus, 0.5f);
        CableKit.Remover();
        CableKit.Use(roofSpot);
        Assert.Null(cables.currentMasterCable);
        CableKit.Use(exit);
        SolarMasterCable master = cables.currentMasterCable;
        CableKit.Use(roof);
        Assert.Null(cables.currentMasterCable);
        Assert.Equal(Color.black, Laid(master));
        Assert.Equal(SolarCableType.Minus, splitter.establishedType);

        CableKit.Roll<SolarCableItem>("Item_SolarCablePlus", 0.3f, ("solarCableType", SolarCableType.Plus));
        foreach (Component end in new Component[] { entry, exit })
        {
            CableKit.Use(plus);
            CableKit.Use(end);
            Assert.False(plus.takenByAnotherConnector || entry.takenByAnotherConnector);
        }
        Rig.Aim(splitter);
        Assert.Equal("Cables are still attached to the splitter", Rig.PromptText("interaction"));

        Rig.Aim(master.GetComponentInChildren<SolarCableRemovalPoint>());
        EngineHost.PerformAction("Cancel");
        EngineHost.RunFrames(2);
        Assert.False(master);
        Assert.Equal((SolarCableType.None, 0, false), (splitter.establishedType, splitter.CableSpotsTaken, exit.takenByAnotherConnector));
        Rig.Aim(splitter);
        Assert.Equal("Dismount the splitter", Rig.PromptText("interaction"));
        CableKit.Use(plus);
        CableKit.Use(entry);
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.Equal(SolarCableType.Plus, splitter.establishedType);
        Assert.True(entry.takenByAnotherConnector);
    }
}

public class SolarPartTests : GameTest
{
    [Fact]
    public void SplittersAndFramesGoWhereThePreviewIsFreeASplitterComesOffAndAFrameTakesOnePanel()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        CableKit.Quest(QuestObjectiveType.SolarPanelInstallation);
        var roof = Rig.Solid<Roof>("Roof", new Vector3(0, 2.4f, 1), Rig.ToolTarget, new Vector3(3, 0.2f, 1));
        var splitterItem = Rig.Item<SolarCableSplitterItem>("Item_Splitter", ("splitterPreviewPrefab", Rig.Prefab<BoxCollider>("SplitterPreview").gameObject), ("insideCollidersCount", 2),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Rig.Reference("Rotate")));
        var splitter = Rig.Prefab<SolarCableSplitter>("Splitter", ("splitterItemReference", splitterItem));
        splitter.gameObject.layer = Rig.Interactable;
        splitter.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        EngineHost.Set(splitterItem.holdingItemPrefab, "splitterPrefab", splitter.gameObject);
        Rig.Hold(splitterItem);
        Rig.Aim(new Vector3(-0.5f, 2.3f, 1));
        EngineHost.PerformAction("Rotate");
        EngineHost.RunFrames(1);
        CableKit.Use(new Vector3(-0.5f, 2.3f, 1));
        var placed = Object.FindObjectOfType<SolarCableSplitter>();
        Assert.Equal(90f, placed.transform.eulerAngles.y, 1);
        Assert.Null(Rig.Slots[0].CurrentItem);

        var framePreview = Rig.Prefab<BoxCollider>("FramePreview");
        framePreview.gameObject.layer = 2;
        var frame = Rig.Prefab<SolarPanelFrame>("Frame");
        frame.gameObject.layer = Rig.ToolTarget;
        frame.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        EngineHost.Get<GameObject>(frame, "solarPanelObject").SetActive(false);
        Rig.Hold<SolarPanelFrameItem>("Item_Frame", ("solarPanelFramePrefab", frame), ("solarPanelFramePreviewPrefab", framePreview.gameObject), ("insideCollidersCount", 2),
            ("rotatingActionReference", Rig.Reference("Rotate")));
        CableKit.Use(new Vector3(-0.5f, 2.3f, 1));
        Assert.Null(Object.FindObjectOfType<SolarPanelFrame>());
        CableKit.Use(new Vector3(0.5f, 2.3f, 1));
        SolarPanelFrame placedFrame = Object.FindObjectOfType<SolarPanelFrame>();
        Assert.NotNull(placedFrame);

        CableKit.Use(placed, "Interact");
        Assert.False(placed);
        Assert.Same(splitterItem, Rig.Slots[0].CurrentItem);
        foreach (int left in new[] { 0, 1 })
        {
            Rig.Hold<SolarPanelItem>("Item_SolarPanel");
            CableKit.Use(placedFrame);
            Assert.Equal(left, Rig.Slots.Count(s => s.CurrentItem?.id == "Item_SolarPanel"));
        }
        Assert.True(EngineHost.Get<GameObject>(placedFrame, "solarPanelObject").activeSelf);
        Assert.Equal(1, CableKit.Objective(QuestObjectiveType.SolarPanelInstallation).currentAmount);
    }
}
