using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the electrical work tests (issue 10) add to the rig's house scene: prefabs with a collider
/// and a tinted renderer, the current quest, the tutorial manager, the digging controller, and the
/// player's use and interact presses.
/// </summary>
public static class Electric
{
    /// <summary>A prefab under the rig's holder: a box collider of the size and a renderer with a material.</summary>
    public static GameObject Prefab(string name, float size = 0.3f, int layer = 0)
    {
        var made = Rig.Prefab<BoxCollider>(name);
        made.size = Vector3.one * size;
        made.gameObject.AddComponent<MeshRenderer>().sharedMaterial = EngineHost.CreateMaterial(name);
        made.gameObject.layer = layer;
        return made.gameObject;
    }

    /// <summary>A child of T under the parent, with its serialized engine references filled.</summary>
    public static T Part<T>(Component parent, string name = null, params (string, object)[] fields) where T : Component =>
        Scenery.Make<T>(name ?? typeof(T).Name, parent.transform, fields);

    /// <summary>A child of T at the local position on the layer, with a small box collider.</summary>
    public static T At<T>(Component parent, Vector3 local, int layer, params (string, object)[] fields) where T : Component
    {
        T made = Part<T>(parent, null, fields);
        (made.gameObject.layer, made.transform.localPosition) = (layer, local);
        (made.GetComponent<BoxCollider>() ?? made.gameObject.AddComponent<BoxCollider>()).size = Vector3.one * 0.08f;
        return made;
    }

    /// <summary>
    /// A fuse box as its prefab holds it, its front along its forward: the body's collider sits 1 cm behind its
    /// back (in the wall's recess), the door, the inverter output and the fuse slots, inactive until a fuse goes in.
    /// </summary>
    public static FuseBox FuseBox(Transform parent, int slots)
    {
        var box = Scenery.Make<FuseBox>("FuseBox", parent);
        box.gameObject.layer = Rig.ToolTarget;
        var body = box.gameObject.AddComponent<BoxCollider>();
        (body.size, body.center) = (new Vector3(0.5f, 0.5f, 0.1f), new Vector3(0, 0, -0.07f));
        box.fuseBoxDoor = At<FuseBoxDoor>(box, new Vector3(0.3f, 0, 0), Rig.GeneralInteractable, ("useRotation", true),
            ("endRotation", new Vector3(0, 120, 0)), ("animationTime", 0.2f));
        box.InverterOutSpot = At<InverterOutSpot>(box, new Vector3(-0.3f, -0.2f, 0), Rig.ToolTarget);
        box.fuseSlots = Enumerable.Range(0, slots).Select(i => Fuse(box, new Vector3(0.15f - 0.1f * i, 0.1f, 0))).ToList();
        box.fuseSlots.ForEach(f => f.gameObject.SetActive(false));
        return box;
    }

    /// <summary>A fuse (flipped by a half turn) with its diode.</summary>
    public static Fuse Fuse(Component parent, Vector3 local)
    {
        var fuse = At<Fuse>(parent, local, Rig.GeneralInteractable, ("useRotation", true), ("endRotation", new Vector3(0, 0, 180)), ("animationTime", 0.1f));
        fuse.diode = Diode(fuse);
        return fuse;
    }

    public static Diode Diode(Component parent)
    {
        var diode = Part<Diode>(parent, "Diode", ("onMaterial", EngineHost.CreateMaterial("On")), ("offMaterial", EngineHost.CreateMaterial("Off")));
        EngineHost.Set(diode, "diodeRenderer", diode.gameObject.AddComponent<MeshRenderer>());
        return diode;
    }

    /// <summary>A lamp (Lamp or StaticLamp) with its sockets, each with a bulb, its light off, screwed in or not.</summary>
    public static T Lamp<T>(Vector3 position, int sockets, bool bulbs, Item bulb = null, params (string, object)[] fields) where T : Component
    {
        var lamp = Scenery.Make<T>(typeof(T).Name, null, fields);
        lamp.transform.position = position;
        EngineHost.Set(lamp, "bulbSlots", Enumerable.Range(0, sockets).Select(i =>
        {
            var spot = At<BulbSingleSpot>(lamp, new Vector3(0.2f * i, 0, 0), Rig.ToolTarget, ("BulbInserted", bulbs));
            spot.bulb = Part<Bulb>(spot, "Bulb", ("bulbItem", bulb), ("unscrewedPosition", Vector3.down * 0.05f));
            var light = Part<Light>(spot.bulb, "Light");
            EngineHost.Set(spot.bulb, "light", light);
            EngineHost.Get<MeshRenderer>(spot.bulb, "bulbShade").sharedMaterial = EngineHost.CreateMaterial("Glass");
            light.gameObject.SetActive(false);
            spot.bulb.gameObject.SetActive(bulbs);
            return spot;
        }).ToList());
        return lamp;
    }

    public static bool[] Bulbs(Component lamp) => lamp.GetComponentsInChildren<BulbSingleSpot>(true).Select(s => s.bulb.IsOn).ToArray();

    /// <summary>A pattress box 0.5 m left on the wall, fed by a cable from the fuse, with the devices cabled to it (as the cable item leaves them).</summary>
    public static PattresCablesController Pattress(Fuse fuse, params Device[] devices)
    {
        var box = Scenery.Make<PattresCablesController>("PattressBox");
        box.transform.position = new Vector3(0.5f, 1.2f, 1.45f);
        foreach (var spot in new[] { "switchSpot", "doubleSwitchSpot" }) EngineHost.Set(box, spot, Part<HouseBuilder.Assembling.AssemblingSpot>(box, spot));
        EngineHost.Set(box, "socketSpot", Part<ItemDependantAssemblingSpot>(box));
        EngineHost.RunFrames(1);
        box.FuseBoxCable = Part<WireMasterCable>(box, "Cable", ("sourceFuse", fuse));
        foreach (var device in devices) box.AddNewDevice(device);
        return box;
    }

