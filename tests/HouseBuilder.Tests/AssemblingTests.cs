using System.Linq;
using Cinemachine;
using HouseBuilder.Assembling;
using UnityEngine;
using Xunit;

public class AssemblingTests : GameTest
{
    private static AssemblingController view;

    /// <summary>The rig with the fitting overlay of a house scene (camera with zoom, preview, drag area, mouse
    /// interaction) and the tutorial manager's tip view.</summary>
    private static void Start()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        EngineHost.BuildScene(() =>
        {
            Scenery.Make<TutorialManager>("TutorialManager", null, ("connectionTipView", Scenery.Make<ConnectionTipView>("ConnectionTip")));
            view = Scenery.Make<AssemblingController>("AssemblingView", null, ("alternativeCloseButton", Rig.Reference("Cancel")));
            view.transform.position = new Vector3(100, 0, 0);
            view.assemblingCamera.transform.localPosition = new Vector3(0, 0, -1);
            view.assemblingCamera.enabled = view.GetComponentInChildren<Canvas>().enabled = false;
            view.dragRotation = Scenery.Make<DragRotation>("DragArea", view.GetComponentInChildren<Canvas>().transform);
            view.interaction = Scenery.Make<InterfaceInteraction>("Interaction", view.transform, ("interactAction", Rig.Reference("Use")),
                ("originCamera", view.assemblingCamera), ("layerMask", (LayerMask)(1 << Rig.Assembling)), ("_controller", view));
            view.interaction.enabled = false;
            var zoom = view.assemblingCamera.gameObject.AddComponent<Zoom>();
            foreach (string f in new[] { "zoomingSpeed", "maxZoomIn", "maxZoomOut" }) EngineHost.Set(zoom, f, f == "zoomingSpeed" ? 0.2f : 0.5f);
        });
    }

    /// <summary>A spot for the part, aimed at with the item held.</summary>
    private static T Spot<T>(Item item, Assemblable part, bool simple = false) where T : AssemblingSpot
    {
        T spot = null;
        EngineHost.BuildScene(() =>
        {
            spot = Rig.Solid<T>("Spot", new Vector3(0, 1.5f, 1.2f), Rig.Interactable, new Vector3(0.2f, 0.2f, 0.05f));
            spot.data = ScriptableObject.CreateInstance<AssemblingData>();
            spot.data.assemblingObject = part;
            spot.assemblingItem = item;
            spot.simpleAssemble = simple;
            spot.objectCamera = Scenery.Make<CinemachineVirtualCamera>("SpotCamera", spot.transform);
            spot.objectCamera.Priority = 0;
            spot.AssembledObject = null; // no part until one is mounted
        });
        if (item != null) Rig.Hold(item);
        Rig.Aim(spot);
        return spot;
    }

    private static T Part<T>(string name, Transform parent, Vector3 at, params (string, object)[] fields) where T : Component
    {
        T part = Scenery.Make<T>(name, parent, fields);
        part.transform.localPosition = at;
        part.gameObject.layer = Rig.Assembling;
        part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        return part;
    }

    /// <summary>A socket prefab: a screw terminal and the cable plug that goes in it.</summary>
    private static CablesAssembling Socket()
    {
        var socket = Rig.Prefab<CablesAssembling>("Socket", ("questReference", QuestObjectiveType.OutletInstallation));
        var screw = Part<Screw>("Screw", socket.transform, new Vector3(0.2f, 0.15f, 0), ("unscrewingDistance", 0.05f));
        var point = Part<ScrewPoint>("Point", socket.transform, new Vector3(0.2f, 0, 0), ("screw", screw));
        point.gameObject.AddComponent<OutlineObject>();
        Part<CablePlug>("Plug", socket.transform, new Vector3(-0.2f, 0, 0), ("goal", new[] { point }), ("initialParent", socket.gameObject));
        return socket;
    }

    /// <summary>Points the mouse at the world point through the fitting camera, then clicks.</summary>
    private static void ClickAt(Vector3 point)
    {
        EngineHost.SetMousePosition(view.assemblingCamera.WorldToScreenPoint(point));
        EngineHost.RunFrames(2);
        Rig.Perform("Use");
    }

    [Fact]
    public void HeldPartMountsSimplyOnItsSpotAndDemountsBackIntoTheInventory()
    {
        Start();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        var part = Rig.Prefab<Assemblable>("Outlet");
        part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.1f);
        part.gameObject.layer = Rig.Interactable;
        var spot = Spot<AssemblingSpot>(outlet, part, true);
        Assert.Equal("Press E to start assembling", Rig.PromptText("interaction"));

        Rig.Perform("Interact");
        Assemblable mounted = spot.LinkedAssemblable;
        Assert.Same(spot.mountTransform, mounted.transform.parent);
        Assert.False(spot.IsAvailable);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Equal("Press E to work on it", Rig.PromptText("interaction"));

        Rig.Perform("Interact");
        Assert.False(mounted);
        Assert.True(spot.IsAvailable);
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);
        Rig.Inventory.ClearInventory();
        EngineHost.RunFrames(1);
        Assert.Equal("No suitable tool in hand", Rig.PromptText("interaction"));
    }

    [Fact]
    public void FittingViewOpensOnTheSpotAndClosesOnceTheSocketIsWiredCountingItsObjective()
    {
        Start();
        var spot = Spot<AssemblingSpot>(Rig.Item<OutletItem>("Item_Outlet"), Socket());
        ChannelTests.Quest(QuestObjectiveType.OutletInstallation);
        Rig.Perform("Interact");
        Assert.True(view.IsActive && view.assemblingCamera.enabled && view.interaction.enabled);
        Assert.Equal((15, CursorLockMode.None), (spot.objectCamera.Priority, Cursor.lockState));
        Assert.Null(Rig.Slots[0].CurrentItem);
        var part = (CablesAssembling)spot.LinkedAssemblable;
        Assert.Equal(view.objectPreview.position, part.transform.position);
        ScrewPoint point = part.GetComponentInChildren<ScrewPoint>();
        CablePlug plug = part.GetComponentInChildren<CablePlug>();

        ClickAt(point.transform.position);
        Assert.True(point.GetComponent<OutlineObject>().enabled && point.IsEmpty);
        ClickAt(plug.transform.position);
        EngineHost.SetMousePosition(view.assemblingCamera.WorldToScreenPoint(point.transform.position + Vector3.right * 0.05f));
        EngineHost.RunFrames(1);
        ToolTests.Near(point.transform.position + Vector3.right * 0.05f, plug.transform.position);
        Rig.Perform("Use");
        Assert.True(plug.CorrectlyPlugged);
        Assert.False(part.CorrectlyAssembled);
        ClickAt(part.GetComponentInChildren<Screw>().transform.position);
        Assert.True(part.CorrectlyAssembled);
        EngineHost.RunSeconds(1.2f);
        Assert.True(view.IsActive);

        EngineHost.RunSeconds(0.1f);
        Assert.False(view.IsActive || view.assemblingCamera.enabled || view.interaction.enabled || spot.IsAvailable);
        Assert.Same(spot.mountTransform, part.transform.parent);
        Assert.Equal((0, CursorLockMode.Locked), (spot.objectCamera.Priority, Cursor.lockState));
        Assert.Equal(1, QuestManager.currentQuest.objectives[0].currentAmount);
    }

    [Fact]
    public void FittingViewTurnsWithinLimitsZoomsAndClosingUnassembledGivesTheItemBack()
    {
        Start();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        CablesAssembling socket = Socket();
        socket.movablePart = Scenery.Make<AssemblingMovingObjectData>("Body", socket.transform, ("lockX", false), ("limitRotation", true),
            ("upperLimitY", 45f), ("bottomLimitY", -45f), ("upperLimitX", 10f), ("initialRotation", Quaternion.identity), ("assembleRotation", Quaternion.identity));
        var spot = Spot<AssemblingSpot>(outlet, socket);
        Rig.Perform("Interact");
        var body = spot.LinkedAssemblable.movablePart.transform;
        EngineHost.Drag(view.dragRotation, new Vector2(-100, -5));
        ToolTests.Near(new Vector3(5, 45, 0), body.eulerAngles);
        for (int i = 0; i < 3; i++) { EngineHost.Scroll(1); EngineHost.RunFrames(1); }
        Assert.Equal(-1.6f, view.assemblingCamera.transform.position.z, 3);
        EngineHost.PressKey(KeyCode.Mouse1);
        EngineHost.RunFrames(1);
        Assert.Equal(-1f, view.assemblingCamera.transform.position.z, 3);

        CablePlug plug = spot.LinkedAssemblable.GetComponentInChildren<CablePlug>();
        Vector3 start = plug.transform.position;
        ClickAt(start);
        EngineHost.Drag(view.dragRotation, new Vector2(50, 0));
        ToolTests.Near(new Vector3(5, 45, 0), body.eulerAngles);
        EngineHost.SetMousePosition(new Vector3(10, 10));
        EngineHost.RunFrames(1);
        Rig.Perform("Use");
        Assert.False(plug.Plugged);
        Assert.Equal(start, plug.transform.position);

        Rig.Perform("Cancel");
        Assert.False(view.IsActive || spot.LinkedAssemblable);
        Assert.True(spot.IsAvailable);
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);
    }

    [Fact]
    public void BrokenWireOnAChannelIsFixedOncePluggedIntoItsClipsAndPressed()
    {
        Start();
        var repair = Rig.Prefab<BrokenCablesAssembling>("Repair");
        var clip = Part<TerminalClips>("Clip", repair.transform, new Vector3(0.2f, 0, 0));
        clip.attachmentPoint.localPosition = new Vector3(0, -0.15f, 0);
        Part<BrokenCablePlug>("Plug", repair.transform, new Vector3(-0.2f, 0, 0), ("goal", new[] { clip }), ("initialParent", repair.gameObject));
        var spot = Spot<BrokenWireAssemblingSpot>(null, repair);
        var wire = spot.gameObject.AddComponent<BrokenWire>();
        Scenery.Wire(wire);
        Rig.Perform("Interact");
        Assert.False(view.IsActive);

        Rig.Solid<ChannelElement>("Channel", new Vector3(0, 1.5f, 1.3f), 0, new Vector3(0.1f, 0.1f, 0.1f));
        Rig.Perform("Interact");
        Assert.True(view.IsActive);
        var plug = spot.LinkedAssemblable.GetComponentInChildren<BrokenCablePlug>();
        clip = spot.LinkedAssemblable.GetComponentInChildren<TerminalClips>();
        ClickAt(plug.transform.position);
        ClickAt(clip.attachmentPoint.position);
        Assert.True(plug.CorrectlyPlugged);
        Assert.False(wire.isFixed);
        ClickAt(clip.transform.position);
        Assert.True(clip.ClipsPressed && wire.isFixed && wire.fixedCables.activeSelf);
        Assert.False(wire.cableInsulation.enabled || wire.brokenCables.activeSelf);
        EngineHost.RunSeconds(1.3f);
        Assert.False(view.IsActive || spot.IsAvailable);
    }

    [Fact]
    public void SocketPlaceOfAPattressBoxShowsTheSpotOfTheHeldItem()
    {
        Start();
        Item single = Rig.Item<OutletItem>("Item_Outlet"), twin = Rig.Item<DoubleOutletItem>("Item_DoubleOutlet");
        PattresCablesController box = null;
        AssemblingSpot[] spots = null;
        EngineHost.BuildScene(() =>
        {
            var place = Scenery.Make<ItemDependantAssemblingSpot>("SocketPlace");
            spots = new[] { single, twin }.Select(i => Scenery.Make<AssemblingSpot>(i.id, place.transform, ("assemblingItem", i))).ToArray();
            EngineHost.Set(place, "spotsToConsider", spots);
            box = Scenery.Make<PattresCablesController>("PattressBox", null, ("socketSpot", place), ("switchSpot", Scenery.Make<AssemblingSpot>("Switch")),
                ("doubleSwitchSpot", Scenery.Make<AssemblingSpot>("DoubleSwitch")));
            place.transform.SetParent(box.transform);
        });
        EngineHost.RunFrames(1);
        box.UnlockForSocket();
        EngineHost.RunFrames(1);
        Assert.False(spots[0].gameObject.activeSelf || spots[1].gameObject.activeSelf);

        Rig.Hold(twin);
        Assert.Equal((false, true), (spots[0].gameObject.activeSelf, spots[1].gameObject.activeSelf));
        Assert.Same(spots[1], box.CurrentSpot);
        Rig.Hold(single);
        Assert.Equal((true, false), (spots[0].gameObject.activeSelf, spots[1].gameObject.activeSelf));
        Rig.Hold(Rig.Item<HammerItem>("Item_Hammer"));
        Assert.Same(spots[0], box.CurrentSpot);
    }
}
