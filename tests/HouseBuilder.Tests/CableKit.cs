using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Obi;
using UnityEngine;

/// <summary>
/// The cable parts of a house scene, built on the player rig: cable controllers with their master,
/// segment and probe prefabs (a solver holding the rope segment and its connector), spots,
/// channels, a fuse, a pattress box with its fittings, and the held cable roll.
/// </summary>
public static class CableKit
{
    /// <summary>The layer of the probes laid along a cable, the one the cable remover looks at.</summary>
    public const int Probes = 15;

    /// <summary>A cable prefab: a solver (with the master cable for a master prefab), its rope segment and the segment's connector.</summary>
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
            EngineHost.Set(cable, "cablePart", rope.GetComponent<ObiRope>());
            EngineHost.Set(cable, "initialAttachment", rope.GetComponent<ObiParticleAttachment>());
            EngineHost.Set(cable, "connectorObject", connector);
        });
        return solver;
    }

    /// <summary>A cable controller with its prefabs (a probe prefab carrying TProbe when given).</summary>
    public static T Controller<T, TMaster, TCable, TConnector>(Type probe) where T : Component where TMaster : MasterCable where TCable : Component where TConnector : Connector
    {
        var made = Scenery.Make<T>(typeof(T).Name);
        EngineHost.Set(made, "masterPrefab", Solver<TMaster, TCable, TConnector>("MasterCable", true));
        EngineHost.Set(made, "cablePrefab", Solver<TMaster, TCable, TConnector>("Cable", false));
        var prefab = Rig.Prefab<BoxCollider>("CableProbe");
        prefab.size = Vector3.one * 0.05f;
        prefab.gameObject.layer = Probes;
        if (probe != null) prefab.gameObject.AddComponent(probe);
        EngineHost.Set(made, "cableColliderPrefab", prefab.gameObject);
        return made;
    }

    public static WireCablesController Wire() => Controller<WireCablesController, WireMasterCable, WireConnectibleCable, WireConnector>(typeof(WireCableRemovalPoint));

    /// <summary>The player's cable remover: it looks at the probes and removes with the Cancel action, the key its prompt names.</summary>
    public static CableRemover Remover()
    {
        var remover = Rig.Player.AddComponent<CableRemover>();
        EngineHost.Set(remover, "removeAction", Rig.Reference("Cancel"));
        EngineHost.Set(remover, "layerMask", (LayerMask)(1 << Probes));
        EngineHost.Set(remover, "blockingLayerMask", (LayerMask)(1 << Rig.Blocking));
        return remover;
    }

    /// <summary>A small target on the tool layer (a spot, a connector point...), under the part it belongs to when given.</summary>
    public static T Spot<T>(string name, Vector3 position, params (string field, object value)[] fields) where T : Component => Under<T>(null, name, position, fields);

    public static T Under<T>(Component part, string name, Vector3 position, params (string field, object value)[] fields) where T : Component
    {
        T spot = Scenery.Make<T>(name, part ? part.transform : null, fields);
        spot.gameObject.layer = Rig.ToolTarget;
        spot.transform.position = position;
        spot.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        return spot;
    }

    /// <summary>A channel cut in the wall, tagged "Channel".</summary>
    public static ChannelElement Channel(Vector3 position, Vector3 size)
    {
        var channel = Rig.Solid<ChannelElement>("Channel", position, Rig.ToolTarget, size);
        channel.tag = "Channel";
        return channel;
    }

    /// <summary>A fuse of the fuse box (on when on is set) with its diode, and its cable spot.</summary>
    public static FuseSpot Fuse(Vector3 spot, bool on = false)
    {
        var diode = Scenery.Make<Diode>("Diode", null, ("onMaterial", EngineHost.CreateMaterial("On")), ("offMaterial", EngineHost.CreateMaterial("Off")));
        EngineHost.Set(diode, "diodeRenderer", diode.gameObject.AddComponent<MeshRenderer>());
        var fuse = Scenery.Make<Fuse>("Fuse", null, ("diode", diode), ("IsOnStartValue", !on));
        fuse.transform.position = spot + Vector3.forward;
        fuse.gameObject.layer = Rig.GeneralInteractable;
        return Spot<FuseSpot>("FuseSpot", spot, ("linkedFuse", fuse));
    }

    /// <summary>A pattress box with its fittings (socket, switch and double switch spots), state display and cable spot.</summary>
    public static PattresCableSpot Pattress(Vector3 spot)
    {
        var fittings = new Component[] { Scenery.Make<ItemDependantAssemblingSpot>("Socket", null, ("spotsToConsider", new HouseBuilder.Assembling.AssemblingSpot[0])),
            Scenery.Make<HouseBuilder.Assembling.AssemblingSpot>("Switch"), Scenery.Make<HouseBuilder.Assembling.AssemblingSpot>("DoubleSwitch") };
        var box = Scenery.Make<PattresCablesController>("PattressBox", null, ("stateSpots", new[] { States(Scenery.Make<SpotStateData>("State")) }),
            ("socketSpot", fittings[0]), ("switchSpot", fittings[1]), ("doubleSwitchSpot", fittings[2]));
        box.transform.position = spot + Vector3.forward;
        foreach (Component fitting in fittings) fitting.transform.SetParent(box.transform, false);
        return Under<PattresCableSpot>(box, "PattressSpot", spot);
    }

    /// <summary>A lamp with its cable controller, fitting spot and cable spot.</summary>
    public static DeviceCableSpot Device(Vector3 spot)
    {
        var lamp = Scenery.Make<Lamp>("Lamp", null, ("bulbSlots", new List<BulbSingleSpot>()));
        lamp.transform.position = spot + Vector3.forward;
        var cables = Scenery.Make<DeviceCablesController>("LampCables", lamp.transform, ("device", lamp), ("optionalDeviceAssemblingSpot", Scenery.Make<HouseBuilder.Assembling.AssemblingSpot>("LampFitting")));
        return Under<DeviceCableSpot>(cables, "LampSpot", spot);
    }

    /// <summary>An inverter with its cable fitting.</summary>
    public static Inverter Inverter(Vector3 position)
    {
        var inverter = Scenery.Make<Inverter>("Inverter", null, ("inverterCablesAssembling", Scenery.Make<HouseBuilder.Assembling.AssemblingSpot>("InverterCables")));
        inverter.transform.position = position;
        return inverter;
    }

    /// <summary>A cable roll of the given length in hand; used up at zero.</summary>
    public static T Roll<T>(string id, float length, params (string field, object value)[] fields) where T : UtilityItem
    {
        Item item = Rig.Item<T>(id, fields);
        item.removeWhenUsed = true;
        item.usingUnit = length;
        return (T)Rig.Hold(item, length);
    }

    /// <summary>Aims at the target (or point) and performs the action (Use) for a frame.</summary>
    public static void Use(Component target, string action = "Use") => Use(target.GetComponent<Collider>() is Collider c ? c.bounds.center : target.transform.position, action);

    public static void Use(Vector3 point, string action = "Use")
    {
        Rig.Aim(point);
        EngineHost.PerformAction(action);
        EngineHost.RunFrames(1);
    }

    /// <summary>Fills a state display with one sprite a state, named after it.</summary>
    public static SpotStateData States(SpotStateData display)
    {
        Type entry = typeof(SpotStateData).GetNestedType("StateData", BindingFlags.NonPublic);
        Array data = Array.CreateInstance(entry, 3);
        foreach (ConnectorState state in Enum.GetValues<ConnectorState>())
            data.SetValue(Activator.CreateInstance(entry, new Sprite { name = state.ToString() }, state), (int)state);
        EngineHost.Set(display, "stateDatas", data);
        if (EngineHost.Get<SpriteRenderer>(display, "statusSpriteRenderer") == null)
            EngineHost.Set(display, "statusSpriteRenderer", display.gameObject.AddComponent<SpriteRenderer>());
        return display;
    }

    public static string State(SpotStateData display) => EngineHost.Get<SpriteRenderer>(display, "statusSpriteRenderer").sprite?.name;

    /// <summary>The scene's tutorial manager and its views, with a one-page tip of each name.</summary>
    public static void Tips(params string[] names)
    {
        var list = ScriptableObject.CreateInstance<TutorialList>();
        list.elements = names.Select(n => (Tutorial)ScriptableObject.CreateInstance<TipTutorial>()).ToList();
        foreach (TipTutorial tip in list.elements)
        {
            tip.tutorialName = names[list.elements.IndexOf(tip)];
            tip.repeatable = true;
            tip.tutorialPages = new() { new TipTutorialPage { pageTranslationKey = tip.tutorialName } };
        }
        var fullScreen = Scenery.Make<FullScreenTutorialView>("FullScreen");
        EngineHost.Get<Canvas>(fullScreen, "canvas").enabled = false;
        Scenery.Make<TutorialManager>("Tutorials", null, ("tutorialList", list), ("tipTutorialView", Scenery.Make<TipTutorialView>("Tip")), ("fullScreenTutorialView", fullScreen));
    }

    /// <summary>The current quest, with these objectives (five of each required).</summary>
    public static Quest Quest(params QuestObjectiveType[] objectives)
    {
        var quest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = objectives.Select(o => new QuestObjective { objectiveType = o, requiredAmount = 5 }).ToList();
        quest.onObjectiveChanged = new(); quest.onOneStarCompleted = new(); quest.onTwoStarsCompleted = new(); quest.onQuestCompleted = new();
        return QuestManager.currentQuest = quest;
    }

    public static QuestObjective Objective(QuestObjectiveType type) => QuestManager.currentQuest.objectives.First(o => o.objectiveType == type);

    /// <summary>Gives the sounds clips, so playing them can be heard on the sound source.</summary>
    public static AudioSource Sounds(params Sound[] sounds)
    {
        var clips = EngineHost.Get<List<SoundClip>>(DependencyManager.audioManager, "soundClips");
        clips.AddRange(sounds.Select(s => new SoundClip { type = s, clip = EngineHost.CreateAudioClip(s.ToString(), 1f) }));
        return EngineHost.Get<AudioSource>(DependencyManager.audioManager, "soundSource");
    }
}
