using System;
using System.Collections.Generic;
using System.Linq;
using HouseBuilder.Assembling;
using Obi;
using UnityEngine;

/// <summary>
/// The cable parts of a house scene on the player rig: cable controllers with their prefabs (a
/// solver holding a rope segment and its connector; probes on their own layer), spots, channels, a
/// fuse, a pattress box, a lamp, an inverter, the held roll, quests and tips.
/// </summary>
public static class CableKit
{
    public const int Probes = 15;

    /// <summary>A point on the wall in front of the player.</summary>
    public static Vector3 At(float x, float y = 1.6f) => new Vector3(x, y, 1.2f);

    public static ObiSolver Solver<TMaster, TCable, TConnector>(string name, bool master) where TMaster : MasterCable where TCable : Component where TConnector : Connector
    {
        ObiSolver solver = null;
        EngineHost.BuildScene(() =>
        {
            solver = new GameObject(name, typeof(ObiSolver)).GetComponent<ObiSolver>();
            solver.transform.SetParent(Rig.Prefabs, false);
            if (master) solver.gameObject.AddComponent<TMaster>();
            var rope = new GameObject("Rope", typeof(MeshRenderer), typeof(ObiRope), typeof(ObiParticleAttachment));
            rope.transform.SetParent(solver.transform, false);
            rope.GetComponent<MeshRenderer>().sharedMaterial = EngineHost.CreateMaterial("Cable");
            var plug = new GameObject("Connector", typeof(BoxCollider)) { layer = Rig.ToolTarget };
            plug.transform.SetParent(rope.transform, false);
            plug.GetComponent<BoxCollider>().size = Vector3.one * 0.04f;
            var mesh = new GameObject("Mesh", typeof(MeshRenderer));
            mesh.transform.SetParent(plug.transform, false);
            var connector = plug.AddComponent<TConnector>();
            connector.connectorRenderer = mesh.GetComponent<MeshRenderer>();
            var cable = rope.AddComponent<TCable>();
            EngineHost.Set(cable, "initialAttachment", rope.GetComponent<ObiParticleAttachment>());
            EngineHost.Set(cable, "connectorObject", connector);
        });
        return solver;
    }

    public static T Controller<T, TMaster, TCable, TConnector>(Type probe) where T : Component where TMaster : MasterCable where TCable : Component where TConnector : Connector
    {
        var made = Scenery.Make<T>(typeof(T).Name, null, ("masterPrefab", Solver<TMaster, TCable, TConnector>("MasterCable", true)), ("cablePrefab", Solver<TMaster, TCable, TConnector>("Cable", false)));
        var prefab = Rig.Prefab<BoxCollider>("CableProbe");
        prefab.size = Vector3.one * 0.05f;
        prefab.gameObject.layer = Probes;
        if (probe != null) prefab.gameObject.AddComponent(probe);
        EngineHost.Set(made, "cableColliderPrefab", prefab.gameObject);
        return made;
    }

    public static WireCablesController Wire() => Controller<WireCablesController, WireMasterCable, WireConnectibleCable, WireConnector>(typeof(WireCableRemovalPoint));
    public static SolarCablesController Solar() => Controller<SolarCablesController, SolarMasterCable, SolarConnectibleCable, SolarConnector>(typeof(SolarCableRemovalPoint));

    /// <summary>The player's cable remover: it looks at the probes and removes with Cancel, the key its prompt names.</summary>
    public static void Remover()
    {
        var remover = Rig.Player.AddComponent<CableRemover>();
        EngineHost.Set(remover, "removeAction", Rig.Reference("Cancel"));
        EngineHost.Set(remover, "layerMask", (LayerMask)(1 << Probes));
    }

    public static T Spot<T>(string name, Vector3 position, params (string, object)[] fields) where T : Component => Under<T>(null, name, position, fields);

    /// <summary>A small target on the tool layer, under the part it belongs to.</summary>
    public static T Under<T>(Component part, string name, Vector3 position, params (string, object)[] fields) where T : Component
    {
        T spot = Scenery.Make<T>(name, part ? part.transform : null, fields);
        spot.gameObject.layer = Rig.ToolTarget;
        spot.transform.position = position;
        spot.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        return spot;
    }

    public static ChannelElement Channel(Vector3 position, Vector3 size)
    {
        var channel = Rig.Solid<ChannelElement>("Channel", position, Rig.ToolTarget, size);
        channel.tag = "Channel";
        return channel;
    }

    /// <summary>A fuse (off) behind its cable spot, switched with InteractGeneral.</summary>
    public static FuseSpot Fuse(Vector3 spot)
    {
        var diode = Scenery.Make<Diode>("Diode", null, ("onMaterial", EngineHost.CreateMaterial("On")), ("offMaterial", EngineHost.CreateMaterial("Off")));
        EngineHost.Set(diode, "diodeRenderer", diode.gameObject.AddComponent<MeshRenderer>());
        var fuse = Scenery.Make<Fuse>("Fuse", null, ("diode", diode));
        fuse.transform.position = spot + Vector3.forward;
        fuse.gameObject.layer = Rig.GeneralInteractable;
        return Spot<FuseSpot>("FuseSpot", spot, ("linkedFuse", fuse));
    }

