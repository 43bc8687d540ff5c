using System;
using System.Collections.Generic;
using HouseBuilder.Assembling;
using Obi;
using UnityEngine;
using static UnityEngine.EngineHost;
using static Rig;
using static Scenery;

/// <summary>
/// The cable parts of a house scene on the player rig: cable controllers and their prefabs, spots,
/// channels, a fuse, a pattress box, a lamp, the held roll, a quest and a tip.
/// </summary>
public static class CableKit
{
    public const int Probes = 15;

    /// <summary>A point on the wall before the player.</summary>
    public static Vector3 At(float x, float y = 1.6f) => new Vector3(x, y, 1.2f);

    public static ObiSolver Solver<TMaster, TCable, TConnector>(string name, bool master) where TMaster : MasterCable where TCable : Component where TConnector : Connector
    {
        ObiSolver solver = null;
        BuildScene(() =>
        {
            solver = new GameObject(name, typeof(ObiSolver)).GetComponent<ObiSolver>();
            solver.transform.SetParent(Prefabs, false);
            if (master) solver.gameObject.AddComponent<TMaster>();
            var rope = new GameObject("Rope", typeof(MeshRenderer), typeof(ObiRope), typeof(ObiParticleAttachment), typeof(TCable)).GetComponent<TCable>();
            rope.transform.SetParent(solver.transform, false);
            rope.GetComponent<MeshRenderer>().sharedMaterial = CreateMaterial("Cable");
            var connector = new GameObject("Connector", typeof(MeshRenderer)).AddComponent<TConnector>().On(ToolTarget, 0.04f);
            connector.transform.SetParent(rope.transform, false);
            connector.connectorRenderer = connector.GetComponent<MeshRenderer>();
            Set(rope, "connectorObject", connector);
            Set(rope, "initialAttachment", rope.GetComponent<ObiParticleAttachment>());
        });
        return solver;
    }

    public static T Controller<T, TMaster, TCable, TConnector>(Type probe) where T : Component where TMaster : MasterCable where TCable : Component where TConnector : Connector
    {
        var prefab = Prefab<BoxCollider>("CableProbe").On(Probes, 0.05f);
        if (probe != null) prefab.gameObject.AddComponent(probe);
        return Make<T>(typeof(T).Name, null, ("masterPrefab", Solver<TMaster, TCable, TConnector>("MasterCable", true)),
            ("cablePrefab", Solver<TMaster, TCable, TConnector>("Cable", false)), ("cableColliderPrefab", prefab.gameObject));
    }

    public static WireCablesController Wire() => Controller<WireCablesController, WireMasterCable, WireConnectibleCable, WireConnector>(typeof(WireCableRemovalPoint));
    public static SolarCablesController Solar() => Controller<SolarCablesController, SolarMasterCable, SolarConnectibleCable, SolarConnector>(typeof(SolarCableRemovalPoint));

    /// <summary>The player's cable remover, removing with Cancel (the key its prompt names).</summary>
    public static void Remover()
    {
        var remover = Player.AddComponent<CableRemover>();
        Set(remover, "removeAction", Reference("Cancel"));
        Set(remover, "layerMask", (LayerMask)(1 << Probes));
    }

    /// <summary>A small target on the tool layer, under the part it belongs to (if any).</summary>
    public static T Under<T>(Component part, string name, Vector3 position, params (string, object)[] fields) where T : Component
    {
        T spot = Make<T>(name, part ? part.transform : null, fields).On(ToolTarget);
        spot.transform.position = position;
        return spot;
    }

    /// <summary>A channel of the length along the wall, tagged "Channel".</summary>
    public static ChannelElement Channel(Vector3 position, float length)
    {
        var channel = Solid<ChannelElement>("Channel", position, ToolTarget, new Vector3(length, 0.1f, 0.02f));
        channel.tag = "Channel";
        return channel;
    }

    /// <summary>A fuse (off) behind its cable spot, switched with InteractGeneral.</summary>
    public static FuseSpot Fuse(Vector3 spot)
    {
        var diode = Make<Diode>("Diode");
        Set(diode, "diodeRenderer", diode.gameObject.AddComponent<MeshRenderer>());
        var fuse = Make<Fuse>("Fuse", null, ("diode", diode));
        (fuse.transform.position, fuse.gameObject.layer) = (spot + Vector3.forward, GeneralInteractable);
        return Under<FuseSpot>(null, "FuseSpot", spot, ("linkedFuse", fuse));
    }

