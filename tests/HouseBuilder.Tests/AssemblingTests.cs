/*
 * Tests assembling spots and the fitting view. Covers a simple spot that mounts and demounts the
 * held part directly, and a socket turned, zoomed and wired in the AssemblingController view. Also
 * covers a broken wire repaired in its clips, and a socket place that shows the spot matching the
 * held item. Start marks the gameplay tutorial as passed, builds the rig and stores the view in a
 * static field that ClickAt reads, so each test calls Start first.
 */
using System.Linq;
using Cinemachine;
using HouseBuilder.Assembling;
using UnityEngine;
using Xunit;

public class AssemblingTests : GameTest
{
    /// <summary>
    /// Shared by Start and ClickAt, and valid only once Start has run in the current test.
    /// </summary>
    private static AssemblingController view;

    private static void Start()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        view = Rig.FittingView();
    }

    /// <summary>
    /// Builds a small spot at (0, 1.5, 1.2) whose new AssemblingData names the part, with its own
    /// camera at priority 0. It then holds the item, if one is given, and aims at the spot.
    /// </summary>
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
            // Clearing the mounted part leaves the spot available when the test begins.
            spot.AssembledObject = null; // no part until one is mounted
        });
        if (item != null) Rig.Hold(item);
        Rig.Aim(spot);
        return spot;
    }

    /// <summary>
    /// Adds a child of the parent at local (x, y, 0) on the Assembling layer. Its 0.1 m box
    /// collider lets clicks through the view's camera hit it. fields are set on the component by
    /// name.
    /// </summary>
    private static T Part<T>(Component parent, float x, float y, params (string, object)[] fields) where T : Component
    {
        T part = Scenery.Make<T>(typeof(T).Name, parent.transform, fields);
        part.transform.localPosition = new Vector3(x, y, 0);
        part.gameObject.layer = Rig.Assembling;
        part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        return part;
    }

    /// <summary>
    /// Projects the target's position, shifted dx along world x, through the assembling camera and
    /// moves the mouse there. It runs two frames so the hover registers, then performs Use. A dx of
    /// 0.05 clicks just beside a target.
    /// </summary>
    private static void ClickAt(Component target, float dx = 0)
    {
        EngineHost.SetMousePosition(view.assemblingCamera.WorldToScreenPoint(target.transform.position + Vector3.right * dx));
        EngineHost.RunFrames(2);
        Rig.Perform("Use");
    }

    [Fact]
    public void HeldPartMountsAndDemountsSimply()
    {
        Start();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        var part = Rig.Prefab<Assemblable>("Outlet");
        part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.1f);
        part.gameObject.layer = Rig.Interactable;
        var spot = Spot<AssemblingSpot>(outlet, part, true);
        // A simple spot skips the view: Interact mounts the part under mountTransform and takes
        // the outlet out of slot 0.
        Assert.Equal("Press E to start assembling", Rig.PromptText("interaction"));

        Rig.Perform("Interact");
        Assemblable mounted = spot.LinkedAssemblable;
        Assert.Same(spot.mountTransform, mounted.transform.parent);
        Assert.False(spot.IsAvailable || Rig.Slots[0].CurrentItem);
        Assert.Equal("Press E to work on it", Rig.PromptText("interaction"));

        // A second Interact demounts: the mounted part is destroyed, the spot frees up and the
        // outlet returns to slot 0.
        Rig.Perform("Interact");
        Assert.False(mounted);
        Assert.True(spot.IsAvailable);
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);

        // With the tutorial manager replaced by one holding an EquipItem tip, Interact is expected
        // to make that tip the current tutorial.
        Object.Destroy(TutorialManager.Instance.gameObject);
        var equip = Kit.Tutorial<TipTutorial>("EquipItem");
        Kit.Tutorials(equip);
        Kit.Key(KeyCode.Alpha2);
        Rig.Perform("Interact");
        Assert.Same(equip, TutorialManager.currentTutorial);
    }

    [Fact]
    public void FittingViewTurnsZoomsAndClosesOnceWired()
    {
        Start();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        var socket = Rig.Prefab<CablesAssembling>("Socket", ("questReference", QuestObjectiveType.OutletInstallation));
        // The body may turn at most 45 degrees either way about Y and at most 10 degrees about X.
        socket.movablePart = Scenery.Make<AssemblingMovingObjectData>("Body", socket.transform, ("lockX", false), ("limitRotation", true),
            ("upperLimitY", 45f), ("bottomLimitY", -45f), ("upperLimitX", 10f), ("initialRotation", Quaternion.identity), ("assembleRotation", Quaternion.identity));
        var point = Part<ScrewPoint>(socket, 0.2f, 0, ("screw", Part<Screw>(socket, 0.2f, 0.15f, ("unscrewingDistance", 0.05f))));
        point.gameObject.AddComponent<OutlineObject>();
        Part<CablePlug>(socket, -0.2f, 0, ("goal", new[] { point }), ("initialParent", socket.gameObject));
        var spot = Spot<AssemblingSpot>(outlet, socket);
        Quest quest = Rig.Quest(QuestObjectiveType.OutletInstallation);
        // A non-simple spot opens the view. Its camera gets priority 15, the cursor is freed and
        // the part moves to the preview point.
        Rig.Perform("Interact");
        Assert.True(view.IsActive && view.assemblingCamera.enabled && view.interaction.enabled);
        Assert.Equal((15, CursorLockMode.None), (spot.objectCamera.Priority, Cursor.lockState));
        Assert.Equal(view.objectPreview.position, spot.AssembledObject.transform.position);
        // Dragging (-100, -5) is expected to stop Y at the 45 degree limit and leave X at 5,
        // within its 10 degree limit.
        EngineHost.Drag(view.dragRotation, new Vector2(-100, -5));
        Near(new Vector3(5, 45, 0), spot.LinkedAssemblable.movablePart.transform.eulerAngles, 0.01f);
        // Three scroll steps bring the camera to z -1.6, and the right mouse button puts it back
        // at -1.
        for (int i = 0; i < 3; i++) { EngineHost.Scroll(1); EngineHost.RunFrames(1); }
        Assert.Equal(-1.6f, view.assemblingCamera.transform.position.z, 3);
        EngineHost.PressKey(KeyCode.Mouse1);
        EngineHost.RunFrames(1);
        Assert.Equal(-1f, view.assemblingCamera.transform.position.z, 3);
        // The first Cancel closes the view and removes the linked part. After the second Cancel
        // the outlet is back in slot 0 and slot 1 is empty.
        Rig.Perform("Cancel");
        Assert.False(view.IsActive || spot.LinkedAssemblable);
        Rig.Perform("Cancel");
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);
        Assert.Null(Rig.Slots[1].CurrentItem);

        Rig.Perform("Interact");
        // Interact mounts a new instance, so the point and plug are fetched again from it.
        var part = (CablesAssembling)spot.LinkedAssemblable;
        point = part.GetComponentInChildren<ScrewPoint>();
        CablePlug plug = part.GetComponentInChildren<CablePlug>();
        Vector3 start = plug.transform.position;
        ClickAt(plug);
        // Clicking beside the point while its screw is still in must leave the plug where it
        // started.
        ClickAt(point, 0.05f);
        Assert.Equal(start, plug.transform.position);
        // Clicking the point takes out its screw, which leaves it empty and outlined, so the plug
        // can then go in.
        ClickAt(point);
        Assert.True(point.GetComponent<OutlineObject>().enabled && point.IsEmpty);
        ClickAt(plug);
        ClickAt(point, 0.05f);
        Assert.True(plug.CorrectlyPlugged);
        Assert.False(part.CorrectlyAssembled);
        // Clicking the screw finishes the part after about 1.2 s. The view closes only about 0.1 s
        // later and counts one step of the quest objective.
        ClickAt(part.GetComponentInChildren<Screw>());
        EngineHost.RunSeconds(1.2f);
        Assert.True(view.IsActive && part.CorrectlyAssembled);
        EngineHost.RunSeconds(0.1f);
        Assert.False(view.IsActive || view.assemblingCamera.enabled || view.interaction.enabled || spot.IsAvailable);
        Assert.Same(spot.mountTransform, part.transform.parent);
        Assert.Equal((0, CursorLockMode.Locked), (spot.objectCamera.Priority, Cursor.lockState));
        Assert.Equal(1, quest.objectives[0].currentAmount);

        // Opening a second spot with a Cover part and dragging must leave the mounted socket's
        // body unturned.
        Spot<AssemblingSpot>(outlet, Rig.Prefab<Assemblable>("Cover"));
        Rig.Perform("Interact");
        EngineHost.Drag(view.dragRotation, new Vector2(-100, -5));
        Near(Vector3.zero, part.movablePart.transform.localEulerAngles);
    }

    [Fact]
    public void BrokenWireOnAChannelIsFixedInItsClips()
    {
        Start();
        var repair = Rig.Prefab<BrokenCablesAssembling>("Repair");
        var clip = Part<TerminalClips>(repair, 0.2f, 0);
        clip.attachmentPoint.localPosition = new Vector3(0, -0.15f, 0);
        Part<BrokenCablePlug>(repair, -0.2f, 0, ("goal", new[] { clip }), ("initialParent", repair.gameObject));
        var spot = Spot<BrokenWireAssemblingSpot>(null, repair);
        var wire = spot.gameObject.AddComponent<BrokenWire>();
        Scenery.Wire(wire);
        // Without a channel near the spot, Interact is expected to keep the view closed.
        Rig.Perform("Interact");
        Assert.False(view.IsActive);

        Rig.Solid<ChannelElement>("Channel", new Vector3(0, 1.5f, 1.3f), 0, new Vector3(0.1f, 0.1f, 0.1f));
        Rig.Perform("Interact");
        var plug = spot.LinkedAssemblable.GetComponentInChildren<BrokenCablePlug>();
        clip = spot.LinkedAssemblable.GetComponentInChildren<TerminalClips>();
        ClickAt(plug);
        // Plugging the broken cable into the clip's attachment point is not enough: the wire is
        // fixed only once the clip itself is clicked.
        ClickAt(clip.attachmentPoint);
        Assert.True(plug.CorrectlyPlugged);
        Assert.False(wire.isFixed);
        ClickAt(clip);
        // Fixing swaps the wire's looks: fixed cables shown, insulation renderer off, broken
        // cables hidden. The view closes within 1.3 s.
        Assert.True(clip.ClipsPressed && wire.isFixed && wire.fixedCables.activeSelf);
        Assert.False(wire.cableInsulation.enabled || wire.brokenCables.activeSelf);
        EngineHost.RunSeconds(1.3f);
        Assert.False(view.IsActive || spot.IsAvailable);
    }

    [Fact]
    public void SocketPlaceShowsTheSpotOfTheHeldItem()
    {
        Start();
        Item single = Rig.Item<OutletItem>("Item_Outlet"), twin = Rig.Item<DoubleOutletItem>("Item_DoubleOutlet");
        var place = Scenery.Make<ItemDependantAssemblingSpot>("SocketPlace");
        // One spot per item under the socket place, each tied to its item and held in its private
        // spotsToConsider.
        var spots = new[] { single, twin }.Select(i => Scenery.Make<AssemblingSpot>(i.id, place.transform, ("assemblingItem", i))).ToArray();
        EngineHost.Set(place, "spotsToConsider", spots);
        var box = Scenery.Make<PattresCablesController>("PattressBox", null, ("socketSpot", place),
            ("switchSpot", Scenery.Make<AssemblingSpot>("Switch")), ("doubleSwitchSpot", Scenery.Make<AssemblingSpot>("DoubleSwitch")));
        place.transform.SetParent(box.transform);
        EngineHost.RunFrames(1);
        box.UnlockForSocket();
        EngineHost.RunFrames(1);
        bool[] Shown() => spots.Select(s => s.gameObject.activeSelf).ToArray();
        // Right after unlocking, with nothing relevant held, neither spot is shown.
        Assert.Equal(new[] { false, false }, Shown());

        Rig.Hold(twin);
        Assert.Equal(new[] { false, true }, Shown());
        Assert.Same(spots[1], box.CurrentSpot);
        Rig.Hold(single);
        Assert.Equal(new[] { true, false }, Shown());
        // Holding an item with no spot of its own leaves the last matching spot, the single
        // outlet's, as the current one.
        Rig.Hold(Rig.Item<HammerItem>("Item_Hammer"));
        Assert.Same(spots[0], box.CurrentSpot);
    }
}
