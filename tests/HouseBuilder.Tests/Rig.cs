using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using HouseBuilder.Player;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The player rig of a house scene: the main camera with its Cinemachine brain following the
/// player's live virtual camera, the player tagged "Player" (controller, input, look, the three
/// aiming controllers, footsteps), the HUD (inventory with its slots and hands, usage bar, item
/// name, action prompt, crosshair) and a floor. Build boots the game first when it is not running.
/// </summary>
public static class Rig
{
    // The layers the rig names; the controllers' masks use them and the Default layer.
    public const int Interactable = 8, GeneralInteractable = 9, ToolTarget = 10, Blocking = 11, PlayerLayer = 12, PlayerIgnore = 13, Assembling = 14;
    private static readonly (int layer, string name)[] Layers = { (Interactable, "Interactable"), (GeneralInteractable, "GeneralInteractable"),
        (ToolTarget, "ToolTarget"), (Blocking, "Blocking"), (PlayerLayer, "Player"), (PlayerIgnore, "PlayerIgnore"), (Assembling, "Assembling") };

    // The "Player" map: each action with its Keyboard&Mouse binding first and its Gamepad one second.
    private static readonly (string name, string keyboard, string gamepad)[] ActionList = {
        ("Interact", "<Keyboard>/e", "<Gamepad>/buttonWest"), ("InteractGeneral", "<Keyboard>/f", "<Gamepad>/buttonNorth"),
        ("Use", "<Mouse>/leftButton", "<Gamepad>/rightTrigger"), ("Cancel", "<Keyboard>/escape", "<Gamepad>/buttonEast"),
        ("Drop", "<Keyboard>/g", "<Gamepad>/dpad/down"), ("Rotate", "<Keyboard>/r", "<Gamepad>/rightShoulder"),
        ("Remove", "<Mouse>/rightButton", "<Gamepad>/leftTrigger"), ("Flashlight", "<Keyboard>/l", "<Gamepad>/dpad/up"),
        ("Quests", "<Keyboard>/tab", "<Gamepad>/select"), ("Shop", "<Keyboard>/t", "<Gamepad>/start"),
        ("Tutorial", "<Keyboard>/h", "<Gamepad>/dpad/left"), ("NextPage", "<Keyboard>/enter", "<Gamepad>/buttonSouth") };

    public static Camera Camera;
    public static CinemachineVirtualCamera VirtualCamera;
    public static GameObject Player;
    public static CharacterController Controller;
    public static PlayerInput Input;
    public static InputActionAsset Actions;
    public static FirstPersonController Movement;
    public static FootstepsManager Footsteps;
    public static CameraMovement Look;
    public static InteractionController Interaction;
    public static GeneralInteractionController GeneralInteraction;
    public static ActionController Action;
    public static InventoryController Inventory;
    public static List<InventorySlot> Slots;
    public static Hands Hands;
    public static ItemUsingBar UsingBar;
    public static ActionPrompt Prompts;
    public static Crosshair Crosshair;
    public static BoxCollider Floor;
    /// <summary>An inactive holder: prefabs under it are not in play until instantiated.</summary>
    public static Transform Prefabs;

