/*
 * Base fixture for quest tests. The constructor builds the input actions and the Controls asset.
 * BootHouses registers a builder for every Scene value, starts the engine and swaps in a test
 * sound list. EnterHouse then loads the house scene, whose builder, Gameplay, creates the player
 * and the HUD views wired to those actions before running the House hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EssentialAssets.UI;
using HouseBuilder.Player;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using static DependencyManager;
using static Scenery;
using static UnityEngine.EngineHost;

/// <summary>
/// The start's first two scenes, and house scenes holding the player, crosshair, inventory, quest
/// HUD and panels, action prompt, tutorial manager and views, and what House adds.
/// </summary>
public abstract class QuestSceneTest : GameTest
{
    /// <summary>
    /// The actions are kept as fields so tests can Press them and bind views to them through Ref.
    /// </summary>
    protected readonly InputAction ToggleObjectives, NextPage, HidePage, NextTip, HideTip, ToggleTip;
    protected readonly InputActionAsset Controls;
    protected readonly TutorialList Tutorials = ScriptableObject.CreateInstance<TutorialList>();
    /// <summary>What else the house scenes hold.</summary>
    protected Action House;

    protected QuestSceneTest()
    {
        ToggleObjectives = CreateAction("ToggleObjectives", "<Keyboard>/tab");
        NextPage = CreateAction("NextPage", "<Keyboard>/enter");
        HidePage = CreateAction("HideTutorial", "<Keyboard>/escape");
        NextTip = CreateAction("NextTip", "<Keyboard>/t");
        HideTip = CreateAction("HideTip", "<Keyboard>/y");
        ToggleTip = CreateAction("ToggleTip", "<Keyboard>/h");
        // One Player map holds all the actions. Use has both a keyboard and a gamepad binding, and
        // Drop is found again by name for the inventory.
        Controls = CreateInputActions("Controls", CreateActionMap("Player", CreateAction("Use", "<Keyboard>/e", "<Gamepad>/buttonWest"), ToggleObjectives,
            NextPage, HidePage, NextTip, HideTip, ToggleTip, CreateAction("Drop", "<Keyboard>/g")));
    }

    protected void BootHouses()
    {
        // Initialization and MainMenu use the start builders, and every other Scene value builds
        // the gameplay scene.
        foreach (Scene s in Enum.GetValues(typeof(Scene)))
            RegisterScene(s.ToString(), s == Scene.Initialization ? StartScenes.BuildInitialization : s == Scene.MainMenu ? StartScenes.BuildMainMenu : Gameplay);
        Start();
        RunSeconds(0.2f);
        // Set after the start and a short run so the audio manager exists. The single short clip
        // lets SoundPlaying detect the objective-completed sound.
        Set(audioManager, "soundClips", new List<SoundClip> { new SoundClip { type = Sound.QuestObjectiveCompleted, clip = CreateAudioClip("Done", 0.01f) } });
    }

    protected static bool SoundPlaying => Get<AudioSource>(audioManager, "soundSource").isPlaying;

    protected static void Press(InputAction action)
    {
        PerformAction(action);
        // Two frames let the views react to the action.
        RunFrames(2);
    }

    protected static InputActionReference Ref(InputAction action) => CreateActionReference(action);

    /// <summary>
    /// Makes Star1 to Star3 as images under the parent.
    /// </summary>
    protected static List<Image> Stars(Component parent) => Enumerable.Range(1, 3).Select(i => Make<Image>("Star" + i, parent.transform)).ToList();

    protected static T Prefab<T>(string name) where T : Component
    {
        var holder = new GameObject("Prefabs");
        // The holder is inactive, so components made under it serve as templates without running;
        // each call makes a new holder.
        holder.SetActive(false);
        return Make<T>(name, holder.transform);
    }

    protected TutorialManager EnterHouse()
    {
        BootHouses();
        // Loads the house and waits 0.2 s so its scene is built and TutorialManager.Instance is
        // set.
        sceneLoader.LoadScene(Scene.EconomicHouse);
        RunSeconds(0.2f);
        return TutorialManager.Instance;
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
        // The Player tag and the Controls asset are set here, before the other objects are made.
        var player = new GameObject("Player", typeof(PlayerInput), typeof(PlayerInputBindingManager)) { tag = "Player" };
        player.GetComponent<PlayerInput>().actions = Controls;
        var crosshair = new GameObject("Crosshair", typeof(RectTransform), typeof(Crosshair));
        Make<Image>("Cross", crosshair.transform);
        // The inventory has one slot, which the tests read as Slots[0].
        Make<InventoryController>("Inventory", null, ("dropAction", Ref(FindAction("Drop"))),
            ("inventorySlots", new List<InventorySlot> { Make<InventorySlot>("Slot") }), ("itemUsingBar", Make<ItemUsingBar>("UsingBar")));
        Make<ActionPrompt>("ActionPrompt");

        var row = Prefab<QuestObjectiveEntry>("ObjectiveRow");
        row.stars = Stars(row);
        Make<QuestProgressBar>("QuestProgressBar", null, ("objectiveEntryPrefab", row), ("toggleActionReference", Ref(ToggleObjectives)),
            ("hidePosition", new Vector3(-400, 0)));
        var finish = Make<QuestFinishView>("QuestFinishView", null, ("canvasOverlay", Make<CanvasOverlay>("FinishCanvas")));
        finish.stars = Stars(finish);
        Make<QuestSummaryPanel>("QuestSummaryPanel", null, ("canvasOverlay", Make<CanvasOverlay>("SummaryCanvas")));

        var dot = Prefab<Image>("Dot");
        var full = Make<FullScreenTutorialView>("FullScreenTutorial", null, ("pageVideo", Make<VideoPlayer>("Video")), ("dotPrefab", dot),
            ("nextPageActionReference", Ref(NextPage)), ("hideTutorialActionReference", Ref(HidePage)));
        var tip = Make<TipTutorialView>("TipTutorial", null, ("dotPrefab", dot), ("nextPageActionReference", Ref(NextTip)), ("hideTutorialActionReference", Ref(HideTip)));
        // The full-screen tutorial starts hidden, with both its canvas and its object off.
        Get<Canvas>(full, "canvas").enabled = false;
        full.gameObject.SetActive(false);
        tip.gameObject.SetActive(false);
        Make<TutorialManager>("TutorialManager", null, ("tutorialList", Tutorials), ("fullScreenTutorialView", full), ("tipTutorialView", tip),
            ("connectionTipView", Make<ConnectionTipView>("ConnectionTip", null, ("showHideTutorialActionReference", Ref(ToggleTip)))));
        // Runs last, so anything House adds can find the player and HUD objects already in place.
        House?.Invoke();
    }
}
