using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.UI;
using static Rig;

/// <summary>What the electrical work tests (issue 10) add to the rig's house: surfaces, markers, boxes, lamps, quest, tips, presses.</summary>
public static class Electric
{
    // The rig, the gameplay tutorial passed, the tutorial manager with these tips.
    public static void House(params string[] tips)
    {
        Build();
        TutorialManager.gameplayTutorialPassed = true;
        var list = ScriptableObject.CreateInstance<TutorialList>();
        list.elements = tips.Select(n =>
        {
            var tip = ScriptableObject.CreateInstance<TipTutorial>();
            (tip.tutorialName, tip.repeatable, tip.tutorialPages) = (n, true, new() { new TipTutorialPage { pageTranslationKey = "PlugIn" } });
            return (Tutorial)tip;
        }).ToList();
        var view = Scenery.Make<TipTutorialView>("TipTutorial", null, ("dotPrefab", Rig.Prefab<Image>("Dot")));
        var full = Scenery.Make<FullScreenTutorialView>("FullScreenTutorial");
        EngineHost.Get<Canvas>(full, "canvas").enabled = false;
        view.gameObject.SetActive(false);
        full.gameObject.SetActive(false);
        Scenery.Make<TutorialManager>("TutorialManager", null, ("tutorialList", list), ("tipTutorialView", view), ("fullScreenTutorialView", full));
    }

    public static string Tip => TutorialManager.currentTutorial?.tutorialName;

    // A wall (its face at z 1.5), a ceiling (at 2.9 m), floor tiles (their top at 0.1 m), a marker before the wall.
    public static T Wall<T>() where T : Component => Solid<T>("Wall", new Vector3(0, 1.5f, 1.6f), ToolTarget, new Vector3(6, 3, 0.2f));
    public static void Ceiling() => Solid<Ceiling>("Ceiling", new Vector3(0, 3, 1), ToolTarget, new Vector3(6, 0.2f, 6));
    public static void Tiles() => Solid<Floor>("Tiles", new Vector3(0, 0.05f, 1.7f), ToolTarget, new Vector3(2, 0.1f, 2));

    public static GameplayTutorialController Guide(params (string, object)[] markers) => Scenery.Make<GameplayTutorialController>("Guide", null, markers);

    public static T Marker<T>(float x, float y = 1.5f, float z = 1.45f) where T : Component =>
        Solid<T>(typeof(T).Name, new Vector3(x, y, z), ToolTarget, new Vector3(0.3f, 0.3f, 0.1f));

    public static GameObject Prefab(string name, int layer = 0)
    {
        var made = Rig.Prefab<BoxCollider>(name);
        made.size = Vector3.one * 0.3f;
        made.gameObject.AddComponent<MeshRenderer>().sharedMaterial = EngineHost.CreateMaterial(name);
        made.gameObject.layer = layer;
        return made.gameObject;
    }

    public static T Part<T>(Component parent, string name = null, params (string, object)[] fields) where T : Component =>
        Scenery.Make<T>(name ?? typeof(T).Name, parent.transform, fields);

    // A child of T at the local position on the layer, with a small box collider.
    public static T At<T>(Component parent, Vector3 local, int layer, params (string, object)[] fields) where T : Component
    {
        T made = Part<T>(parent, null, fields);
        made.transform.localPosition = local;
        return made.On(layer, 0.08f);
    }

    // A fuse box facing its forward, its body's collider in the wall's recess; its door, inverter output and fuses (inactive).
    public static FuseBox FuseBox(Transform parent, int slots)
    {
        var box = Scenery.Make<FuseBox>("FuseBox", parent);
        box.gameObject.layer = ToolTarget;
        var body = box.gameObject.AddComponent<BoxCollider>();
        (body.size, body.center) = (new Vector3(0.5f, 0.5f, 0.1f), new Vector3(0, 0, -0.07f));
        box.fuseBoxDoor = At<FuseBoxDoor>(box, new Vector3(0.3f, 0, 0), GeneralInteractable, ("useRotation", true), ("endRotation", Vector3.up * 120));
        box.InverterOutSpot = At<InverterOutSpot>(box, new Vector3(-0.3f, -0.2f, 0), ToolTarget);
        box.fuseSlots = Enumerable.Range(0, slots).Select(i => At<Fuse>(box, new Vector3(0.15f - 0.1f * i, 0.1f, 0), GeneralInteractable,
            ("useRotation", true), ("endRotation", Vector3.forward * 180))).ToList();
        box.fuseSlots.ForEach(f => { f.diode = Diode(f); f.gameObject.SetActive(false); });
        return box;
    }

