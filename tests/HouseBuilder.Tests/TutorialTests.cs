using System;
using System.Collections.Generic;
using System.Linq;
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
    public void FullScreenTutorialShowsOncePagesByButtonAndInputAndClosingRunsItsFinishAction()
    {
        FullScreenTutorial pages = Full("Pages", false, "Trivia_1_Title", "Trivia_2_Title", "Trivia_3_Title");
        pages.fullScreenPages[0].pageImage = new Sprite();
        pages.fullScreenPages[1].pageVideo = EngineHost.CreateVideoClip("Wiring", 10);
        TutorialManager manager = EnterHouse();
        FullScreenTutorialView view = manager.fullScreenTutorialView;
        var dots = EngineHost.Get<Transform>(view, "dotsParent");
        int started = 0, finished = 0;

        manager.ShowTutorial("Pages", () => started++, () => finished++);
        Assert.True(view.gameObject.activeSelf && view.IsActive);
        Assert.Equal((1, "Fuses"), (started, view.contentText.text));
        Assert.Same(pages.fullScreenPages[0].pageImage, view.pageImage.sprite);
        Assert.False(view.videoFrame.activeSelf);
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, dots.GetComponentsInChildren<Image>().Select(d => d.color));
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
        Assert.Equal(Color.white, dots.GetComponentsInChildren<Image>()[2].color);
        EngineHost.PerformAction(NextPage);
        EngineHost.RunFrames(2);
        Assert.Equal(1, finished);
        Assert.False(view.gameObject.activeSelf || view.IsActive);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        manager.ShowTutorial("Pages");
        Assert.False(view.gameObject.activeSelf);
    }

    [Fact]
    public void TutorialsShowByNameRepeatOnlyWhenRepeatableStopWithHintsOffAndTheHideInputLeavesTheNextStepOpen()
    {
        Full("Again", true, "Trivia_1_Title");
        Full("Next", false, "Trivia_2_Title");
        TutorialManager manager = EnterHouse();
        FullScreenTutorialView view = manager.fullScreenTutorialView;

        manager.ShowTutorial("Nope");
        Assert.Null(TutorialManager.currentTutorial);
        Assert.False(manager.IsCurrentTutorial("Nope"));

        manager.ShowTutorial("Again", null, () => manager.ShowTutorial("Next"));
        EngineHost.PerformAction(HidePage);
        EngineHost.RunFrames(2);
        Assert.True(manager.IsCurrentTutorial("Next"));
        Assert.True(view.gameObject.activeSelf && view.IsActive);
        Assert.Equal("Copper", view.contentText.text);
        EngineHost.PerformAction(HidePage);
        EngineHost.RunFrames(2);
        Assert.False(view.gameObject.activeSelf || view.IsActive);
        Assert.True(manager.IsCurrentTutorial("Next"));

        manager.ShowTutorial("Again");
        Assert.True(view.IsActive);
        view.CloseTutorial();
        Assert.False(view.IsActive);

        DependencyManager.settingsManager.ShowHints = false;
        TutorialManager.gameplayTutorialPassed = true;
        manager.ShowTutorial("Again");
        Assert.False(view.IsActive);
        Assert.Null(TutorialManager.currentTutorial);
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

    private static readonly string[] Kits = { "allShopItemsTools", "allShopItemsMaterials", "allShopItemsDevices", "tutorialShopItems1Tools", "tutorialShopItems1Materials",
        "tutorialShopItems1Devices", "tutorialShopItems2Tools", "tutorialShopItems2Materials", "tutorialShopItems2Devices", "tutorialShopItems3Materials",
        "tutorialShopItems4Tools", "tutorialShopItems4Materials" };

    [Fact]
    public void GameplayTutorialChainsItsStepsToTheThreeStarFinishAndOncePassedHidesThePreviewsAndSetsTheFullShop()
    {
        foreach (string name in new[] { "Intro_1", "DiggingAndCablePlacingTutorial_1", "DiggingAndCablePlacingTutorial_2", "HoleSaw_1", "Drill_1", "Cable_1",
            "SwitchConnection_1", "LampConnection_1", "StateIcons", "Final_1", "CoverChannels_1", "PaintWall_1", "PaintWall_2", "Final_2" })
            Full(name, false, "Trivia_1_Title");
        foreach (string name in new[] { "Shop_1", "Delivery", "EletricBoxTutorial", "FillingHoleTutorial", "Shop_2", "FuseBox_1", "FuseBox_2", "FuseBox_3", "Lamp_1",
            "HoleSaw_2", "PattressBox_1", "PattressBox_2", "Drill_2", "Cable_2", "SwitchConnection_2", "LampConnection_2", "Shop_3", "SwitchCover", "Bulb", "Fuse",
            "SwitchTest", "Shop_4", "PlaceItems_1", "CoverChannels_2", "PlaceItems_2" })
            Add<TipTutorial>(name).tutorialPages.Add(new TipTutorialPage { pageTranslationKey = "Trivia_2_Title" });
        var kits = Kits.ToDictionary(k => k, k =>
        {
            var kit = ScriptableObject.CreateInstance<ShopItems>();
            kit.elements = k.StartsWith("all") ? new List<Item>() : new List<Item> { ScriptableObject.CreateInstance<Item>() };
            kit.elements.ForEach(i => i.name = "Item_Hammer");
            return kit;
        });
        GameplayTutorialController ctrl = null;
        SceneShopController shop = null;
        House = () =>
        {
            var player = GameObject.Find("Player");
            player.AddComponent<FirstPersonController>();
            player.AddComponent<CameraMovement>().cameraPivot = new GameObject("Pivot");
            var tile = Prefab<ShopItemTile>("Tile");
            EngineHost.Set(tile, "buyMoreLabel", Scenery.Make<TMPro.TextMeshProUGUI>("Label", Scenery.Make<Button>("BuyMore", tile.transform).transform));
            var view = Scenery.Make<ShopCanvasOverlay>("Shop");
            EngineHost.Get<Canvas>(view, "canvas").enabled = false;
            ShopItemsListView List(string name) => Scenery.Make<ShopItemsListView>(name, null, ("viewPrefab", tile));
            shop = Scenery.Make<SceneShopController>("SceneShop", null, ("shopItemsListViewTools", List("Tools")), ("shopItemsListViewMaterials", List("Materials")),
                ("shopItemsListViewDevices", List("Devices")), ("shopView", view));
            ctrl = Scenery.Make<GameplayTutorialController>("GameplayTutorial", null,
                Kits.Select(k => (k, (object)kits[k])).Append(("shovelTutorialPreview", Scenery.Make<LoopingMovement>("Shovel"))).ToArray());
            foreach (GameObject preview in new[] { ctrl.fuseBoxTutorialPreview, ctrl.fuseChannelsPreview, ctrl.switchHolePreview, ctrl.lampChannelsPreview,
                ctrl.wallSingleLampTutorialPreview, ctrl.electricBoxTutorialPreview, ctrl.shovelTutorialPreview.gameObject, EngineHost.Get<GameObject>(ctrl, "tutorialFinishedPanel") })
                preview.SetActive(false);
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
        var lists = new[] { shop.shopItemsListViewTools, shop.shopItemsListViewMaterials, shop.shopItemsListViewDevices };
        Assert.True(view.IsActive && manager.IsCurrentTutorial("Intro_1"));
        Assert.Equal(new[] { kits["tutorialShopItems1Tools"], kits["tutorialShopItems1Materials"], kits["tutorialShopItems1Devices"] }, lists.Select(l => l.collection));
        Assert.False(DependencyManager.shopManager.allowMultiPurchases);
        void Buy() { foreach (Item item in lists.Where(l => l.collection != null).SelectMany(l => l.collection.elements).ToList()) shop.OnItemBought(item); }
        void Step(Action call, string shown, string next = null)
        {
            call();
            Assert.True(manager.IsCurrentTutorial(shown), shown);
            if (next == null) return;
            EngineHost.PerformAction(HidePage);
            EngineHost.RunFrames(2);
            Assert.True(manager.IsCurrentTutorial(next), next);
            Assert.Equal(Tutorials.GetTutorial(next) is FullScreenTutorial, view.IsActive);
        }

        Step(() => { }, "Intro_1", "Shop_1");
        Step(Buy, "Delivery");
        Step(ctrl.HandleTutorialAfterDelivery, "EletricBoxTutorial");
        Assert.True(ctrl.electricBoxTutorialPreview.activeSelf);
        Step(ctrl.ShowDiggingAndCablePlacingTutorial_1, "DiggingAndCablePlacingTutorial_1", "DiggingAndCablePlacingTutorial_2");
        Assert.True(ctrl.shovelTutorialPreview.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 0, 5), ctrl.shovelTutorialPreview.endPoint);
        view.CloseTutorial();
        Step(ctrl.ShowFillingHoleTutorial, "FillingHoleTutorial");
        Assert.False(ctrl.shovelTutorialPreview.gameObject.activeSelf);
        Step(ctrl.ShowShopTutorial_2, "Shop_2");
        Assert.Same(kits["tutorialShopItems2Tools"], lists[0].collection);
        Step(Buy, "Delivery");
        Step(ctrl.HandleTutorialAfterDelivery, "FuseBox_1");
        Assert.True(ctrl.fuseBoxTutorialPreview.activeSelf);
        Step(ctrl.ShowFuseBoxTutorial_2, "FuseBox_2");
        Step(ctrl.ShowFuseBoxTutorial_3, "FuseBox_3");
        Step(ctrl.ShowLampTutorial, "Lamp_1");
        Assert.True(ctrl.wallSingleLampTutorialPreview.activeSelf);
        Step(ctrl.ShowHoleSawTutorial_1, "HoleSaw_1", "HoleSaw_2");
        Assert.True(ctrl.switchHolePreview.activeSelf);
        Step(ctrl.ShowPattressBoxTutorial_1, "PattressBox_1");
        Step(ctrl.ShowPattressBoxTutorial_2, "PattressBox_2");
        Step(ctrl.ShowDrillTutorial_1, "Drill_1", "Drill_2");
        Assert.True(ctrl.fuseChannelsPreview.activeSelf && ctrl.lampChannelsPreview.activeSelf);
        Step(() => ctrl.channelTutorialPreviews.ToList().ForEach(c => c.UseChannel()), "Cable_1", "Cable_2");
        Step(ctrl.ShowSwitchConnectionTutorial_1, "SwitchConnection_1", "SwitchConnection_2");
        Step(ctrl.ShowLampConnectionTutorial_1, "LampConnection_1", "LampConnection_2");
        Step(ctrl.ShowStateIconsTutorial, "StateIcons", "Shop_3");
        Assert.Equal(new[] { null, kits["tutorialShopItems3Materials"], null }, lists.Select(l => l.collection));
        Step(Buy, "Delivery");
        Step(ctrl.HandleTutorialAfterDelivery, "SwitchCover");
        Step(ctrl.ShowBulbTutorial, "Bulb");
        Step(ctrl.ShowFuseTutorial, "Fuse");
        Step(ctrl.ShowSwitchTestTutorial, "SwitchTest");
        Step(ctrl.ShowFinalTutorial_1, "Final_1", "Shop_4");
        Step(Buy, "Delivery");
        Step(ctrl.HandleTutorialAfterDelivery, "PlaceItems_1");
        Step(ctrl.ShowCoverChannelsTutorial_1, "CoverChannels_1", "CoverChannels_2");
        Step(ctrl.ShowPlaceItemsTutorial_2, "PlaceItems_2");
        Step(ctrl.ShowPaintWallTutorial_1, "PaintWall_1", "PaintWall_2");
        view.CloseTutorial();
        DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
        Assert.False(PlayerPrefs.HasKey("Quest_Tutorial_Passed"));
        Step(ctrl.ShowFinalTutorial_2, "Final_2");
        long money = DependencyManager.moneyManager.Money;

        view.LoadNextPage();
        Assert.True(TutorialManager.gameplayTutorialPassed);
        Assert.Null(TutorialManager.currentTutorial);
        Assert.True(EngineHost.Get<GameObject>(ctrl, "tutorialFinishedPanel").activeSelf);
        Assert.Equal(new[] { kits["allShopItemsTools"], kits["allShopItemsMaterials"], kits["allShopItemsDevices"] }, lists.Select(l => l.collection));
        EngineHost.RunSeconds(2.1f);
        Assert.Equal(3, PlayerPrefs.GetInt("Quest_Tutorial_Passed"));
        Assert.Equal(money + quest.reward, DependencyManager.moneyManager.Money);

        DependencyManager.questManager.StartQuest(DependencyManager.questManager.testQuest);
        EngineHost.RunSeconds(5.1f);
        Assert.False(EngineHost.Get<GameObject>(ctrl, "tutorialPreviewElements").activeSelf);
        Assert.Same(kits["allShopItemsTools"], lists[0].collection);
        Assert.True(DependencyManager.shopManager.allowMultiPurchases);
        Assert.False(DependencyManager.shopManager.hideItemAfterPurchasing);
    }
}