    public static void Build()
    {
        if (DependencyManager.sceneLoader == null)
        {
            StartScenes.Register();
            EngineHost.Start();
            EngineHost.RunSeconds(0.2f);
        }
        foreach (var (layer, name) in Layers) EngineHost.SetLayerName(layer, name);
        Actions = EngineHost.CreateInputActions("PlayerControls", EngineHost.CreateActionMap("Player",
            ActionList.Select(a => EngineHost.CreateAction(a.name, a.keyboard, a.gamepad)).ToArray()));

        EngineHost.BuildScene(() =>
        {
            Prefabs = new GameObject("Prefabs").transform;
            Prefabs.gameObject.SetActive(false);
            Floor = new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>();
            Floor.size = new Vector3(100, 1, 100);
            Floor.transform.position = new Vector3(0, -0.5f, 0);
            Camera = new GameObject("Main Camera", typeof(Camera), typeof(CinemachineBrain)) { tag = "MainCamera" }.GetComponent<Camera>();

            Player = new GameObject("Player") { tag = "Player", layer = PlayerLayer };
            Player.transform.position = new Vector3(0, 1, 0);
            Controller = Player.AddComponent<CharacterController>();
            Input = Player.AddComponent<PlayerInput>();
            Input.actions = Actions;
            Input.defaultActionMap = "Player";
            Input.defaultControlScheme = "Keyboard&Mouse";
            Input.notificationBehavior = PlayerNotifications.InvokeUnityEvents;
            Movement = Player.AddComponent<FirstPersonController>();
            Footsteps = Player.AddComponent<FootstepsManager>();
            Footsteps.soundSets = Enum.GetValues<SurfaceType>().Select(StepSounds).ToArray();
            var pivot = Child("CameraPivot", Player.transform, new Vector3(0, 0.6f, 0));
            VirtualCamera = Child("PlayerCamera", pivot).gameObject.AddComponent<CinemachineVirtualCamera>();
            Look = Player.AddComponent<CameraMovement>();
            Look.cameraPivot = pivot.gameObject;
            Interaction = Aiming<InteractionController>(Interactable);
            GeneralInteraction = Aiming<GeneralInteractionController>(GeneralInteractable);
            Action = Aiming<ActionController>(ToolTarget);
            EngineHost.Set(Action, "useAction", Reference("Use"));
            Player.AddComponent<PlayerInputBindingManager>();
            Input.actionEvents = new[] { Event("Interact", Interaction.Interact), Event("InteractGeneral", GeneralInteraction.Interact) };

            var hud = new GameObject("HUD", typeof(RectTransform), typeof(Canvas)).transform;
            Prompts = Scenery.Make<ActionPrompt>("ActionPrompt", hud);
            Crosshair = Scenery.Make<Crosshair>("Crosshair", hud);
            Child("CrosshairImage", Crosshair.transform).gameObject.AddComponent<Image>();
            Slots = Enumerable.Range(1, 6).Select(i => Scenery.Make<InventorySlot>("Slot" + i, hud)).ToList();
            UsingBar = Scenery.Make<ItemUsingBar>("ItemUsingBar", hud);
            Transform right = Child("RightHandPoint", pivot, new Vector3(0.3f, -0.3f, 0.5f));
            Hands = Child("Hands", right).gameObject.AddComponent<Hands>();
            Hands.draggingUsage = true;
            Hands.useInterval = 0.1f;
            Inventory = Scenery.Make<InventoryController>("Inventory", hud, ("dropAction", Reference("Drop")), ("inventorySlots", Slots),
                ("normalSlotTileColor", Color.white), ("selectedSlotTileColor", Color.yellow), ("itemThrowingForce", 3f),
                ("leftHandPoint", Child("LeftHandPoint", pivot, new Vector3(-0.3f, -0.3f, 0.5f))), ("rightHandPoint", right),
                ("bothHandsPoint", Child("BothHandsPoint", pivot, new Vector3(0, -0.3f, 0.5f))), ("hands", Hands), ("itemUsingBar", UsingBar));
        });
        EngineHost.RunFrames(1);
    }