    /// <summary>A pattress box with its socket, switch and double switch fittings and state display.</summary>
    public static PattresCableSpot Pattress(Vector3 spot)
    {
        var fittings = new Component[] { Scenery.Make<ItemDependantAssemblingSpot>("Socket"), Scenery.Make<AssemblingSpot>("Switch"), Scenery.Make<AssemblingSpot>("DoubleSwitch") };
        var box = Scenery.Make<PattresCablesController>("PattressBox", null, ("stateSpots", new[] { States(Scenery.Make<SpotStateData>("State")) }),
            ("socketSpot", fittings[0]), ("switchSpot", fittings[1]), ("doubleSwitchSpot", fittings[2]));
        box.transform.position = spot + Vector3.forward;
        foreach (Component fitting in fittings) fitting.transform.SetParent(box.transform, false);
        return Under<PattresCableSpot>(box, "PattressSpot", spot);
    }

    public static DeviceCableSpot Device(Vector3 spot)
    {
        var lamp = Scenery.Make<Lamp>("Lamp", null, ("bulbSlots", new List<BulbSingleSpot>()));
        lamp.transform.position = spot + Vector3.forward;
        var cables = Scenery.Make<DeviceCablesController>("LampCables", lamp.transform, ("device", lamp), ("optionalDeviceAssemblingSpot", Scenery.Make<AssemblingSpot>("LampFitting")));
        return Under<DeviceCableSpot>(cables, "LampSpot", spot);
    }

    public static Inverter Inverter() => Scenery.Make<Inverter>("Inverter", null, ("inverterCablesAssembling", Scenery.Make<AssemblingSpot>("InverterCables")));

    /// <summary>A roll of cable of that length in hand, used up at zero.</summary>
    public static T Roll<T>(string id, float length, params (string, object)[] fields) where T : UtilityItem
    {
        Item item = Rig.Item<T>(id, fields);
        item.removeWhenUsed = true;
        return (T)Rig.Hold(item, item.usingUnit = length);
    }

    /// <summary>Aims at the target (its collider's centre) or point and performs the action for a frame.</summary>
    public static void Use(Component target, string action = "Use") => Use(target.GetComponent<Collider>() is Collider c ? c.bounds.center : target.transform.position, action);

    public static void Lay(params Component[] targets) { foreach (Component target in targets) Use(target); }

    public static void Use(Vector3 point, string action = "Use")
    {
        Rig.Aim(point);
        EngineHost.PerformAction(action);
        EngineHost.RunFrames(1);
    }

    /// <summary>Gives a state display one sprite a state, named after it.</summary>
    public static SpotStateData States(SpotStateData display)
    {
        Type entry = typeof(SpotStateData).GetNestedType("StateData", System.Reflection.BindingFlags.NonPublic);
        Array data = Array.CreateInstance(entry, 3);
        foreach (ConnectorState state in Enum.GetValues<ConnectorState>())
            data.SetValue(Activator.CreateInstance(entry, new Sprite { name = state.ToString() }, state), (int)state);
        EngineHost.Set(display, "stateDatas", data);
        EngineHost.Set(display, "statusSpriteRenderer", display.gameObject.AddComponent<SpriteRenderer>());
        return display;
    }

    public static string State(SpotStateData display) => EngineHost.Get<SpriteRenderer>(display, "statusSpriteRenderer").sprite?.name;

    /// <summary>The tutorial manager and its views, with a one-page tip of each name.</summary>
    public static void Tips(params string[] names)
    {
        var list = ScriptableObject.CreateInstance<TutorialList>();
        list.elements = names.Select(n => (Tutorial)ScriptableObject.CreateInstance<TipTutorial>()).ToList();
        for (int i = 0; i < names.Length; i++)
        {
            var tip = (TipTutorial)list.elements[i];
            (tip.tutorialName, tip.repeatable, tip.tutorialPages) = (names[i], true, new() { new TipTutorialPage { pageTranslationKey = names[i] } });
        }
        var fullScreen = Scenery.Make<FullScreenTutorialView>("FullScreen");
        EngineHost.Get<Canvas>(fullScreen, "canvas").enabled = false;
        Scenery.Make<TutorialManager>("Tutorials", null, ("tutorialList", list), ("tipTutorialView", Scenery.Make<TipTutorialView>("Tip")), ("fullScreenTutorialView", fullScreen));
    }

    /// <summary>Starts a quest with one objective of the type (five required) and returns the objective.</summary>
    public static QuestObjective Quest(QuestObjectiveType type)
    {
        var quest = QuestManager.currentQuest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = new() { new QuestObjective { objectiveType = type, requiredAmount = 5 } };
        (quest.onObjectiveChanged, quest.onOneStarCompleted, quest.onTwoStarsCompleted, quest.onQuestCompleted) = (new(), new(), new(), new());
        return quest.objectives[0];
    }
}