    /// <summary>A switch assembled correctly on the box's current spot, with its key (a SwitchController) at the offset.</summary>
    public static T Switch<T>(PattresCablesController box, float x, params (string, object)[] fields) where T : SwitchController
    {
        var assembled = Part<HouseBuilder.Assembling.Assemblable>(box.CurrentSpot, "Switch");
        (box.CurrentSpot.LinkedAssemblable, assembled.CorrectlyAssembled) = (assembled, true);
        return At<T>(assembled, new Vector3(x, 0, -0.05f), Rig.GeneralInteractable, fields);
    }

    /// <summary>A state icon with a sprite named after each connector state.</summary>
    public static SpotStateData Icon()
    {
        var icon = Scenery.Make<SpotStateData>("StateIcon", null, ("statusSpriteRenderer", new GameObject("Sprite").AddComponent<SpriteRenderer>()));
        Type entry = typeof(SpotStateData).GetNestedType("StateData", BindingFlags.NonPublic);
        var entries = Array.CreateInstance(entry, 3);
        foreach (ConnectorState state in Enum.GetValues<ConnectorState>()) entries.SetValue(Activator.CreateInstance(entry, new Sprite { name = state.ToString() }, state), (int)state);
        EngineHost.Set(icon, "stateDatas", entries);
        return icon;
    }

    public static string Shown(SpotStateData icon) => EngineHost.Get<SpriteRenderer>(icon, "statusSpriteRenderer").sprite.name;

    /// <summary>Aims at the object and presses F (general interaction).</summary>
    public static void Flip(Component target)
    {
        Rig.Aim(target);
        Press("InteractGeneral");
    }

    public static bool Lit(Diode diode) => diode.GetComponent<MeshRenderer>().sharedMaterial?.name == "On";

    /// <summary>Makes a quest with these objectives (each needing 9) the current one.</summary>
    public static Quest Quest(params QuestObjectiveType[] types)
    {
        var quest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = types.Select(t => new QuestObjective { objectiveType = t, requiredAmount = 9 }).ToList();
        return QuestManager.currentQuest = quest;
    }

    public static int Count(QuestObjectiveType type) => QuestManager.currentQuest.objectives.First(o => o.objectiveType == type).currentAmount;

    /// <summary>The scene's tutorial manager with its views and a repeatable one-page tip of each name.</summary>
    public static void Tutorials(params string[] names)
    {
        var list = ScriptableObject.CreateInstance<TutorialList>();
        list.elements = names.Select(n =>
        {
            var tip = ScriptableObject.CreateInstance<TipTutorial>();
            (tip.tutorialName, tip.repeatable, tip.tutorialPages) = (n, true, new() { new TipTutorialPage { pageTranslationKey = "PlugIn" } });
            return (Tutorial)tip;
        }).ToList();
        var tip = Scenery.Make<TipTutorialView>("TipTutorial", null, ("dotPrefab", Rig.Prefab<Image>("Dot")));
        var full = Scenery.Make<FullScreenTutorialView>("FullScreenTutorial");
        EngineHost.Get<Canvas>(full, "canvas").enabled = false;
        tip.gameObject.SetActive(false);
        full.gameObject.SetActive(false);
        Scenery.Make<TutorialManager>("TutorialManager", null, ("tutorialList", list), ("tipTutorialView", tip), ("fullScreenTutorialView", full));
    }

    /// <summary>The tutorial shown now, or null.</summary>
    public static string Tip => TutorialManager.currentTutorial?.tutorialName;

    /// <summary>The tutorial's controller with its markers (fields set by name).</summary>
    public static GameplayTutorialController Guide(params (string, object)[] markers) => Scenery.Make<GameplayTutorialController>("Guide", null, markers);

    public static DiggingController Digging() => Scenery.Make<DiggingController>("DiggingController", null,
        ("terrain", new GameObject("Terrain").AddComponent<Terrain>()), ("originalTerrainData", new TerrainData()));

    /// <summary>Gives the digging controller the outer box's spot with the underground cable attached.</summary>
    public static void ConnectPower(DiggingController digging)
    {
        digging.powerTargetPoint = Rig.Solid<UndergroundCableSpot>("ElectricBoxSpot", new Vector3(0, 0.5f, -5), Rig.ToolTarget, Vector3.one * 0.1f);
        digging.powerTargetPoint.takenByAnotherConnector = true;
    }

    /// <summary>Presses an action of the rig (Use, InteractGeneral, Interact, Rotate) and lets the frame run.</summary>
    public static void Press(string action = "Use")
    {
        EngineHost.PerformAction(action);
        EngineHost.RunFrames(2);
    }

    /// <summary>Aims at the point and presses Use.</summary>
    public static void UseAt(Vector3 point)
    {
        Rig.Aim(point);
        Press();
    }

    public static void Near(Vector3 expected, Vector3 actual) => Xunit.Assert.True((expected - actual).magnitude < 2e-3f, $"{expected} != {actual}");

    public static GameObject Placed(string prefab) => GameObject.Find(prefab + "(Clone)");
}
