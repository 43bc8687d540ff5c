using System.Linq;
using UnityEngine;
using Xunit;
using static CableKit;

public class SolarCableTests : GameTest
{
    private SolarCablesController cables;
    private SolarCableSpot plus, minus;
    private SolarSpot entry, exit;
    private SolarCableSplitter splitter;
    private SolarConjuctiveSpot roofSpot;
    private Roof roof;

    /// <summary>A panel's plus and minus spots, a splitter's entry and exit, a roof junction (its interior spot hidden), the roof and a roll.</summary>
    private void Build(SolarCableType type, float length = 10f)
    {
        Rig.Build();
        cables = Solar();
        var panel = Scenery.Make<SolarPanel>("Panel");
        plus = Under<SolarCableSpot>(panel, "Plus", At(-0.9f), ("initialEstablishedType", SolarCableType.Plus));
        minus = Under<SolarCableSpot>(panel, "Minus", At(-0.7f), ("initialEstablishedType", SolarCableType.Minus));
        splitter = Rig.Solid<SolarCableSplitter>("Splitter", new Vector3(-0.2f, 1.6f, 1.3f), Rig.Interactable, new Vector3(0.6f, 0.2f, 0.1f));
        entry = Under<SolarSpot>(splitter, "In", At(-0.4f));
        exit = Under<SolarSpot>(splitter, "Out", At(0), ("exitSpot", true));
        EngineHost.BuildScene(() =>
        {
            var junction = Scenery.Make<SolarConjunction>("Junction");
            junction.interiorSpot = Under<SolarConjuctiveSpot>(junction, "Interior", At(0.6f, 1.3f));
            roofSpot = Under<SolarConjuctiveSpot>(junction, "RoofSpot", At(0.5f), ("IsRoofSpot", true));
        });
        roof = Rig.Solid<Roof>("Roof", new Vector3(0, 2.4f, 1), Rig.ToolTarget, new Vector3(3, 0.2f, 1));
        Roll<SolarCableItem>("Item_SolarCable" + type, length, ("solarCableType", type));
    }

    private static Color Laid(SolarMasterCable master) => master.GetComponentInChildren<SolarConnectibleCable>().cableRenderer.material.color;

    [Fact]
    public void PlusCableFromThePanelOverTheRoofThroughTheSplitterToTheJunctionShowsTheInverterOutput()
    {
        Build(SolarCableType.Plus);
        QuestObjective roofCables = Quest(QuestObjectiveType.SolarPlusCableRoofInstallation);
        var fuseBox = Scenery.Make<FuseBox>("FuseBox", null, ("InverterOutSpot", Spot<InverterOutSpot>("InverterOut", new Vector3(0, 1, 3))));
        EngineHost.RunFrames(1);
        Assert.False(fuseBox.InverterOutSpot.gameObject.activeSelf);

        Use(plus);
        SolarMasterCable master = cables.currentMasterCable;
        Lay(roof, entry);
        Assert.Same(entry, master.endingSpot);
        Assert.Equal(Color.red, Laid(master));
        Assert.Equal((SolarCableType.Plus, 1), (splitter.establishedType, splitter.CableSpotsTaken));

        Lay(exit, roofSpot);
        Assert.True(roofSpot.conjunction.Taken && roofSpot.conjunction.interiorSpot.gameObject.activeSelf);
        Assert.True(fuseBox.InverterOutSpot.gameObject.activeSelf);
        Assert.Equal(1, roofCables.currentAmount);
    }

    [Fact]
    public void MinusIsBlackAPlusCableIsRefusedByAMinusSplitterAndTakingItsOnlyCableOffFreesTheSplitter()
    {
        Build(SolarCableType.Minus, 0.5f);
        Remover();
        Use(roofSpot);
        Assert.Null(cables.currentMasterCable);
        Use(exit);
        SolarMasterCable master = cables.currentMasterCable;
        // The roll runs out on the roof, which ends the cable there.
        Use(roof);
        Assert.Null(cables.currentMasterCable);
        Assert.Equal((Color.black, SolarCableType.Minus), (Laid(master), splitter.establishedType));

        Roll<SolarCableItem>("Item_SolarCablePlus", 0.3f, ("solarCableType", SolarCableType.Plus));
        foreach (Component end in new Component[] { entry, exit })
        {
            Lay(plus, end);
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
        // The last of the plus roll goes on the click that ends the cable.
        Lay(plus, entry);
        Assert.Null(Rig.Inventory.SpawnedItem);
        Assert.True(splitter.establishedType == SolarCableType.Plus && entry.takenByAnotherConnector);
    }

    [Fact]
    public void SplittersAndFramesGoWhereThePreviewIsFreeASplitterComesOffAndAFrameTakesOnePanel()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        QuestObjective panels = Quest(QuestObjectiveType.SolarPanelInstallation);
        Rig.Solid<Roof>("Roof", new Vector3(0, 2.4f, 1), Rig.ToolTarget, new Vector3(3, 0.2f, 1));
        Vector3 left = new Vector3(-0.5f, 2.3f, 1), right = new Vector3(0.5f, 2.3f, 1);
        var splitterItem = Rig.Item<SolarCableSplitterItem>("Item_Splitter", ("splitterPreviewPrefab", Rig.Prefab<BoxCollider>("SplitterPreview").gameObject), ("insideCollidersCount", 2),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Rig.Reference("Rotate")));
        var splitter = Rig.Prefab<SolarCableSplitter>("Splitter", ("splitterItemReference", splitterItem));
        splitter.gameObject.layer = Rig.Interactable;
        splitter.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        EngineHost.Set(splitterItem.holdingItemPrefab, "splitterPrefab", splitter.gameObject);
        Rig.Hold(splitterItem);
        Rig.Aim(left);
        EngineHost.PerformAction("Rotate");
        EngineHost.RunFrames(1);
        Use(left);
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
        Use(left);
        Assert.Null(Object.FindObjectOfType<SolarPanelFrame>());
        Use(right);
        SolarPanelFrame placedFrame = Object.FindObjectOfType<SolarPanelFrame>();

        Use(placed, "Interact");
        Assert.False(placed);
        Assert.Same(splitterItem, Rig.Slots[0].CurrentItem);
        foreach (int stock in new[] { 0, 1 })
        {
            Rig.Hold<SolarPanelItem>("Item_SolarPanel");
            Use(placedFrame);
            Assert.Equal(stock, Rig.Slots.Count(s => s.CurrentItem?.id == "Item_SolarPanel"));
        }
        Assert.True(EngineHost.Get<GameObject>(placedFrame, "solarPanelObject").activeSelf);
        Assert.Equal(1, panels.currentAmount);
    }
}
