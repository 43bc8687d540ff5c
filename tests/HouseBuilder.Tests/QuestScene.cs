using System;
using System.Collections.Generic;
using System.Linq;
using EssentialAssets.UI;
using HouseBuilder.Player;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The quest and tutorial tests' game: the start's first two scenes, and house scenes that hold
/// what a gameplay scene holds for them (the player with its input, crosshair, inventory, objectives
/// HUD, finish and summary panels, action prompt, tutorial manager and its views), plus House.
/// </summary>
public abstract class QuestSceneTest : GameTest
{
    protected readonly InputAction Use, ToggleObjectives, NextPage, HidePage;
    protected readonly InputActionAsset Controls;
    protected readonly TutorialList Tutorials = ScriptableObject.CreateInstance<TutorialList>();
    protected readonly AudioClip ObjectiveSound = EngineHost.CreateAudioClip("Objective", 0.01f);
    /// <summary>What else the house scenes hold.</summary>
    protected Action House;

    protected QuestSceneTest()
    {
        Use = EngineHost.CreateAction("Use", "<Keyboard>/e", "<Gamepad>/buttonWest");
        ToggleObjectives = EngineHost.CreateAction("ToggleObjectives", "<Keyboard>/tab");
        NextPage = EngineHost.CreateAction("NextPage", "<Keyboard>/enter");
        HidePage = EngineHost.CreateAction("HideTutorial", "<Keyboard>/escape");
        Controls = EngineHost.CreateInputActions("Controls", EngineHost.CreateActionMap("Player", Use, ToggleObjectives, NextPage, HidePage,
            EngineHost.CreateAction("Drop", "<Keyboard>/g")));
        Tutorials.elements = new List<Tutorial>();
    }

    /// <summary>Boots to the menu; the house scenes hold the gameplay objects.</summary>
    protected void BootHouses()
    {
        foreach (Scene s in Enum.GetValues(typeof(Scene)))
            EngineHost.RegisterScene(s.ToString(), s == Scene.Initialization ? StartScenes.BuildInitialization : s == Scene.MainMenu ? StartScenes.BuildMainMenu : Gameplay);
        EngineHost.Start();
        EngineHost.RunSeconds(0.2f);
        EngineHost.Set(DependencyManager.audioManager, "soundClips", new List<SoundClip> { new SoundClip { type = Sound.QuestObjectiveCompleted, clip = ObjectiveSound } });
    }

    protected static bool SoundPlaying => EngineHost.Get<AudioSource>(DependencyManager.audioManager, "soundSource").isPlaying;

    protected static InputActionReference Ref(InputAction action) => EngineHost.CreateActionReference(action);

    protected static List<Image> Stars(Component parent) => Enumerable.Range(1, 3).Select(i => Scenery.Make<Image>("Star" + i, parent.transform)).ToList();

    protected static T Prefab<T>(string name, params (string, object)[] fields) where T : Component
    {
        var holder = GameObject.Find("Prefabs") ?? new GameObject("Prefabs");
        holder.SetActive(false);
        return Scenery.Make<T>(name, holder.transform, fields);
    }

    protected static Quest NewQuest(string name, Quest after, params QuestObjective[] objectives)
    {
        var quest = ScriptableObject.CreateInstance<Quest>();
        (quest.questName, quest.scene, quest.availableAfter, quest.objectives) = (name, Scene.EconomicHouse, after, objectives.ToList());
        (quest.author, quest.messageTitleKey, quest.messageKey) = ("Quest_Test_Author", "Quest_Test_MessageTitle", "Quest_Test_Message");
        return quest;
    }

    private void Gameplay()
    {
        var player = new GameObject("Player", typeof(PlayerInput), typeof(PlayerInputBindingManager)) { tag = "Player" };
        EngineHost.Set(player.GetComponent<PlayerInput>(), "m_Actions", Controls);
        var crosshair = new GameObject("Crosshair", typeof(RectTransform), typeof(Crosshair));
        Scenery.Make<Image>("Cross", crosshair.transform);
        Scenery.Make<InventoryController>("Inventory", null, ("dropAction", Ref(EngineHost.FindAction("Drop"))),
            ("inventorySlots", new List<InventorySlot> { Scenery.Make<InventorySlot>("Slot") }), ("itemUsingBar", Scenery.Make<ItemUsingBar>("UsingBar")));
        Scenery.Make<ActionPrompt>("ActionPrompt");

        var row = Prefab<QuestObjectiveEntry>("ObjectiveRow");
        row.stars = Stars(row);
        Scenery.Make<QuestProgressBar>("QuestProgressBar", null, ("objectiveEntryPrefab", row), ("toggleActionReference", Ref(ToggleObjectives)),
            ("hidePosition", new Vector3(-400, 0)));
        var finish = Scenery.Make<QuestFinishView>("QuestFinishView", null, ("canvasOverlay", Scenery.Make<CanvasOverlay>("FinishCanvas")));
        finish.stars = Stars(finish);
        Scenery.Make<QuestSummaryPanel>("QuestSummaryPanel", null, ("canvasOverlay", Scenery.Make<CanvasOverlay>("SummaryCanvas")));

        var dot = Prefab<Image>("Dot");
        var full = Scenery.Make<FullScreenTutorialView>("FullScreenTutorial", null, ("pageVideo", Scenery.Make<VideoPlayer>("Video")), ("dotPrefab", dot),
            ("nextPageActionReference", Ref(NextPage)), ("hideTutorialActionReference", Ref(HidePage)));
        var tip = Scenery.Make<TipTutorialView>("TipTutorial", null, ("dotPrefab", dot), ("nextPageActionReference", Ref(NextPage)), ("hideTutorialActionReference", Ref(HidePage)));
        EngineHost.Get<Canvas>(full, "canvas").enabled = false;
        full.gameObject.SetActive(false);
        tip.gameObject.SetActive(false);
        Scenery.Make<TutorialManager>("TutorialManager", null, ("tutorialList", Tutorials), ("fullScreenTutorialView", full), ("tipTutorialView", tip),
            ("connectionTipView", Scenery.Make<ConnectionTipView>("ConnectionTip", null, ("hidePosition", new Vector3(400, 0)))));
        House?.Invoke();
    }
}
