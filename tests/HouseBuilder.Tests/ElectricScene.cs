using System.Linq;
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
        Scenery.Make<TutorialManager>("TutorialManager", null, ("tutorialList", list),
            ("tipTutorialView", Scenery.Make<TipTutorialView>("TipTutorial", null, ("dotPrefab", Rig.Prefab<Image>("Dot")))),
            ("fullScreenTutorialView", Scenery.Make<FullScreenTutorialView>("FullScreenTutorial")));
    }

    /// <summary>The tutorial shown now, or null.</summary>
    public static string Tip => TutorialManager.currentTutorial?.tutorialName;

    public static DiggingController Digging() => Scenery.Make<DiggingController>("DiggingController", null,
        ("terrain", new GameObject("Terrain").AddComponent<Terrain>()), ("originalTerrainData", new TerrainData()));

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