    /// <summary>A pattress box with its three fittings and a state display.</summary>
    public static PattresCableSpot Pattress(Vector3 spot)
    {
        var fittings = new Component[] { Make<ItemDependantAssemblingSpot>("Socket"), Make<AssemblingSpot>("Switch"), Make<AssemblingSpot>("DoubleSwitch") };
        var box = Make<PattresCablesController>("PattressBox", null, ("stateSpots", new[] { States(Make<SpotStateData>("State")) }),
            ("socketSpot", fittings[0]), ("switchSpot", fittings[1]), ("doubleSwitchSpot", fittings[2]));
        box.transform.position = spot + Vector3.forward;
        foreach (Component fitting in fittings) fitting.transform.SetParent(box.transform, false);
        return Under<PattresCableSpot>(box, "PattressSpot", spot);
    }

    public static DeviceCableSpot Device(Vector3 spot)
    {
        var lamp = Make<Lamp>("Lamp", null, ("bulbSlots", new List<BulbSingleSpot>()));
        lamp.transform.position = spot + Vector3.forward;
        var cables = Make<DeviceCablesController>("LampCables", lamp.transform, ("device", lamp), ("optionalDeviceAssemblingSpot", Make<AssemblingSpot>("LampFitting")));
        return Under<DeviceCableSpot>(cables, "LampSpot", spot);
    }

    /// <summary>A roll of cable of that length in hand, used up at zero.</summary>
    public static T Roll<T>(string id, float length, params (string, object)[] fields) where T : UtilityItem
    {
        Item item = Item<T>(id, fields);
        item.removeWhenUsed = true;
        return (T)Hold(item, item.usingUnit = length);
    }

    /// <summary>Aims at the target or point and performs the action for a frame.</summary>
    public static void Use(Component target, string action = "Use") => Use(target.GetComponent<Collider>() is Collider c ? c.bounds.center : target.transform.position, action);

    public static void Use(Vector3 point, string action = "Use")
    {
        Aim(point);
        PerformAction(action);
        RunFrames(1);
    }

    public static void Lay(params Component[] targets) { foreach (Component target in targets) Use(target); }

    /// <summary>Gives a state display a sprite a state, named as it.</summary>
    public static SpotStateData States(SpotStateData display)
    {
        Type entry = typeof(SpotStateData).GetNestedType("StateData", System.Reflection.BindingFlags.NonPublic);
        Array data = Array.CreateInstance(entry, 3);
        foreach (ConnectorState state in Enum.GetValues<ConnectorState>())
            data.SetValue(Activator.CreateInstance(entry, new Sprite { name = state.ToString() }, state), (int)state);
        Set(display, "stateDatas", data);
        Set(display, "statusSpriteRenderer", display.gameObject.AddComponent<SpriteRenderer>());
        return display;
    }

    public static string State(SpotStateData display) => Get<SpriteRenderer>(display, "statusSpriteRenderer").sprite?.name;

    /// <summary>The tutorial manager and its views, with a tip of the name.</summary>
    public static void Tip(string name)
    {
        var tip = ScriptableObject.CreateInstance<TipTutorial>();
        (tip.tutorialName, tip.repeatable, tip.tutorialPages) = (name, true, new() { new TipTutorialPage { pageTranslationKey = "" } });
        var list = ScriptableObject.CreateInstance<TutorialList>();
        list.elements = new() { tip };
        var fullScreen = Make<FullScreenTutorialView>("FullScreen");
        Get<Canvas>(fullScreen, "canvas").enabled = false;
        Make<TutorialManager>("Tutorials", null, ("tutorialList", list), ("tipTutorialView", Make<TipTutorialView>("Tip")), ("fullScreenTutorialView", fullScreen));
    }

    /// <summary>A quest with one objective of the type (five required); returns the objective.</summary>
    public static QuestObjective Quest(QuestObjectiveType type)
    {
        var quest = QuestManager.currentQuest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = new() { new QuestObjective { objectiveType = type, requiredAmount = 5 } };
        (quest.onObjectiveChanged, quest.onOneStarCompleted, quest.onTwoStarsCompleted, quest.onQuestCompleted) = (new(), new(), new(), new());
        return quest.objectives[0];
    }
}