    public static Diode Diode(Component parent)
    {
        var diode = Part<Diode>(parent, "Diode", ("onMaterial", EngineHost.CreateMaterial("On")), ("offMaterial", EngineHost.CreateMaterial("Off")));
        EngineHost.Set(diode, "diodeRenderer", diode.gameObject.AddComponent<MeshRenderer>());
        return diode;
    }

    public static bool Lit(Diode diode) => diode.GetComponent<MeshRenderer>().sharedMaterial?.name == "On";

    // A Lamp or StaticLamp with its sockets, each with a bulb (its light off) screwed in or not.
    public static T Lamp<T>(Vector3 position, int sockets, bool bulbs, Item bulb = null, params (string, object)[] fields) where T : Component
    {
        var lamp = Scenery.Make<T>(typeof(T).Name, null, fields);
        lamp.transform.position = position;
        EngineHost.Set(lamp, "bulbSlots", Enumerable.Range(0, sockets).Select(i =>
        {
            var spot = At<BulbSingleSpot>(lamp, Vector3.right * 0.2f * i, ToolTarget, ("BulbInserted", bulbs));
            spot.bulb = Part<Bulb>(spot, "Bulb", ("bulbItem", bulb), ("unscrewedPosition", Vector3.down * 0.05f));
            var light = Part<Light>(spot.bulb);
            EngineHost.Set(spot.bulb, "light", light);
            EngineHost.Get<MeshRenderer>(spot.bulb, "bulbShade").sharedMaterial = EngineHost.CreateMaterial("Glass");
            light.gameObject.SetActive(false);
            spot.bulb.gameObject.SetActive(bulbs);
            return spot;
        }).ToList());
        return lamp;
    }

    public static bool[] Bulbs(Component lamp) => lamp.GetComponentsInChildren<BulbSingleSpot>(true).Select(s => s.bulb.IsOn).ToArray();

    // A pattress box fed by a cable from the fuse, the devices cabled to it, as the cable item leaves them.
    public static PattresCablesController Pattress(Fuse fuse, params Device[] devices)
    {
        var box = Scenery.Make<PattresCablesController>("PattressBox");
        box.transform.position = new Vector3(0.5f, 1.2f, 1.45f);
        foreach (var spot in new[] { "switchSpot", "doubleSwitchSpot" }) EngineHost.Set(box, spot, Part<AssemblingSpot>(box, spot));
        EngineHost.Set(box, "socketSpot", Part<ItemDependantAssemblingSpot>(box));
        EngineHost.RunFrames(1);
        box.FuseBoxCable = Part<WireMasterCable>(box, "Cable", ("sourceFuse", fuse));
        foreach (var device in devices) box.AddNewDevice(device);
        return box;
    }

    // A switch correctly assembled on the box's current spot, as the fitting view leaves it; its key at x.
    public static T Switch<T>(PattresCablesController box, float x, params (string, object)[] fields) where T : SwitchController
    {
        var assembled = Part<Assemblable>(box.CurrentSpot, "Switch");
        (box.CurrentSpot.LinkedAssemblable, assembled.CorrectlyAssembled) = (assembled, true);
        return At<T>(assembled, new Vector3(x, 0, -0.05f), GeneralInteractable, fields);
    }

    public static int Count(QuestObjectiveType type) => QuestManager.currentQuest.objectives.First(o => o.objectiveType == type).currentAmount;

    public static void AllCounted(int count) => Xunit.Assert.All(QuestManager.currentQuest.objectives, o => Xunit.Assert.Equal(count, o.currentAmount));

    public static DiggingController Digging() => Scenery.Make<DiggingController>("DiggingController", null,
        ("terrain", new GameObject("Terrain").AddComponent<Terrain>()), ("originalTerrainData", new TerrainData()));

    // The outer box's spot with the underground cable attached.
    public static void ConnectPower(DiggingController digging)
    {
        digging.powerTargetPoint = Solid<UndergroundCableSpot>("ElectricBoxSpot", new Vector3(0, 0.5f, -5), ToolTarget, Vector3.one * 0.1f);
        digging.powerTargetPoint.takenByAnotherConnector = true;
    }

    public static void Wait(float seconds) => EngineHost.RunSeconds(seconds);

    public static void UseAt(Vector3 point)
    {
        Aim(point);
        Perform();
    }

    public static void Flip(Component target)
    {
        Aim(target);
        Perform("InteractGeneral");
    }

    public static Transform Placed(string prefab) => GameObject.Find(prefab + "(Clone)")?.transform;
}