    /// <summary>The fitting overlay of a house scene: its camera (with a zoom) looking at the preview point 1 m ahead,
    /// the drag area, the mouse interaction on the "Assembling" layer clicked with "Use", "Cancel" to leave, and
    /// the tutorial manager with its connection tip view. All start closed.</summary>
    public static HouseBuilder.Assembling.AssemblingController FittingView()
    {
        HouseBuilder.Assembling.AssemblingController view = null;
        EngineHost.BuildScene(() =>
        {
            Scenery.Make<TutorialManager>("TutorialManager", null, ("connectionTipView", Scenery.Make<ConnectionTipView>("ConnectionTip")));
            view = Scenery.Make<HouseBuilder.Assembling.AssemblingController>("AssemblingView", null, ("alternativeCloseButton", Reference("Cancel")));
            view.transform.position = new Vector3(100, 0, 0);
            view.assemblingCamera.transform.localPosition = new Vector3(0, 0, -1);
            view.assemblingCamera.enabled = view.GetComponentInChildren<Canvas>().enabled = false;
            view.dragRotation = Scenery.Make<DragRotation>("DragArea", view.GetComponentInChildren<Canvas>().transform);
            view.interaction = Scenery.Make<InterfaceInteraction>("Interaction", view.transform, ("interactAction", Reference("Use")),
                ("originCamera", view.assemblingCamera), ("layerMask", (LayerMask)(1 << Assembling)), ("_controller", view));
            view.interaction.enabled = false;
            var zoom = view.assemblingCamera.gameObject.AddComponent<Zoom>();
            foreach (string f in new[] { "zoomingSpeed", "maxZoomIn", "maxZoomOut" }) EngineHost.Set(zoom, f, f == "zoomingSpeed" ? 0.2f : 0.5f);
        });
        return view;
    }

    /// <summary>Makes a quest on these objectives (9 of each required) the current one, with the scene's progress bar.</summary>
    public static Quest Quest(params QuestObjectiveType[] types)
    {
        var quest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = types.Select(t => new QuestObjective { objectiveType = t, requiredAmount = 9 }).ToList();
        Scenery.Make<QuestProgressBar>("QuestProgressBar", null, ("objectiveEntryPrefab", Prefab<QuestObjectiveEntry>("Entry")));
        return QuestManager.currentQuest = quest;
    }

    /// <summary>The reference asset of one of the rig's actions, for a serialized InputActionReference field.</summary>
    public static InputActionReference Reference(string action) => EngineHost.CreateActionReference(Actions.FindAction(action, true));

    /// <summary>A prefab: an object under the inactive holder, built as Scenery.Make builds it.</summary>
    public static T Prefab<T>(string name, params (string field, object value)[] fields) where T : Component => Scenery.Make<T>(name, Prefabs, fields);

    /// <summary>An Item asset whose held prefab carries T (fields set on it) and whose pickup prefab is an ItemObject.</summary>
    public static Item Item<T>(string id, params (string field, object value)[] fields) where T : UtilityItem
    {
        var item = ScriptableObject.CreateInstance<Item>();
        ((UnityEngine.Object)item).name = item.name = item.id = id;
        item.localHoldingScale = Vector3.one;
        item.holdingItemPrefab = Prefab<T>(id, fields.Append(("item", item)).ToArray());
        item.pickupItemPrefab = Prefab<ItemObject>(id + "Pickup", ("item", item));
        return item;
    }

    /// <summary>An Item asset as Item builds it, used up by units of that size.</summary>
    public static Item Tool<T>(string id, float usingUnit) where T : UtilityItem
    {
        Item item = Item<T>(id);
        (item.useUsingUnit, item.usingUnit) = (true, usingUnit);
        return item;
    }

    /// <summary>Adds the item to the inventory and selects its slot by its number key, as the player does; returns the held instance a frame later.</summary>
    public static UtilityItem Hold(Item item, float usingValue = 0)
    {
        Inventory.AddItemToSlot(item, usingValue);
        InventorySlot slot = Slots.First(s => s.CurrentItem == item);
        if (Inventory.currentSelectedSlot != slot) EngineHost.PressKey(KeyCode.Alpha1 + Slots.IndexOf(slot));
        EngineHost.RunFrames(2);
        return Inventory.SpawnedItem;
    }

    public static T Hold<T>(string id, params (string field, object value)[] fields) where T : UtilityItem => (T)Hold(Item<T>(id, fields));

