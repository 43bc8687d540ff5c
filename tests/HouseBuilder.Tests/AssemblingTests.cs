using System.Linq;
using Cinemachine;
using HouseBuilder.Assembling;
using UnityEngine;
using Xunit;

public class AssemblingTests : GameTest
{
    private static AssemblingController view;

    /// <summary>The fitting overlay of a house scene (camera, preview, drag area, mouse interaction) and the tutorial manager's tip view.</summary>
    private static AssemblingController View()
    {
        EngineHost.BuildScene(() =>
        {
            Scenery.Make<TutorialManager>("TutorialManager", null, ("connectionTipView", Scenery.Make<ConnectionTipView>("ConnectionTip")));
            view = Scenery.Make<AssemblingController>("AssemblingView", null, ("alternativeCloseButton", Rig.Reference("Cancel")));
            view.transform.position = new Vector3(100, 0, 0);
            view.assemblingCamera.transform.localPosition = new Vector3(0, 0, -1);
            view.assemblingCamera.enabled = false;
            view.GetComponentInChildren<Canvas>().enabled = false;
            view.dragRotation = Scenery.Make<DragRotation>("DragArea", view.GetComponentInChildren<Canvas>().transform);
            view.interaction = Scenery.Make<InterfaceInteraction>("Interaction", view.transform, ("interactAction", Rig.Reference("Use")),
                ("originCamera", view.assemblingCamera), ("layerMask", (LayerMask)(1 << Rig.Assembling)), ("_controller", view));
            view.interaction.enabled = false;
            var zoom = view.assemblingCamera.gameObject.AddComponent<Zoom>();
            EngineHost.Set(zoom, "zoomingSpeed", 0.2f);
            EngineHost.Set(zoom, "maxZoomIn", 0.5f);
            EngineHost.Set(zoom, "maxZoomOut", 0.5f);
        });
        return view;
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
        var screw = Part<Screw>("Screw", socket.transform, new Vector3(0.2f, 0.15f, 0));
        EngineHost.Set(screw, "unscrewingDistance", 0.05f);
        var point = Part<ScrewPoint>("Point", socket.transform, new Vector3(0.2f, 0, 0));
        EngineHost.Set(point, "screw", screw);
        Part<CablePlug>("Plug", socket.transform, new Vector3(-0.2f, 0, 0), ("goal", new[] { point }), ("initialParent", socket.gameObject));
        return socket;
    }

