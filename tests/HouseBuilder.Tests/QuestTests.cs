/*
 * Tests for the quest flow, run through the static game managers and a simulated engine clock.
 * They cover starting a quest from the board or directly, counting objectives toward star levels,
 * the HUD progress bar, the finish and summary panels, and tool prompts. Quest progress and stats
 * carry over between steps through QuestManager.currentQuest and PlayerPrefs, so each test first
 * sets the saved values it depends on. The helpers below start the test quest, drive every
 * objective of one level to completion, and report whether a panel's overlay canvas is shown.
 */
using System;
using System.Linq;
using HouseBuilder.Assembling;
using EssentialAssets.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static DependencyManager;
using static QuestObjectiveLevel;
using static QuestObjectiveType;
using static Scenery;
using static UnityEngine.EngineHost;

public class QuestTests : QuestSceneTest
{
    /// <summary>
    /// Starts the test quest and runs 5.1 seconds, just past the point where the second test sees
    /// the scene load finish. It returns currentQuest, which stays null if the start was refused.
    /// </summary>
    private static Quest PlayTestQuest()
    {
        questManager.StartQuest(questManager.testQuest);
        RunSeconds(5.1f);
        return QuestManager.currentQuest;
    }

    /// <summary>Every objective of that level done, as the gameplay counts them.</summary>
    private static void Reach(QuestObjectiveLevel level)
    {
        // Increments by type one step at a time until the objective reports completion, so the
        // gameplay side effects of each step run. Objectives already complete are skipped.
        foreach (QuestObjective o in QuestManager.currentQuest.objectives.Where(o => o.objectiveLevel == level))
            while (!o.IsCompleted) questManager.IncrementCurrentQuestObjective(o.objectiveType);
    }

    /// <summary>
    /// Reads the owner's "canvasOverlay" field by name, then that overlay's "canvas" field, and
    /// reports whether the canvas is enabled.
    /// </summary>
    private static bool Open(Component owner) => Get<Canvas>(Get<CanvasOverlay>(owner, "canvasOverlay"), "canvas").enabled;

    [Fact]
    public void BoardShowsLocksAndStarsAndDetailsStartTheQuest()
    {
        // Two saved stars on the first quest unlock Second, which is built with it as
        // prerequisite. Third depends on Second, which has no stars, so Third stays locked.
        PlayerPrefs.SetInt("Quest_TestQuest_Passed", 2);
        QuestList list = Resources.Load<QuestList>("QuestList");
        Quest second = NewQuest("Second", list.elements[0]), third = NewQuest("Third", second);
        second.moneyForItems = 300;
        second.neededItems.Add(new QuestNeededItem { item = ScriptableObject.CreateInstance<Item>(), count = 2 });
        // The "Item_" prefix is dropped in the details text, which lists this item as "• Hammer
        // x2".
        second.neededItems[0].item.name = "Item_Hammer";
        list.elements.AddRange(new[] { second, third });
        // Booting happens after the list is extended, so the board builds views for all three
        // quests.
        BootHouses();
        var entry = Prefab<QuestEntry>("QuestEntry");
        entry.entry = Make<InteractiveButton>("Button", entry.transform);
        entry.stars = Stars(entry);
        var board = Make<QuestListView>("QuestBoard", null, ("collection", list), ("viewPrefab", entry));
        var details = Make<QuestDetailsPanel>("QuestDetails");
        details.stars = Stars(details);
        details.Hide();
        RunFrames(1);

        var entries = Get<Transform>(board, "viewsParent").GetComponentsInChildren<QuestEntry>();
        Assert.All(entries, e => Assert.Equal("Site inspector Test house", e.authorName.text + " " + e.messageTitle.text));
        // Expected (locked, stars shown) per entry: first is open with stars, Second is open
        // without stars, Third is locked.
        Assert.Equal(new[] { (false, true), (false, false), (true, false) }, entries.Select(e => (e.lockedLayer.activeSelf, e.starsParent.activeSelf)));
        // Two saved stars light the first two of three stars white and leave the third black.
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, entries[0].stars.Select(s => s.color));

