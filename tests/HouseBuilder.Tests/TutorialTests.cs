using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : QuestSceneTest
{
    private T Add<T>(string name, bool repeatable = false) where T : Tutorial
    {
        var tutorial = ScriptableObject.CreateInstance<T>();
        (tutorial.tutorialName, tutorial.repeatable) = (name, repeatable);
        Tutorials.elements.Add(tutorial);
        return tutorial;
    }

    private FullScreenTutorial Full(string name, bool repeatable = false, params string[] keys)
    {
        var tutorial = Add<FullScreenTutorial>(name, repeatable);
        tutorial.fullScreenPages.AddRange(keys.Select(k => new FullScreenTutorialPage { contentTranslationKey = k }));
        return tutorial;
    }

    private TutorialManager EnterHouse()
    {
        BootHouses();
        DependencyManager.sceneLoader.LoadScene(Scene.EconomicHouse);
        EngineHost.RunSeconds(0.2f);
        return TutorialManager.Instance;
    }

    [Fact]
    public void FullScreenTutorialPagesByButtonAndInputClosesIntoItsFinishActionAndShowsOnceUnlessRepeatable()
    {
        FullScreenTutorial pages = Full("Pages", false, "Trivia_1_Title", "Trivia_2_Title", "Trivia_3_Title");
        pages.fullScreenPages[0].pageImage = new Sprite();
        pages.fullScreenPages[1].pageVideo = EngineHost.CreateVideoClip("Wiring", 10);
        Full("Again", true, "Trivia_1_Title");
        TutorialManager manager = EnterHouse();
        FullScreenTutorialView view = manager.fullScreenTutorialView;
        Image[] Dots() => EngineHost.Get<Transform>(view, "dotsParent").GetComponentsInChildren<Image>();
        int started = 0, finished = 0;

        manager.ShowTutorial("Nope");
        Assert.Null(TutorialManager.currentTutorial);
        manager.ShowTutorial("Pages", () => started++, () => finished++);
        Assert.True(view.gameObject.activeSelf && view.IsActive && manager.IsCurrentTutorial("Pages"));
        Assert.Equal((1, "Fuses"), (started, view.contentText.text));
        Assert.Same(pages.fullScreenPages[0].pageImage, view.pageImage.sprite);
        Assert.False(view.videoFrame.activeSelf);
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, Dots().Select(d => d.color));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        EngineHost.PerformAction(NextPage);
        EngineHost.RunFrames(2);
        Assert.Equal("Copper", view.contentText.text);
        Assert.True(view.videoFrame.activeSelf && view.pageVideo.isPlaying);
        Assert.False(view.pageImage.gameObject.activeSelf);
        view.LoadPreviousPage();
        view.LoadPreviousPage();
        Assert.Equal("Fuses", view.contentText.text);
        view.LoadNextPage();
        view.LoadNextPage();
        Assert.Equal(Color.white, Dots()[2].color);
        EngineHost.PerformAction(NextPage);
        EngineHost.RunFrames(2);
        Assert.Equal(1, finished);
        Assert.False(view.gameObject.activeSelf || view.IsActive);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        manager.ShowTutorial("Pages");
        Assert.False(view.IsActive);
        manager.ShowTutorial("Again");
        Assert.True(view.IsActive);
        view.CloseTutorial();
        DependencyManager.settingsManager.ShowHints = false;
        TutorialManager.gameplayTutorialPassed = true;
        manager.ShowTutorial("Again");
        Assert.False(view.IsActive);
    }

    [Fact]
    public void TipShowsItsItemIconAndAnswersInputOnlyAfterTheGameplayTutorial()
    {
        var item = ScriptableObject.CreateInstance<Item>();
        item.icon = new Sprite();
        var tip = Add<TipTutorial>("Tip", true);
        tip.tutorialPages.Add(new TipTutorialPage { pageTranslationKey = "Trivia_1_Title", itemToDescribe = item });
        tip.tutorialPages.Add(new TipTutorialPage { pageTranslationKey = "Trivia_2_Title" });
        TutorialManager manager = EnterHouse();
        TipTutorialView view = manager.tipTutorialView;
        var window = EngineHost.Get<GameObject>(view, "itemWindow");
        int finished = 0;

        manager.ShowTutorial("Tip", null, () => finished++);
        Assert.True(view.gameObject.activeSelf && window.activeSelf);
        Assert.Equal("Fuses", view.tutorialText.text);
        Assert.Same(item.icon, EngineHost.Get<Image>(view, "itemIcon").sprite);
        Assert.Equal(2, EngineHost.Get<Transform>(view, "dotsParent").childCount);
        Assert.False(EngineHost.Get<GameObject>(view, "tipControlsLabel").activeSelf);
        EngineHost.PerformAction(NextPage);
        EngineHost.PerformAction(HidePage);
        EngineHost.RunFrames(2);
        Assert.Equal("Fuses", view.tutorialText.text);
        Assert.True(view.gameObject.activeSelf);
        manager.HideTutorial();
        Assert.False(view.gameObject.activeSelf || manager.IsCurrentTutorial("Tip"));

        TutorialManager.gameplayTutorialPassed = true;
        manager.ShowTutorial("Tip");
        Assert.Equal(0, finished);
        EngineHost.PerformAction(NextPage);
        EngineHost.RunFrames(2);
        Assert.Equal("Copper", view.tutorialText.text);
        Assert.False(window.activeSelf);
        EngineHost.PerformAction(NextPage);
        EngineHost.RunFrames(2);
        Assert.Equal("Fuses", view.tutorialText.text);
        EngineHost.PerformAction(HidePage);
        EngineHost.RunFrames(2);
        Assert.False(view.gameObject.activeSelf);
        Assert.Equal(1, finished);
        Assert.Null(TutorialManager.currentTutorial);
    }

    [Fact]
    public void LibraryListsEveryTutorialAndItsDetailsPageThroughPagesAndTutorialsWrapping()
    {
        Full("A", false, "Trivia_1_Title", "Trivia_2_Title");
        Add<TipTutorial>("B").tutorialPages.Add(new TipTutorialPage());
        Full("C", false, "Trivia_3_Title").tutorialIcon = new Sprite();
        BootHouses();
        var details = Scenery.Make<TutorialDetailsView>("TutorialDetails", null, ("tutorialList", Tutorials), ("defaultTutorialIcon", new Sprite()),
            ("pageVideo", Scenery.Make<UnityEngine.Video.VideoPlayer>("Video")));
        details.Hide();
        var library = Scenery.Make<TutorialListView>("Library", null, ("collection", Tutorials), ("viewPrefab", Prefab<TutorialEntry>("TutorialEntry")));
        EngineHost.RunFrames(1);

        var entries = EngineHost.Get<Transform>(library, "viewsParent").GetComponentsInChildren<TutorialEntry>();
        Assert.Equal(new[] { "Fuses", "", "Protective earth" }, entries.Select(e => e.title.text));
        Assert.Same(details.defaultTutorialIcon, entries[0].icon.sprite);
        Assert.Same(Tutorials.elements[2].tutorialIcon, entries[2].icon.sprite);

        entries[0].ShowTutorial();
        Assert.True(details.gameObject.activeSelf);
        var seen = new[] { details.description.text }.ToList();
        for (int i = 0; i < 4; i++)
        {
            details.NextTutorial();
            seen.Add(details.description.text);
        }
        Assert.Equal(new[] { "Fuses", "Copper", "Copper", "Protective earth", "Fuses" }, seen);
        details.PreviousTutorial();
        Assert.Equal("Protective earth", details.description.text);
        Assert.Same(Tutorials.elements[2].tutorialIcon, details.tutorialIcon.sprite);

        entries[0].ShowTutorial();
        details.NextTutorial();
        details.Hide();
        entries[2].ShowTutorial();
        Assert.Equal("Protective earth", details.description.text);
    }

    /// <summary>The gameplay call (a GameplayTutorialController method, or the last channel preview used) and the tutorial it
    /// shows; a full-screen one is closed by the hide input and shows the next.</summary>
    private static readonly (string call, string shown, string next)[] Chain =
    {
        ("", "Intro_1", "Shop_1"), ("ShowDeliveryTutorial", "Delivery", null), ("HandleTutorialAfterDelivery", "EletricBoxTutorial", null),
        ("ShowDiggingAndCablePlacingTutorial_1", "DiggingAndCablePlacingTutorial_1", "DiggingAndCablePlacingTutorial_2"), ("ShowFillingHoleTutorial", "FillingHoleTutorial", null),
        ("ShowShopTutorial_2", "Shop_2", null), ("HandleTutorialAfterDelivery", "FuseBox_1", null), ("ShowFuseBoxTutorial_2", "FuseBox_2", null),
        ("ShowFuseBoxTutorial_3", "FuseBox_3", null), ("ShowLampTutorial", "Lamp_1", null), ("ShowHoleSawTutorial_1", "HoleSaw_1", "HoleSaw_2"),
        ("ShowPattressBoxTutorial_1", "PattressBox_1", null), ("ShowPattressBoxTutorial_2", "PattressBox_2", null), ("ShowDrillTutorial_1", "Drill_1", "Drill_2"),
        ("UseChannel", "Cable_1", "Cable_2"), ("ShowSwitchConnectionTutorial_1", "SwitchConnection_1", "SwitchConnection_2"),
        ("ShowLampConnectionTutorial_1", "LampConnection_1", "LampConnection_2"), ("ShowStateIconsTutorial", "StateIcons", "Shop_3"),
        ("HandleTutorialAfterDelivery", "SwitchCover", null), ("ShowBulbTutorial", "Bulb", null), ("ShowFuseTutorial", "Fuse", null), ("ShowSwitchTestTutorial", "SwitchTest", null),
        ("ShowFinalTutorial_1", "Final_1", "Shop_4"), ("HandleTutorialAfterDelivery", "PlaceItems_1", null), ("ShowCoverChannelsTutorial_1", "CoverChannels_1", "CoverChannels_2"),
        ("ShowPlaceItemsTutorial_2", "PlaceItems_2", null), ("ShowPaintWallTutorial_1", "PaintWall_1", "PaintWall_2"), ("ShowFinalTutorial_2", "Final_2", null),
    };

    [Fact]
    public void GameplayTutorialChainsItsStepsToTheThreeStarFinishAndOncePassedHidesThePreviewsAndSetsTheFullShop()
    {
        foreach (var (_, shown, next) in Chain)
            foreach (string name in new[] { shown, next }.Where(n => n != null && Tutorials.GetTutorial(n) == null))
                if (name == shown && next != null || name is "Final_2" or "DiggingAndCablePlacingTutorial_2") Full(name, false, "Trivia_1_Title");
                else Add<TipTutorial>(name).tutorialPages.Add(new TipTutorialPage { pageTranslationKey = "Trivia_2_Title" });
        var kits = typeof(GameplayTutorialController).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(ShopItems))
            .Select(f => (f.Name, (object)ScriptableObject.CreateInstance<ShopItems>())).ToArray();
        GameplayTutorialController ctrl = null;
        ShopItemsListView[] lists = null;
        House = () =>
        {
            GameObject.Find("Player").AddComponent<FirstPersonController>();
            GameObject.Find("Player").AddComponent<CameraMovement>().cameraPivot = new GameObject("Pivot");
            lists = new[] { "Tools", "Materials", "Devices" }.Select(n => Scenery.Make<ShopItemsListView>(n)).ToArray();
            Scenery.Make<SceneShopController>("SceneShop", null, ("shopItemsListViewTools", lists[0]), ("shopItemsListViewMaterials", lists[1]),
                ("shopItemsListViewDevices", lists[2]), ("shopView", Scenery.Make<ShopCanvasOverlay>("Shop")));
            ctrl = Scenery.Make<GameplayTutorialController>("GameplayTutorial", null, kits.Append(("shovelTutorialPreview", Scenery.Make<LoopingMovement>("Shovel"))).ToArray());
            foreach (GameObject preview in Previews(ctrl)) preview.SetActive(false);
            ctrl.shovelPreviewEndPoint.position = new Vector3(0, 0, 5);
            ctrl.channelTutorialPreviews = new List<ChannelTutorialPreview> { Scenery.Make<ChannelTutorialPreview>("Channel1"), Scenery.Make<ChannelTutorialPreview>("Channel2") };
        };
        BootHouses();
        Quest quest = NewQuest("Tutorial", null, new QuestObjective { objectiveType = QuestObjectiveType.FuseBoxInstallation, objectiveLevel = QuestObjectiveLevel.OneStar });
        quest.tutorial = true;
        DependencyManager.questManager.StartQuest(quest);
        EngineHost.RunSeconds(5.1f);
        TutorialManager manager = TutorialManager.Instance;
        FullScreenTutorialView view = manager.fullScreenTutorialView;
        ShopItems[] Shop() => lists.Select(l => l.collection).ToArray();
        ShopItems Kit(string field) => EngineHost.Get<ShopItems>(ctrl, field);
        Assert.Equal(new[] { Kit("tutorialShopItems1Tools"), Kit("tutorialShopItems1Materials"), Kit("tutorialShopItems1Devices") }, Shop());
        Assert.False(DependencyManager.shopManager.allowMultiPurchases);

        foreach (var (call, shown, next) in Chain)
        {
            if (call == "UseChannel") ctrl.channelTutorialPreviews.ToList().ForEach(c => c.UseChannel());
            else if (call != "") typeof(GameplayTutorialController).GetMethod(call).Invoke(ctrl, null);
            Assert.True(manager.IsCurrentTutorial(shown), shown);
            if (next == null) continue;
            EngineHost.PerformAction(HidePage);
            EngineHost.RunFrames(2);
            Assert.True(manager.IsCurrentTutorial(next), next);
            Assert.Equal(Tutorials.GetTutorial(next) is FullScreenTutorial, view.IsActive);
            view.CloseTutorial();
            if (next == "Shop_3") Assert.Equal(new[] { null, Kit("tutorialShopItems3Materials"), null }, Shop());
        }
        Assert.All(Previews(ctrl).SkipLast(2), p => Assert.True(p.activeSelf));
        Assert.Equal((false, new Vector3(0, 0, 5)), (ctrl.shovelTutorialPreview.gameObject.activeSelf, ctrl.shovelTutorialPreview.endPoint));
        DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        Assert.False(PlayerPrefs.HasKey("Quest_Tutorial_Passed"));

        long money = DependencyManager.moneyManager.Money;
        view.LoadNextPage();
        Assert.True(TutorialManager.gameplayTutorialPassed && EngineHost.Get<GameObject>(ctrl, "tutorialFinishedPanel").activeSelf);
        Assert.Equal(new[] { Kit("allShopItemsTools"), Kit("allShopItemsMaterials"), Kit("allShopItemsDevices") }, Shop());
        EngineHost.RunSeconds(2.1f);
        Assert.Equal((3, money + quest.reward), (PlayerPrefs.GetInt("Quest_Tutorial_Passed"), DependencyManager.moneyManager.Money));

        DependencyManager.questManager.StartQuest(DependencyManager.questManager.testQuest);
        EngineHost.RunSeconds(5.1f);
        Assert.False(EngineHost.Get<GameObject>(ctrl, "tutorialPreviewElements").activeSelf);
        Assert.Equal(new[] { Kit("allShopItemsTools"), Kit("allShopItemsMaterials"), Kit("allShopItemsDevices") }, Shop());
        Assert.True(DependencyManager.shopManager.allowMultiPurchases);
    }

    private static IEnumerable<GameObject> Previews(GameplayTutorialController c) => new[] { c.fuseBoxTutorialPreview, c.fuseChannelsPreview, c.switchHolePreview,
        c.lampChannelsPreview, c.wallSingleLampTutorialPreview, c.electricBoxTutorialPreview, c.shovelTutorialPreview.gameObject, EngineHost.Get<GameObject>(c, "tutorialFinishedPanel") };
}