    private static AssemblingSpot Spot(Item item, Assemblable part, bool simple)
    {
        var data = ScriptableObject.CreateInstance<AssemblingData>();
        data.assemblingObject = part;
        var spot = Rig.Solid<AssemblingSpot>("Spot", new Vector3(0, 1.5f, 1.2f), Rig.Interactable, new Vector3(0.2f, 0.2f, 0.1f));
        spot.data = data;
        spot.assemblingItem = item;
        spot.simpleAssemble = simple;
        spot.objectCamera = new GameObject("SpotCamera", typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
        spot.objectCamera.Priority = 0;
        Object.Destroy(spot.AssembledObject);
        spot.AssembledObject = null; // a spot holds no part until one is mounted
        return spot;
    }

    [Fact]
    public void HeldPartMountsSimplyOnItsSpotAndDemountsBackIntoTheInventory()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        View();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        var part = Rig.Prefab<Assemblable>("Outlet");
        part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.1f);
        part.gameObject.layer = Rig.Interactable;
        AssemblingSpot spot = Spot(outlet, part, true);
        Rig.Aim(spot);
        Assert.Equal("No suitable tool in hand", Rig.PromptText("interaction"));
        Rig.Hold(outlet);
        Assert.Equal("Press E to start assembling", Rig.PromptText("interaction"));

        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assemblable mounted = spot.LinkedAssemblable;
        Assert.Same(spot.mountTransform, mounted.transform.parent);
        Assert.Same(spot, mounted.AssembledOn);
        Assert.False(spot.IsAvailable);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Equal("Press E to work on it", Rig.PromptText("interaction"));

        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.False(mounted);
        Assert.True(spot.IsAvailable);
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);
    }

    private static void ClickAt(Component target)
    {
        EngineHost.SetMousePosition(view.assemblingCamera.WorldToScreenPoint(target.transform.position));
        EngineHost.RunFrames(2);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void FittingViewOpensOnTheSpotAndClosesOnceTheSocketIsWiredCountingItsObjective()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        ChannelTests.Quest(QuestObjectiveType.OutletInstallation);
        View();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        CablesAssembling socket = Socket();
        socket.GetComponentInChildren<ScrewPoint>(true).gameObject.AddComponent<OutlineObject>();
        AssemblingSpot spot = Spot(outlet, socket, false);
        Rig.Hold(outlet);
        Rig.Aim(spot);
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);

        Assert.True(view.IsActive && view.assemblingCamera.enabled && view.interaction.enabled);
        Assert.Equal(15, spot.objectCamera.Priority);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Null(Rig.Slots[0].CurrentItem);
        var part = (CablesAssembling)spot.LinkedAssemblable;
        Assert.Equal(view.objectPreview.position, part.transform.position);
        ScrewPoint point = part.GetComponentInChildren<ScrewPoint>();
        Screw screw = part.GetComponentInChildren<Screw>();
        CablePlug plug = part.GetComponentInChildren<CablePlug>();

        ClickAt(point);
        Assert.True(point.GetComponent<OutlineObject>().enabled);
        Assert.True(point.IsEmpty);
        ClickAt(plug);
        EngineHost.SetMousePosition(view.assemblingCamera.WorldToScreenPoint(point.transform.position + new Vector3(0.05f, 0, 0)));
        EngineHost.RunFrames(1);
        ToolTests.Near(point.transform.position + new Vector3(0.05f, 0, 0), plug.transform.position);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
        Assert.True(plug.CorrectlyPlugged);
        Assert.False(part.CorrectlyAssembled);
        ClickAt(screw);
        Assert.True(part.CorrectlyAssembled);
        EngineHost.RunSeconds(1.2f);
        Assert.True(view.IsActive);

        EngineHost.RunSeconds(0.1f);
        Assert.False(view.IsActive || view.assemblingCamera.enabled || view.interaction.enabled);
        Assert.Same(spot.mountTransform, part.transform.parent);
        Assert.Equal(0, spot.objectCamera.Priority);
        Assert.False(spot.IsAvailable);
        Assert.Equal(1, QuestManager.currentQuest.objectives[0].currentAmount);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void FittingViewTurnsWithinLimitsZoomsAndClosingUnassembledGivesTheItemBack()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        View();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        CablesAssembling socket = Socket();
        socket.movablePart = Scenery.Make<AssemblingMovingObjectData>("Body", socket.transform, ("lockX", false), ("limitRotation", true),
            ("upperLimitY", 45f), ("bottomLimitY", -45f), ("upperLimitX", 10f), ("initialRotation", Quaternion.identity), ("assembleRotation", Quaternion.identity));
        AssemblingSpot spot = Spot(outlet, socket, false);
        Rig.Hold(outlet);
        Rig.Aim(spot);
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        var body = spot.LinkedAssemblable.movablePart.transform;

        EngineHost.Drag(view.dragRotation, new Vector2(-100, -5));
        ToolTests.Near(new Vector3(5, 45, 0), body.eulerAngles);
        Transform eye = view.assemblingCamera.transform;
        for (int i = 0; i < 3; i++) { EngineHost.Scroll(1); EngineHost.RunFrames(1); }
        Assert.Equal(-1.6f, eye.position.z, 3);
        EngineHost.PressKey(KeyCode.Mouse1);
        EngineHost.RunFrames(1);
        Assert.Equal(-1f, eye.position.z, 3);

        CablePlug plug = spot.LinkedAssemblable.GetComponentInChildren<CablePlug>();
        Vector3 start = plug.transform.position;
        ClickAt(plug);
        EngineHost.Drag(view.dragRotation, new Vector2(50, 0));
        ToolTests.Near(new Vector3(5, 45, 0), body.eulerAngles);
        EngineHost.SetMousePosition(new Vector3(10, 10));
        EngineHost.RunFrames(1);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
        Assert.False(plug.Plugged);
        Assert.Equal(start, plug.transform.position);

        EngineHost.PerformAction("Cancel");
        EngineHost.RunFrames(2);
        Assert.False(view.IsActive);
        Assert.False(spot.LinkedAssemblable);
        Assert.True(spot.IsAvailable);
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);
        Assert.Equal(0, spot.objectCamera.Priority);
    }

    [Fact]
    public void BrokenWireOnAChannelIsFixedOncePluggedIntoItsClipsAndPressed()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        View();
        var repair = Rig.Prefab<BrokenCablesAssembling>("Repair");
        var clip = Part<TerminalClips>("Clip", repair.transform, new Vector3(0.2f, 0, 0));
        clip.attachmentPoint.localPosition = new Vector3(0, -0.15f, 0);
        Part<BrokenCablePlug>("Plug", repair.transform, new Vector3(-0.2f, 0, 0), ("goal", new[] { clip }), ("initialParent", repair.gameObject));
        var channel = Rig.Solid<ChannelElement>("Channel", new Vector3(0, 1.5f, 1.3f), 0, new Vector3(0.1f, 0.1f, 0.1f));
        var spot = Rig.Solid<BrokenWireAssemblingSpot>("WireSpot", new Vector3(0, 1.5f, 1.2f), Rig.Interactable, new Vector3(0.2f, 0.2f, 0.05f));
        spot.data = ScriptableObject.CreateInstance<AssemblingData>();
        spot.data.assemblingObject = repair;
        spot.objectCamera = Scenery.Make<CinemachineVirtualCamera>("WireCamera");
        spot.objectCamera.Priority = 0;
        spot.AssembledObject = null;
        var wire = spot.gameObject.AddComponent<BrokenWire>();
        Scenery.Wire(wire);
        Rig.Aim(spot);
        Assert.Equal("Press E to start assembling", Rig.PromptText("interaction"));
        channel.GetComponent<BoxCollider>().enabled = false;
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.False(view.IsActive);

        channel.GetComponent<BoxCollider>().enabled = true;
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.True(view.IsActive);
        BrokenCablePlug plug = spot.LinkedAssemblable.GetComponentInChildren<BrokenCablePlug>();
        TerminalClips placed = spot.LinkedAssemblable.GetComponentInChildren<TerminalClips>();
        ClickAt(plug);
        EngineHost.SetMousePosition(view.assemblingCamera.WorldToScreenPoint(placed.attachmentPoint.position));
        EngineHost.RunFrames(2);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
        Assert.True(plug.CorrectlyPlugged);
        Assert.False(wire.isFixed);
        ClickAt(placed);
        Assert.True(placed.ClipsPressed);
        Assert.True(wire.isFixed);
        Assert.False(wire.cableInsulation.enabled || wire.brokenCables.activeSelf);
        Assert.True(wire.fixedCables.activeSelf);
        EngineHost.RunSeconds(1.3f);
        Assert.False(view.IsActive);
        Assert.False(spot.IsAvailable);
    }
}