        Click(entries[1].entry.GetComponent<Button>());
        RunSeconds(0.3f);
        // Second has no saved stars, so the details panel hides its stars row.
        Assert.True(details.gameObject.activeSelf && !details.starsParent.activeSelf);
        Assert.Equal(("Money for items: 300 <sprite name=\"CoinIcon\">", "• Hammer x2\n"), (details.moneyForItems.text, details.neededItems.text));
        // Starting from the details panel hides the panel. Second becomes current because its
        // prerequisite has stars.
        details.StartQuest();
        Assert.False(details.gameObject.activeSelf);
        Assert.Same(second, QuestManager.currentQuest);
    }

    [Fact]
    public void StartNeedsAStarOnThePrerequisiteResetsAndLoadsTheScene()
    {
        BootHouses();
        Quest test = questManager.testQuest, next = NewQuest("Next", test,
            new QuestObjective { objectiveType = OutletInstallation, currentAmount = 3, requiredAmount = 4 },
            new QuestObjective { objectiveType = PaintUsing, requiredAmount = 4 });
        next.moneyForItems = 200;
        // Runs when the house scene loads and places one activator for Next and one for the test
        // quest.
        House = () =>
        {
            Make<QuestSceneActivator>("Mine", null, ("quest", next));
            Make<QuestSceneActivator>("Other", null, ("quest", test));
        };

        questManager.StartQuest(next);
        // The start is refused while the prerequisite test quest has no pass stars, so no quest
        // becomes current.
        Assert.Null(QuestManager.currentQuest);

        test.passStars = 1;
        // A bulb counted before the start shows that starting resets the stats to 0.
        statsManager.AddBulbScrewed();
        questManager.StartQuest(next);
        Assert.Same(next, QuestManager.currentQuest);
        // Starting resets every objective's current amount to 0. The assertion also expects
        // PaintUsing's required amount to become 0.
        Assert.Equal(new[] { (0, 4), (0, 0) }, next.objectives.Select(o => (o.currentAmount, o.requiredAmount)));
        // Money is set to exactly moneyForItems (200), and the gameplay tutorial is marked as
        // passed.
        Assert.Equal((0, 200L, true), (statsManager.GetBulbsScrewed(), moneyManager.Money, TutorialManager.gameplayTutorialPassed));
        RunSeconds(4.9f);
        Assert.True(Loading);
        RunSeconds(0.2f);
        Assert.Equal(("EconomicHouse", false), (ActiveSceneName, Loading));
        // Only the activator whose quest is the current one shows its first child.
        Assert.Equal((true, false), (GameObject.Find("Mine").transform.GetChild(0).gameObject.activeSelf, GameObject.Find("Other").transform.GetChild(0).gameObject.activeSelf));
    }

    [Fact]
    public void ObjectivesCountToTheirShareAndEachLevelSavesItsStars()
    {
        BootHouses();
        Quest test = PlayTestQuest();
        // With acceptablePercentage at 50, this objective ends at a current amount of 1 once all
        // levels are reached.
        test.objectives[5].acceptablePercentage = 50;
        long money = moneyManager.Money;

        questManager.IncrementCurrentQuestObjective(Default);
        // One increment and then two decrements leave the outlet count at 0, not -1, and play no
        // sound.
        questManager.IncrementCurrentQuestObjective(OutletInstallation);
        questManager.DecrementCurrentQuestObjective(OutletInstallation);
        questManager.DecrementCurrentQuestObjective(OutletInstallation);
        Assert.Equal((0, false), (test.objectives[2].currentAmount, SoundPlaying));
        // The second increment does not raise the count past 1. Completing the objective pays 100
        // once and plays a sound, but gives no star yet.
        questManager.IncrementCurrentQuestObjective(FuseBoxInstallation);
        questManager.IncrementCurrentQuestObjective(FuseBoxInstallation);
        Assert.Equal((1, money + 100, true, 0), (test.objectives[0].currentAmount, moneyManager.Money, SoundPlaying, test.passStars));
        // Undoing and redoing a completed objective does not pay again.
        questManager.DecrementCurrentQuestObjective(FuseBoxInstallation);
        questManager.IncrementCurrentQuestObjective(FuseBoxInstallation);
        Assert.Equal(money + 100, moneyManager.Money);

        // Reaching each level in enum order saves 1, 2 and then 3 stars under the quest's key.
        Assert.Equal(new[] { 1, 2, 3 }, Enum.GetValues<QuestObjectiveLevel>().Select(level => { Reach(level); return PlayerPrefs.GetInt("Quest_TestQuest_Passed"); }));
        Assert.Equal(1, test.objectives[5].currentAmount);
    }

    [Fact]
    public void HudListsWhatIsLeftFillsItsBarAndSlidesByItsAction()
    {
        BootHouses();
        sceneLoader.LoadScene(Scene.ModernHouse);
        RunSeconds(0.2f);
        // The search includes inactive objects. Without a current quest, the scene's progress bar
        // is inactive.
        var gone = Object.FindObjectOfType<QuestProgressBar>(true);
        Assert.False(gone.gameObject.activeSelf);

        PlayTestQuest();
        var hud = Object.FindObjectOfType<QuestProgressBar>();
        var rows = Get<Transform>(hud, "objectivesParent");
        var row = rows.GetChild(2).GetComponent<QuestObjectiveEntry>();
        // Six objective rows are shown, and row 2 reads its progress as "0/2".
        Assert.Equal((6, "0/2 Outlets installed"), (rows.childCount, row.entryText.text));
        Reach(OneStar);
        RunSeconds(0.5f);
        // After the one-star level, its completed rows are gone (6 to 4 rows) and the bar is at a
        // third, shown as "33%". The value is rounded to four decimals so the float comparison is
        // exact.
        Assert.Equal((4, 0.3333f, "33%"), (rows.childCount, Mathf.Round(Get<Slider>(hud, "progressBar").value * 1e4f) / 1e4f,
            Get<TMP_Text>(hud, "progressText").text));

        var panel = Get<RectTransform>(hud, "objectivePanel");
        // The toggle slides the objective panel out to x = -400, and a second toggle brings it
        // back to 0.
        PerformAction(ToggleObjectives);
        RunSeconds(0.8f);
        Assert.Equal((false, true, new Vector2(-400, 0)), (hud.IsActive, gone.IsActive, panel.anchoredPosition));
        PerformAction(ToggleObjectives);
        RunSeconds(0.6f);
        Assert.Equal((true, Vector2.zero), (hud.IsActive, panel.anchoredPosition));
    }

    [Fact]
    public void OneOrTwoStarsOpenThePanelToContinueOrFinish()
    {
        BootHouses();
        PlayTestQuest();
        var finish = Object.FindObjectOfType<QuestFinishView>();
        var inventory = InventoryController.Instance;
        Assert.False(Open(finish));

        Reach(OneStar);
        // Reaching one star opens the finish panel with the one-star image, hides the inventory
        // and unlocks the cursor.
        Assert.Equal((true, true, false, false, CursorLockMode.None), (Open(finish), finish.oneStarImage.gameObject.activeSelf,
            finish.twoStarsImage.gameObject.activeSelf, inventory.gameObject.activeSelf, Cursor.lockState));
        Assert.Equal(new[] { Color.white, Color.black, Color.black }, finish.stars.Select(s => s.color));
        // Continuing closes the panel, restores the inventory and locks the cursor again.
        finish.HandleContinue();
        Assert.Equal((false, true, true, CursorLockMode.Locked), (Open(finish), inventory.gameObject.activeSelf, inventory.IsActive, Cursor.lockState));

        Reach(TwoStars);
        Assert.True(Open(finish) && finish.twoStarsImage.gameObject.activeSelf);
        RunSeconds(1f);
        // Finishing after two stars saves 2 stars and a positive completion time, then loads the
        // main menu within 0.2 seconds.
        finish.HandleFinish();
        Assert.Equal(2, PlayerPrefs.GetInt("Quest_TestQuest_Passed"));
        Assert.True(statsManager.GetCompletionTime() > TimeSpan.Zero);
        RunSeconds(0.2f);
        Assert.Equal("MainMenu", ActiveSceneName);
    }

    [Fact]
    public void ThreeStarsPayAndCountUpTheSummaryThenRestartOrLeave()
    {
        // A saved total of 5 bulbs plus the 2 counted here should be saved as 7.
        PlayerPrefs.SetInt("TotalBulbsScrewed", 5);
        BootHouses();
        Quest test = PlayTestQuest();
        statsManager.AddBulbScrewed();
        statsManager.AddBulbScrewed();
        statsManager.AddCableLength(3.5f);
        // Moving the start time back 65 seconds makes the completion time read 1 minute plus some
        // seconds.
        questManager.questStartTime -= TimeSpan.FromSeconds(65);
        long money = moneyManager.Money;
        foreach (QuestObjectiveLevel level in Enum.GetValues<QuestObjectiveLevel>()) Reach(level);
        // Reaching every level pays 600 in objective money on top of the quest reward.
        Assert.Equal(money + 600 + test.reward, moneyManager.Money);

        var summary = Object.FindObjectOfType<QuestSummaryPanel>();
        string Stat(string field) => Get<TMP_Text>(summary, field).text;
        Assert.True(Open(summary) && !Get<GameObject>(summary, "gameplayCanvases").activeSelf);
        RunSeconds(1f);
        // After one second the bulb counter is still counting up and shows 1 of the final 2.
        Assert.Equal("Bulbs screwed in: <color=yellow>1</color>", Stat("bulbsScrewedText"));
        RunSeconds(1.1f);
        TimeSpan time = statsManager.GetCompletionTime();
        Assert.Equal((1, $"Completion time: 1 minutes {time.Seconds} seconds"), (time.Minutes, Stat("completionTimeText")));
        Assert.Equal(new[] { "Cable laid: <color=yellow>3.50 meters</color>", "Bulbs screwed in: <color=yellow>2</color>",
            "Fuses used: <color=yellow>0</color>", "Channels cut: <color=yellow>0</color>", "Items purchased: <color=yellow>0</color>", "Screws driven: <color=yellow>0</color>" },
            new[] { "cableLengthText", "bulbsScrewedText", "fusesUsedText", "groovesMadeText", "itemsPurchasedText", "screwsScrewedText" }.Select(Stat));
        Assert.Equal((7, 3.5f), (PlayerPrefs.GetInt("TotalBulbsScrewed"), PlayerPrefs.GetFloat("TotalCableLength")));

        // Restarting adds moneyForItems again, and so does starting test mode from the menu.
        summary.RestartQuest();
        Assert.Equal(money + 600 + test.reward + test.moneyForItems, moneyManager.Money);
        RunSeconds(5.1f);
        // The restart reloads the scene, so the summary panel is searched for again after 5.1
        // seconds.
        Object.FindObjectOfType<QuestSummaryPanel>().ReturnToMenu();
        Assert.Null(QuestManager.currentQuest);
        RunSeconds(0.2f);
        Assert.Equal("MainMenu", ActiveSceneName);
        Object.FindObjectOfType<MainMenuController>().StartTestMode();
        Assert.Equal(money + 600 + test.reward + 2 * test.moneyForItems, moneyManager.Money);
        RunSeconds(5.1f);
        Assert.Equal("TestHouse", ActiveSceneName);
    }

    /// <summary>
    /// Checks the preview's tool prompt: red "No suitable tool in hand" with an empty hand (unless
    /// anyItem), then "Press E to use" in white once an item whose held prefab carries TItem is
    /// selected.
    /// </summary>
    private static void Check<TPreview, TItem>(bool anyItem = false) where TPreview : Component, IToolAction where TItem : UtilityItem
    {
        IToolAction preview = new GameObject("Preview", typeof(TPreview)).GetComponent<TPreview>();
        Assert.Equal(anyItem ? ("Press E to use", Color.white) : ("No suitable tool in hand", Color.red), (preview.GetToolPrompt(), ActionPrompt.actionColor));
        var item = ScriptableObject.CreateInstance<Item>();
        item.holdingItemPrefab = Prefab<TItem>("Held");
        item.holdingItemPrefab.item = item;
        // The inventory is cleared at the end, so on each call the item goes to the first slot and
        // Alpha1 selects it.
        InventoryController.Instance.AddItemToSlot(item);
        PressKey(KeyCode.Alpha1);
        RunFrames(1);
        Assert.Equal(("Press E to use", Color.white), (preview.GetToolPrompt(), ActionPrompt.actionColor));
        InventoryController.Instance.ClearInventory();
    }

    [Fact]
    public void PreviewsPromptUseForTheirHeldItemActionPromptShowsItsRowsAndConnectionTipItsPicture()
    {
        EnterHouse();
        Check<Ceiling3BulbLampQuestPreview, CeilingLamp3BulbsItem>();
        Check<EnergyStorageQuestPreview, EnergyStorageItem>();
        Check<FuseBoxQuestPreview, FuseBoxItem>();
        Check<InverterQuestPreview, InverterItem>();
        Check<WallSingleLampQuestPreview, WallSingleLampItem>();
        // The general electric component preview shows the use prompt even before an item is held.
        Check<ElectricComponentQuestPreview, FuseBoxItem>(true);

        var prompt = Object.FindObjectOfType<ActionPrompt>();
        bool Shown(string row) => Get<GameObject>(prompt, row + "Background").activeSelf;
        prompt.SetInteractionPrompt("a");
        prompt.SetActionPrompt("b");
        prompt.SetGeneralInteractionPrompt("c");
        prompt.SetRemovalPrompt("d");
        // Setting an empty action text keeps the earlier "b".
        prompt.SetActionPrompt("");
        Assert.Equal(("b", Color.yellow), (Get<TMP_Text>(prompt, "actionPrompt").text, Get<TMP_Text>(prompt, "removalPrompt").color));
        Assert.True(Shown("interaction") && Shown("action") && Shown("generalInteraction") && Shown("removal"));
        prompt.ResetInteractionPrompt();
        prompt.ResetActionPrompt();
        prompt.ResetGeneralInteractionPrompt();
        // With the removal row still set, the prompt holder stays visible after the other three
        // rows are reset.
        Assert.Equal(("", false, true), (Get<TMP_Text>(prompt, "actionPrompt").text, Shown("action"), Get<GameObject>(prompt, "promptHolder").activeSelf));
        prompt.ResetRemovalnPrompt();
        Assert.False(Get<GameObject>(prompt, "promptHolder").activeSelf || Shown("removal"));

        ConnectionTipView tip = TutorialManager.Instance.connectionTipView;
        var data = ScriptableObject.CreateInstance<AssemblingData>();
        // A fresh sprite lets the test compare the shown image with the one passed in.
        data.assemblingInstruction = new Sprite();
        tip.PrepareConnectionTip(data);
        Assert.Equal((true, data.assemblingInstruction), (tip.IsActive, Get<Image>(tip, "connectionImage").sprite));
        Press(ToggleTip);
        Assert.False(tip.IsActive);
        Press(ToggleTip);
        Assert.True(tip.IsActive);
        // With hints turned off, preparing a tip no longer opens it.
        settingsManager.ShowHints = false;
        tip.PrepareConnectionTip(data);
        Assert.False(tip.IsActive);
    }
}
