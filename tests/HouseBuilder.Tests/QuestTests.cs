using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests : QuestSceneTest
{
    [Fact]
    public void BoardListsQuestsWithLocksAndStarsAndItsDetailsStartTheQuest()
    {
        PlayerPrefs.SetInt("Quest_TestQuest_Passed", 2);
        QuestList list = Resources.Load<QuestList>("QuestList");
        Quest test = list.elements[0], second = NewQuest("Second", test), third = NewQuest("Third", null);
        third.availableAfter = second;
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
        Assert.Equal(3, entries.Length);
        Assert.All(entries, e => Assert.Equal("Site inspector", e.authorName.text));
        Assert.Equal("Test house", entries[0].messageTitle.text);
        Assert.Equal(new[] { false, false, true }, entries.Select(e => e.lockedLayer.activeSelf));
        Assert.Equal(new[] { true, false, false }, entries.Select(e => e.starsParent.activeSelf));
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, entries[0].stars.Select(s => s.color));

        Assert.True(EngineHost.Click(entries[1].entry.GetComponent<Button>()));
        EngineHost.RunSeconds(0.3f);
        Assert.True(details.gameObject.activeSelf);
        Assert.Equal("Money for items: 300 <sprite name=\"CoinIcon\">", details.moneyForItems.text);
        Assert.Equal("• Hammer x2\n", details.neededItems.text);
        Assert.False(details.starsParent.activeSelf);

        details.StartQuest();
        Assert.False(details.gameObject.activeSelf);
        Assert.Same(second, QuestManager.currentQuest);
        Assert.Equal(300, DependencyManager.moneyManager.Money);
    }

    [Fact]
    public void StartingAQuestNeedsAStarOnItsPrerequisiteThenResetsAndLoadsItsSceneWithOnlyItsElements()
    {
        BootHouses();
        Quest test = DependencyManager.questManager.testQuest, next = NewQuest("Next", test);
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
        next.objectives.Add(new QuestObjective { objectiveType = QuestObjectiveType.OutletInstallation, currentAmount = 3, requiredAmount = 4 });
        next.objectives.Add(new QuestObjective { objectiveType = QuestObjectiveType.PaintUsing, requiredAmount = 4 });
        DependencyManager.statsManager.AddBulbScrewed();
        DependencyManager.questManager.StartQuest(next);
        Assert.Same(next, QuestManager.currentQuest);
        Assert.Equal(new[] { 0, 0 }, next.objectives.Select(o => o.currentAmount));
        Assert.Equal(0, next.objectives[1].requiredAmount);
        Assert.Equal(0, DependencyManager.statsManager.GetBulbsScrewed());
        Assert.Equal(200, DependencyManager.moneyManager.Money);
        Assert.True(TutorialManager.gameplayTutorialPassed);

        EngineHost.RunSeconds(4.9f);
        Assert.Equal("EconomicHouse", EngineHost.ActiveSceneName);
        Assert.True(Loading);
        EngineHost.RunSeconds(0.2f);
        Assert.False(Loading);
        Assert.True(GameObject.Find("Mine").transform.GetChild(0).gameObject.activeSelf);
        Assert.False(GameObject.Find("Other").transform.GetChild(0).gameObject.activeSelf);
    }

    private static Quest PlayTestQuest()
    {
        Quest test = DependencyManager.questManager.testQuest;
        DependencyManager.questManager.StartQuest(test);
        EngineHost.RunSeconds(5.1f);
        return test;
    }

    private static void Reach(QuestObjectiveLevel level)
    {
        foreach (QuestObjective o in QuestManager.currentQuest.objectives.Where(o => o.objectiveLevel == level))
            while (!o.IsCompleted) DependencyManager.questManager.IncrementCurrentQuestObjective(o.objectiveType);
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
        Assert.Equal(0, test.objectives[2].currentAmount);
        Assert.False(SoundPlaying);
        quests.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        quests.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        Assert.Equal(1, test.objectives[0].currentAmount);
        Assert.Equal(money + 100, DependencyManager.moneyManager.Money);
        Assert.True(SoundPlaying);
        Assert.Equal(0, test.passStars);

        var saved = new List<int>();
        foreach (QuestObjectiveLevel level in new[] { QuestObjectiveLevel.OneStar, QuestObjectiveLevel.TwoStars, QuestObjectiveLevel.ThreeStars })
        {
            Reach(level);
            saved.Add(PlayerPrefs.GetInt("Quest_TestQuest_Passed"));
        }
        Assert.Equal(new[] { 1, 2, 3 }, saved);
        Assert.Equal(1, test.objectives[5].currentAmount);
        Assert.Equal(money + 600 + test.reward, DependencyManager.moneyManager.Money);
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
        Assert.Equal(6, rows.childCount);
        var row = rows.GetChild(2).GetComponent<QuestObjectiveEntry>();
        Assert.Equal("0/2 Outlets installed", row.entryText.text);
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, row.stars.Select(s => s.color));

        Reach(QuestObjectiveLevel.OneStar);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(4, rows.childCount);
        Assert.Equal(2f / 6, EngineHost.Get<Slider>(hud, "progressBar").value, 4);
        Assert.Equal("33%", EngineHost.Get<TMPro.TMP_Text>(hud, "progressText").text);

        var panel = EngineHost.Get<RectTransform>(hud, "objectivePanel");
        EngineHost.PerformAction(ToggleObjectives);
        EngineHost.RunSeconds(0.8f);
        Assert.False(hud.IsActive);
        Assert.Equal(new Vector2(-400, 0), panel.anchoredPosition);
        EngineHost.PerformAction(ToggleObjectives);
        EngineHost.RunSeconds(0.6f);
        Assert.True(hud.IsActive);
        Assert.Equal(Vector2.zero, panel.anchoredPosition);
    }

    [Fact]
    public void OneOrTwoStarsOpenTheFinishPanelWhereContinueGoesBackAndFinishSavesAndLeaves()
    {
        BootHouses();
        PlayTestQuest();
        var finish = Object.FindObjectOfType<QuestFinishView>();
        var canvas = EngineHost.Get<Canvas>(EngineHost.Get<EssentialAssets.UI.CanvasOverlay>(finish, "canvasOverlay"), "canvas");
        var inventory = Object.FindObjectOfType<InventoryController>();
        Assert.False(canvas.enabled);

        Reach(QuestObjectiveLevel.OneStar);
        Assert.True(canvas.enabled);
        Assert.True(finish.oneStarImage.gameObject.activeSelf);
        Assert.False(finish.twoStarsImage.gameObject.activeSelf);
        Assert.Equal(new[] { Color.white, Color.black, Color.black }, finish.stars.Select(s => s.color));
        Assert.False(inventory.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        finish.HandleContinue();
        Assert.False(canvas.enabled);
        Assert.True(inventory.gameObject.activeSelf && inventory.IsActive);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Reach(QuestObjectiveLevel.TwoStars);
        Assert.True(canvas.enabled && finish.twoStarsImage.gameObject.activeSelf);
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
        foreach (QuestObjectiveLevel level in new[] { QuestObjectiveLevel.OneStar, QuestObjectiveLevel.TwoStars, QuestObjectiveLevel.ThreeStars })
            Reach(level);
        Assert.Equal(money + 600 + test.reward, DependencyManager.moneyManager.Money);

        var summary = Object.FindObjectOfType<QuestSummaryPanel>();
        string Stat(string field) => EngineHost.Get<TMPro.TMP_Text>(summary, field).text;
        Assert.True(EngineHost.Get<Canvas>(EngineHost.Get<EssentialAssets.UI.CanvasOverlay>(summary, "canvasOverlay"), "canvas").enabled);
        Assert.False(EngineHost.Get<GameObject>(summary, "gameplayCanvases").activeSelf);
        EngineHost.RunSeconds(1f);
        Assert.Equal("Bulbs screwed in: <color=yellow>1</color>", Stat("bulbsScrewedText"));
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(new[] { "Completion time: 1 minutes 5 seconds", "Cable laid: <color=yellow>3.50 meters</color>", "Bulbs screwed in: <color=yellow>2</color>",
            "Fuses used: <color=yellow>1</color>", "Channels cut: <color=yellow>1</color>", "Items purchased: <color=yellow>1</color>", "Screws driven: <color=yellow>1</color>" },
            new[] { "completionTimeText", "cableLengthText", "bulbsScrewedText", "fusesUsedText", "groovesMadeText", "itemsPurchasedText", "screwsScrewedText" }.Select(Stat));
        Assert.Equal(7, PlayerPrefs.GetInt("TotalBulbsScrewed"));
        Assert.Equal(3.5f, PlayerPrefs.GetFloat("TotalCableLength"));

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
