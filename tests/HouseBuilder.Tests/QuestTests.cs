using System.Linq;
using EssentialAssets.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests : QuestSceneTest
{
    private static readonly QuestObjectiveLevel[] Levels = { QuestObjectiveLevel.OneStar, QuestObjectiveLevel.TwoStars, QuestObjectiveLevel.ThreeStars };

    private static Quest PlayTestQuest()
    {
        DependencyManager.questManager.StartQuest(DependencyManager.questManager.testQuest);
        EngineHost.RunSeconds(5.1f);
        return QuestManager.currentQuest;
    }

    /// <summary>Every objective of that level done, as the gameplay counts them.</summary>
    private static void Reach(QuestObjectiveLevel level)
    {
        foreach (QuestObjective o in QuestManager.currentQuest.objectives.Where(o => o.objectiveLevel == level))
            while (!o.IsCompleted) DependencyManager.questManager.IncrementCurrentQuestObjective(o.objectiveType);
    }

    private static bool Open(Component overlayOwner) => EngineHost.Get<Canvas>(EngineHost.Get<CanvasOverlay>(overlayOwner, "canvasOverlay"), "canvas").enabled;

    [Fact]
    public void BoardListsQuestsWithLocksAndStarsAndItsDetailsStartTheQuest()
    {
        PlayerPrefs.SetInt("Quest_TestQuest_Passed", 2);
        QuestList list = Resources.Load<QuestList>("QuestList");
        Quest second = NewQuest("Second", list.elements[0]), third = NewQuest("Third", second);
        second.moneyForItems = 300;
        second.neededItems.Add(new QuestNeededItem { item = ScriptableObject.CreateInstance<Item>(), count = 2 });
        second.neededItems[0].item.name = "Item_Hammer";
        list.elements.AddRange(new[] { second, third });
        BootHouses();
        var entry = Prefab<QuestEntry>("QuestEntry");
        entry.entry = Scenery.Make<InteractiveButton>("Button", entry.transform);
        entry.stars = Stars(entry);
        var board = Scenery.Make<QuestListView>("QuestBoard", null, ("collection", list), ("viewPrefab", entry));
        var details = Scenery.Make<QuestDetailsPanel>("QuestDetails");
        details.stars = Stars(details);
        details.Hide();
        EngineHost.RunFrames(1);

        var entries = EngineHost.Get<Transform>(board, "viewsParent").GetComponentsInChildren<QuestEntry>();
        Assert.Equal(new[] { ("Site inspector", "Test house", false, true), ("Site inspector", "Test house", false, false), ("Site inspector", "Test house", true, false) },
            entries.Select(e => (e.authorName.text, e.messageTitle.text, e.lockedLayer.activeSelf, e.starsParent.activeSelf)));
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, entries[0].stars.Select(s => s.color));

        Assert.True(EngineHost.Click(entries[1].entry.GetComponent<Button>()));
        EngineHost.RunSeconds(0.3f);
        Assert.True(details.gameObject.activeSelf && !details.starsParent.activeSelf);
        Assert.Equal(("Money for items: 300 <sprite name=\"CoinIcon\">", "• Hammer x2\n"), (details.moneyForItems.text, details.neededItems.text));
        details.StartQuest();
        Assert.False(details.gameObject.activeSelf);
        Assert.Same(second, QuestManager.currentQuest);
    }

    [Fact]
    public void StartingAQuestNeedsAStarOnItsPrerequisiteThenResetsAndLoadsItsSceneWithOnlyItsElements()
    {
        BootHouses();
        Quest test = DependencyManager.questManager.testQuest, next = NewQuest("Next", test,
            new QuestObjective { objectiveType = QuestObjectiveType.OutletInstallation, currentAmount = 3, requiredAmount = 4 },
            new QuestObjective { objectiveType = QuestObjectiveType.PaintUsing, requiredAmount = 4 });
        next.moneyForItems = 200;
        House = () =>
        {
            Scenery.Make<QuestSceneActivator>("Mine", null, ("quest", next));
            Scenery.Make<QuestSceneActivator>("Other", null, ("quest", test));
        };

        DependencyManager.questManager.StartQuest(next);
        Assert.Null(QuestManager.currentQuest);
        Assert.Contains(EngineHost.Log, l => l.message == "To play this Quest you need to finish 'TestQuest' quest first");

        test.passStars = 1;
        DependencyManager.statsManager.AddBulbScrewed();
        DependencyManager.questManager.StartQuest(next);
        Assert.Same(next, QuestManager.currentQuest);
        Assert.Equal(new[] { (0, 4), (0, 0) }, next.objectives.Select(o => (o.currentAmount, o.requiredAmount)));
        Assert.Equal((0, 200L, true), (DependencyManager.statsManager.GetBulbsScrewed(), DependencyManager.moneyManager.Money, TutorialManager.gameplayTutorialPassed));
        EngineHost.RunSeconds(4.9f);
        Assert.True(Loading);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(("EconomicHouse", false), (EngineHost.ActiveSceneName, Loading));
        Assert.True(GameObject.Find("Mine").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(GameObject.Find("Other").transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void ObjectivesCountToTheirShareAndEachLevelSavesItsStars()
    {
        BootHouses();
        QuestManager quests = DependencyManager.questManager;
        quests.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        Assert.Contains(EngineHost.Log, l => l.type == LogType.Warning && l.message == "No quest is currently active.");
        Quest test = PlayTestQuest();
        test.objectives[5].acceptablePercentage = 50;
        long money = DependencyManager.moneyManager.Money;

        quests.IncrementCurrentQuestObjective(QuestObjectiveType.Default);
        quests.IncrementCurrentQuestObjective(QuestObjectiveType.OutletInstallation);
        quests.DecrementCurrentQuestObjective(QuestObjectiveType.OutletInstallation);
        quests.DecrementCurrentQuestObjective(QuestObjectiveType.OutletInstallation);
        Assert.Equal((0, false), (test.objectives[2].currentAmount, SoundPlaying));
        quests.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        quests.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        Assert.Equal((1, money + 100, true, 0), (test.objectives[0].currentAmount, DependencyManager.moneyManager.Money, SoundPlaying, test.passStars));

        var saved = Levels.Select(level =>
        {
            Reach(level);
            return PlayerPrefs.GetInt("Quest_TestQuest_Passed");
        }).ToList();
        Assert.Equal(new[] { 1, 2, 3 }, saved);
        Assert.Equal(1, test.objectives[5].currentAmount);
    }

    [Fact]
    public void ObjectivesHudListsWhatIsLeftFillsItsBarAndSlidesByItsAction()
    {
        BootHouses();
        DependencyManager.sceneLoader.LoadScene(Scene.ModernHouse);
        EngineHost.RunSeconds(0.2f);
        Assert.False(Object.FindObjectOfType<QuestProgressBar>(true).gameObject.activeSelf);

        PlayTestQuest();
        var hud = Object.FindObjectOfType<QuestProgressBar>();
        var rows = EngineHost.Get<Transform>(hud, "objectivesParent");
        var row = rows.GetChild(2).GetComponent<QuestObjectiveEntry>();
        Assert.Equal((6, "0/2 Outlets installed"), (rows.childCount, row.entryText.text));
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, row.stars.Select(s => s.color));
        Reach(QuestObjectiveLevel.OneStar);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal((4, 0.3333f, "33%"), (rows.childCount, Mathf.Round(EngineHost.Get<Slider>(hud, "progressBar").value * 1e4f) / 1e4f,
            EngineHost.Get<TMPro.TMP_Text>(hud, "progressText").text));

        var panel = EngineHost.Get<RectTransform>(hud, "objectivePanel");
        EngineHost.PerformAction(ToggleObjectives);
        EngineHost.RunSeconds(0.8f);
        Assert.Equal((false, new Vector2(-400, 0)), (hud.IsActive, panel.anchoredPosition));
        EngineHost.PerformAction(ToggleObjectives);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal((true, Vector2.zero), (hud.IsActive, panel.anchoredPosition));
    }

    [Fact]
    public void OneOrTwoStarsOpenTheFinishPanelWhereContinueGoesBackAndFinishSavesAndLeaves()
    {
        BootHouses();
        PlayTestQuest();
        var finish = Object.FindObjectOfType<QuestFinishView>();
        var inventory = Object.FindObjectOfType<InventoryController>();
        Assert.False(Open(finish));

        Reach(QuestObjectiveLevel.OneStar);
        Assert.Equal((true, true, false, false, CursorLockMode.None), (Open(finish), finish.oneStarImage.gameObject.activeSelf,
            finish.twoStarsImage.gameObject.activeSelf, inventory.gameObject.activeSelf, Cursor.lockState));
        Assert.Equal(new[] { Color.white, Color.black, Color.black }, finish.stars.Select(s => s.color));
        finish.HandleContinue();
        Assert.Equal((false, true, true, CursorLockMode.Locked), (Open(finish), inventory.gameObject.activeSelf, inventory.IsActive, Cursor.lockState));

        Reach(QuestObjectiveLevel.TwoStars);
        Assert.True(Open(finish) && finish.twoStarsImage.gameObject.activeSelf);
        EngineHost.RunSeconds(1f);
        finish.HandleFinish();
        Assert.Equal(2, PlayerPrefs.GetInt("Quest_TestQuest_Passed"));
        Assert.True(DependencyManager.statsManager.GetCompletionTime() > System.TimeSpan.Zero);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
    }

    [Fact]
    public void ThreeStarsPayTheRewardCountUpTheSummarySaveTheTotalsAndOfferRestartOrMenu()
    {
        PlayerPrefs.SetInt("TotalBulbsScrewed", 5);
        BootHouses();
        Quest test = PlayTestQuest();
        StatsManager stats = DependencyManager.statsManager;
        stats.AddBulbScrewed();
        stats.AddBulbScrewed();
        stats.AddCableLength(3.5f);
        stats.AddFuseUsed();
        stats.AddChannelMade();
        stats.AddItemPurchased();
        stats.AddScrewScrewed();
        DependencyManager.questManager.questStartTime -= System.TimeSpan.FromSeconds(65);
        long money = DependencyManager.moneyManager.Money;
        foreach (QuestObjectiveLevel level in Levels) Reach(level);
        Assert.Equal(money + 600 + test.reward, DependencyManager.moneyManager.Money);

        var summary = Object.FindObjectOfType<QuestSummaryPanel>();
        string Stat(string field) => EngineHost.Get<TMPro.TMP_Text>(summary, field).text;
        Assert.True(Open(summary) && !EngineHost.Get<GameObject>(summary, "gameplayCanvases").activeSelf);
        EngineHost.RunSeconds(1f);
        Assert.Equal("Bulbs screwed in: <color=yellow>1</color>", Stat("bulbsScrewedText"));
        EngineHost.RunSeconds(1.1f);
        Assert.Matches("^Completion time: 1 minutes [5-9] seconds$", Stat("completionTimeText"));
        Assert.Equal(new[] { "Cable laid: <color=yellow>3.50 meters</color>", "Bulbs screwed in: <color=yellow>2</color>",
            "Fuses used: <color=yellow>1</color>", "Channels cut: <color=yellow>1</color>", "Items purchased: <color=yellow>1</color>", "Screws driven: <color=yellow>1</color>" },
            new[] { "cableLengthText", "bulbsScrewedText", "fusesUsedText", "groovesMadeText", "itemsPurchasedText", "screwsScrewedText" }.Select(Stat));
        Assert.Equal((7, 3.5f), (PlayerPrefs.GetInt("TotalBulbsScrewed"), PlayerPrefs.GetFloat("TotalCableLength")));

        summary.RestartQuest();
        Assert.Equal(money + 600 + test.reward + test.moneyForItems, DependencyManager.moneyManager.Money);
        Assert.All(test.objectives, o => Assert.Equal(0, o.currentAmount));
        EngineHost.RunSeconds(5.1f);
        Object.FindObjectOfType<QuestSummaryPanel>().ReturnToMenu();
        Assert.Null(QuestManager.currentQuest);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
    }
}