    /// <summary>Turns the view with the mouse so the centre ray goes through the point, and lets the camera follow.</summary>
    public static void Aim(Vector3 point)
    {
        Vector3 dir = point - VirtualCamera.transform.position;
        float yaw = MathF.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, pitch = -MathF.Atan2(dir.y, new Vector2(dir.x, dir.z).magnitude) * Mathf.Rad2Deg;
        float turn = yaw - EngineHost.Get<float>(Look, "_rotationX");
        turn -= Mathf.Round(turn / 360f) * 360f;
        EngineHost.MoveMouse(turn / Look.mouseSensitivity, (EngineHost.Get<float>(Look, "_rotationY") - pitch) / Look.mouseSensitivity);
        EngineHost.RunFrames(2);
    }

    /// <summary>Aims at the centre of the object's collider (its position without one).</summary>
    public static void Aim(Component target) => Aim(target.GetComponent<Collider>() is Collider c ? c.bounds.center : target.transform.position);

    /// <summary>Performs one of the rig's actions (pressed for a frame), then runs two frames.</summary>
    public static void Perform(string action = "Use")
    {
        EngineHost.PerformAction(action);
        EngineHost.RunFrames(2);
    }

    /// <summary>Aims at the target, if any, and performs "Interact".</summary>
    public static void Interact(Component target = null)
    {
        if (target != null) Aim(target);
        Perform("Interact");
    }

    /// <summary>A left click at the centre: the legacy mouse button (OnMouseDown) and the "Use" action, then two frames.</summary>
    public static void Click()
    {
        EngineHost.PressKey(KeyCode.Mouse0);
        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
    }

    /// <summary>The text of a prompt row: "interaction", "action", "generalInteraction" or "removal".</summary>
    public static string PromptText(string row) => EngineHost.Get<TMP_Text>(Prompts, row + "Prompt").text;

    /// <summary>A box collider object on a layer, for the ray to hit; its Awake runs once all is set.</summary>
    public static T Solid<T>(string name, Vector3 position, int layer = 0, Vector3? size = null) where T : Component
    {
        T made = null;
        EngineHost.BuildScene(() =>
        {
            made = Scenery.Make<T>(name);
            made.gameObject.layer = layer;
            made.transform.position = position;
            (made.GetComponent<BoxCollider>() ?? made.gameObject.AddComponent<BoxCollider>()).size = size ?? Vector3.one;
        });
        return made;
    }

    /// <summary>Puts the part on the layer with a box collider of the size.</summary>
    public static T On<T>(this T part, int layer, float size = 0.1f) where T : Component
    {
        part.gameObject.layer = layer;
        (part.GetComponent<BoxCollider>() ?? part.gameObject.AddComponent<BoxCollider>()).size = Vector3.one * size;
        return part;
    }

    private static T Aiming<T>(int layer) where T : Component
    {
        var controller = Player.AddComponent<T>();
        EngineHost.Set(controller, "layerMask", (LayerMask)(1 << layer));
        EngineHost.Set(controller, "additionalLayerMask", (LayerMask)1);
        EngineHost.Set(controller, "blockingLayerMask", (LayerMask)(1 << Blocking));
        return controller;
    }

    private static PlayerInput.ActionEvent Event(string action, UnityEngine.Events.UnityAction<InputAction.CallbackContext> call)
    {
        var e = new PlayerInput.ActionEvent(Actions.FindAction(action, true));
        e.AddListener(call);
        return e;
    }

    private static FootstepSoundSet StepSounds(SurfaceType surface)
    {
        var set = ScriptableObject.CreateInstance<FootstepSoundSet>();
        set.surfaceType = surface;
        set.sounds = new[] { EngineHost.CreateAudioClip(surface + "Step", 0.3f) };
        return set;
    }

    private static Transform Child(string name, Transform parent, Vector3 position = default)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent, false);
        child.localPosition = position;
        return child;
    }
}
