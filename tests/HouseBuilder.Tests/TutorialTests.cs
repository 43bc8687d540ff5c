/*
 * Drives the tutorial system in a house scene. Tutorials are built as scriptable objects whose
 * pages hold translation keys, added to the shared Tutorials collection, then shown through
 * TutorialManager and paged by view methods and input presses. The tests cover showing, paging,
 * repeat and hint rules, the library list with its details pager, and the gameplay tutorial chain
 * replayed from a table of controller calls up to the saved star result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DependencyManager;
using static QuestObjectiveLevel;
using static QuestObjectiveType;
using static Scenery;
using static UnityEngine.EngineHost;

public class TutorialTests : QuestSceneTest
{
    /// <summary>
    /// Creates a T, gives it one page per key (content keys for full-screen pages, page keys for
    /// tip pages) and appends it to Tutorials so lookups by name find it; the caller can dress the
    /// pages afterwards.
    /// </summary>
    private T Add<T>(string name, bool repeatable, params string[] keys) where T : Tutorial
    {
        var tutorial = ScriptableObject.CreateInstance<T>();
        (tutorial.tutorialName, tutorial.repeatable) = (name, repeatable);
        (tutorial as FullScreenTutorial)?.fullScreenPages.AddRange(keys.Select(k => new FullScreenTutorialPage { contentTranslationKey = k }));
        (tutorial as TipTutorial)?.tutorialPages.AddRange(keys.Select(k => new TipTutorialPage { pageTranslationKey = k }));
        Tutorials.elements.Add(tutorial);
        return tutorial;
    }

    [Fact]
    public void TutorialsShowOnceUnlessRepeatablePageByButtonAndInputAndFinish()
    {
        // Page 0 gets an image and page 1 a video, so paging switches between the image and the
        // video frame.
        var pages = Add<FullScreenTutorial>("Pages", false, "Trivia_1_Title", "Trivia_2_Title", "Trivia_3_Title").fullScreenPages;
        (pages[0].pageImage, pages[1].pageVideo) = (new Sprite(), CreateVideoClip("Wiring", 10));
        Add<FullScreenTutorial>("Again", true, "Trivia_1_Title");
        var item = ScriptableObject.CreateInstance<Item>();
        item.icon = new Sprite();
        Add<TipTutorial>("Tip", true, "Trivia_1_Title", "Trivia_2_Title").tutorialPages[0].itemToDescribe = item;
        TutorialManager manager = EnterHouse();
        FullScreenTutorialView view = manager.fullScreenTutorialView;
        TipTutorialView tip = manager.tipTutorialView;
        var window = Get<GameObject>(tip, "itemWindow");
        // One dot per page; the current page's dot is white and the rest are grey.
        Color[] Dots() => Get<Transform>(view, "dotsParent").GetComponentsInChildren<Image>().Select(d => d.color).ToArray();
        int started = 0, finished = 0;

        // An unknown name shows nothing and leaves currentTutorial null.
        manager.ShowTutorial("Nope");
        Assert.Null(TutorialManager.currentTutorial);
        // The start callback runs on showing; the finish callback runs only once the last page is
        // passed.
        manager.ShowTutorial("Pages", () => started++, () => finished++);
        Assert.True(view.gameObject.activeSelf && view.IsActive && manager.IsCurrentTutorial("Pages"));
        Assert.Equal((1, "Fuses", pages[0].pageImage, false), (started, view.contentText.text, view.pageImage.sprite, view.videoFrame.activeSelf));
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, Dots());
        Press(NextPage);
        Assert.Equal(("Copper", true, true, false), (view.contentText.text, view.videoFrame.activeSelf, view.pageVideo.isPlaying, view.pageImage.gameObject.activeSelf));
        // Going back from page 1 stops at page 0 instead of wrapping.
        view.LoadPreviousPage();
        view.LoadPreviousPage();
        Assert.Equal("Fuses", view.contentText.text);
        view.LoadNextPage();
        view.LoadNextPage();
        Assert.Equal(Color.white, Dots()[2]);
        // Next on the last page finishes: the callback runs and the view closes.
        Press(NextPage);
        Assert.Equal((1, false, false), (finished, view.gameObject.activeSelf, view.IsActive));
        // A finished non-repeatable tutorial is not shown again, but a repeatable one is.
        manager.ShowTutorial("Pages");
        Assert.False(view.IsActive);
        manager.ShowTutorial("Again");
        Assert.True(view.IsActive);
        view.CloseTutorial();

        manager.ShowTutorial("Tip", null, () => finished++);
        Assert.Equal((true, true, "Fuses", item.icon, 2), (tip.gameObject.activeSelf, window.activeSelf, tip.tutorialText.text,
            Get<Image>(tip, "itemIcon").sprite, Get<Transform>(tip, "dotsParent").childCount));
        // Until gameplayTutorialPassed is set, these inputs neither advance nor hide the tip.
        PerformAction(NextTip);
        Press(HideTip);
        Assert.Equal(("Fuses", true), (tip.tutorialText.text, tip.gameObject.activeSelf));
        // Now next moves to page 2, which has no item, so the window hides; next again wraps to
        // page 1 without finishing.
        TutorialManager.gameplayTutorialPassed = true;
        manager.ShowTutorial("Tip");
        Press(NextTip);
        Assert.Equal(("Copper", false), (tip.tutorialText.text, window.activeSelf));
        Press(NextTip);
        Assert.Equal(("Fuses", 1), (tip.tutorialText.text, finished));
        // Hiding is what finishes the tip: the callback given at its first showing brings finished
        // to 2 and currentTutorial clears.
        Press(HideTip);
        Assert.Equal((false, 2, null), (tip.gameObject.activeSelf, finished, TutorialManager.currentTutorial));
        // Inputs with no tip up; after the hide-page press the full-screen view is closed.
        Press(NextTip);
        manager.ShowTutorial("Again");
        Press(HideTip);
        Press(HidePage);
        Assert.False(view.IsActive);

        // With hints off even a repeatable tutorial stays hidden.
        settingsManager.ShowHints = false;
        manager.ShowTutorial("Again");
        Assert.False(view.IsActive);
        sceneLoader.LoadScene(Scene.EconomicHouse);
        RunSeconds(0.2f);
        Press(HideTip);
    }

    [Fact]
    public void LibraryListsEveryTutorialAndDetailsPageThroughThemWrapping()
    {
        Add<FullScreenTutorial>("A", false, "Trivia_1_Title", "Trivia_2_Title");
        Add<TipTutorial>("B", false, "Trivia_1_Title");
        Add<FullScreenTutorial>("C", false, "Trivia_3_Title").tutorialIcon = new Sprite();
        BootHouses();
        var details = Make<TutorialDetailsView>("TutorialDetails", null, ("tutorialList", Tutorials), ("defaultTutorialIcon", new Sprite()),
            ("pageVideo", Make<UnityEngine.Video.VideoPlayer>("Video")));
        details.Hide();
        var library = Make<TutorialListView>("Library", null, ("collection", Tutorials), ("viewPrefab", Prefab<TutorialEntry>("TutorialEntry")));
        RunFrames(1);

        // One entry per tutorial, in collection order; tip B's title is empty, and A, which has no
        // icon, falls back to the details view's default icon.
        var entries = Get<Transform>(library, "viewsParent").GetComponentsInChildren<TutorialEntry>();
        Assert.Equal(new[] { "Fuses", "", "Protective earth" }, entries.Select(e => e.title.text));
        Assert.Equal((details.defaultTutorialIcon, Tutorials.elements[2].tutorialIcon), (entries[0].icon.sprite, entries[2].icon.sprite));

        // Next walks A's two pages, a step on B that leaves the text unchanged, C, then wraps to
        // A; previous from A wraps to C.
        entries[0].ShowTutorial();
        var seen = new List<string> { details.description.text };
        for (int i = 0; i < 4; i++, seen.Add(details.description.text)) details.NextTutorial();
        Assert.Equal(new[] { "Fuses", "Copper", "Copper", "Protective earth", "Fuses" }, seen);
        details.PreviousTutorial();
        Assert.Equal("Protective earth", details.description.text);

        // Opening an entry resets the pager to that entry's tutorial; previous from B lands on A's
        // first page.
        entries[0].ShowTutorial();
        details.NextTutorial();
        details.Hide();
        entries[2].ShowTutorial();
        Assert.Equal("Protective earth", details.description.text);
        entries[1].ShowTutorial();
        details.PreviousTutorial();
        Assert.Equal("Fuses", details.description.text);
    }

    /// <summary>The gameplay call, the tutorial it shows, and the one that closing it by the hide input shows.</summary>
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
    public void GameplayTutorialChainsToTheThreeStarFinishAndIsSkippedOncePassed()
    {
        // Adds each missing chain tutorial: those shown with a follow-up, Final_2 and
        // DiggingAndCablePlacingTutorial_2 are full-screen, the rest tips. The GetTutorial null
        // check keeps names repeated across rows from being added twice.
        foreach (var (_, shown, next) in Chain)
            foreach (string name in new[] { shown, next }.Where(n => n != null && Tutorials.GetTutorial(n) == null))
                if (name == shown && next != null || name is "Final_2" or "DiggingAndCablePlacingTutorial_2") Add<FullScreenTutorial>(name, false, "Trivia_1_Title");
                else Add<TipTutorial>(name, false, "Trivia_2_Title");
        // One fresh ShopItems per private ShopItems field of the controller, keyed by field name
        // so Make fills each field and Kit finds them by prefix.
        var kits = typeof(GameplayTutorialController).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(ShopItems))
            .ToDictionary(f => f.Name, f => ScriptableObject.CreateInstance<ShopItems>());
        GameplayTutorialController ctrl = null;
        ShopItemsListView[] lists = null;
        // Runs on house load: player movement, the three shop lists and their controller, and the
        // tutorial controller with its kits and previews.
        House = () =>
        {
            GameObject.Find("Player").AddComponent<FirstPersonController>();
            GameObject.Find("Player").AddComponent<CameraMovement>().cameraPivot = new GameObject("Pivot");
            lists = new[] { "Tools", "Materials", "Devices" }.Select(n => Make<ShopItemsListView>(n)).ToArray();
            Make<SceneShopController>("SceneShop", null, ("shopItemsListViewTools", lists[0]), ("shopItemsListViewMaterials", lists[1]),
                ("shopItemsListViewDevices", lists[2]), ("shopView", Make<ShopCanvasOverlay>("Shop")));
            ctrl = Make<GameplayTutorialController>("GameplayTutorial", null, kits.Select(k => (k.Key, (object)k.Value)).Append(("shovelTutorialPreview", Make<LoopingMovement>("Shovel"))).ToArray());
            ctrl.shovelTutorialPreview.gameObject.SetActive(false);
            ctrl.channelTutorialPreviews = new List<ChannelTutorialPreview> { Make<ChannelTutorialPreview>("Channel1"), Make<ChannelTutorialPreview>("Channel2") };
        };
        BootHouses();
        // A repeatable tutorial is already open when the tutorial quest starts; the first row
        // still expects Intro_1 current after the wait.
        Add<FullScreenTutorial>("Elsewhere", true, "Trivia_1_Title");
        sceneLoader.LoadScene(Scene.ModernHouse);
        RunSeconds(0.2f);
        TutorialManager.Instance.ShowTutorial("Elsewhere");
        Quest quest = NewQuest("Tutorial", null, new QuestObjective { objectiveType = FuseBoxInstallation, objectiveLevel = OneStar });
        quest.tutorial = true;
        questManager.StartQuest(quest);
        RunSeconds(5.1f);
        TutorialManager manager = TutorialManager.Instance;
        FullScreenTutorialView view = manager.fullScreenTutorialView;
        // Kit gathers the Tools, Materials and Devices kits for a field-name prefix (null where no
        // such field exists).
        ShopItems[] Kit(string prefix) => new[] { "Tools", "Materials", "Devices" }.Select(c => kits.GetValueOrDefault(prefix + c)).ToArray();
        ShopItems[] Shop() => lists.Select(l => l.collection).ToArray();
        Assert.Equal(Kit("tutorialShopItems1"), Shop());
        Assert.False(shopManager.allowMultiPurchases);

        // Each row makes its call (none for the first; UseChannel on every channel preview;
        // otherwise the public controller method by reflection). A follow-up is closed by
        // hide-page and must be current, with the full-screen view open only if it is full-screen.
        foreach (var (call, shown, next) in Chain)
        {
            if (call == "UseChannel") ctrl.channelTutorialPreviews.ToList().ForEach(c => c.UseChannel());
            else if (call != "") typeof(GameplayTutorialController).GetMethod(call).Invoke(ctrl, null);
            Assert.True(manager.IsCurrentTutorial(shown), shown);
            if (next == null) continue;
            Press(HidePage);
            Assert.True(manager.IsCurrentTutorial(next), next);
            Assert.Equal(Tutorials.GetTutorial(next) is FullScreenTutorial, view.IsActive);
            view.CloseTutorial();
        }
        Assert.Empty(Exceptions);
        // Meeting the objective alone saves no result yet.
        questManager.IncrementCurrentQuestObjective(FuseBoxInstallation);
        Assert.False(PlayerPrefs.HasKey("Quest_Tutorial_Passed"));

        long money = moneyManager.Money;
        // Paging past Final_2 marks the tutorial passed, shows the finish panel and switches the
        // shop to the all-items kits; about two seconds later three stars are saved and the reward
        // paid.
        view.LoadNextPage();
        Assert.True(TutorialManager.gameplayTutorialPassed && Get<GameObject>(ctrl, "tutorialFinishedPanel").activeSelf);
        Assert.Equal(Kit("allShopItems"), Shop());
        RunSeconds(2.1f);
        Assert.Equal((3, money + quest.reward), (PlayerPrefs.GetInt("Quest_Tutorial_Passed"), moneyManager.Money));

        // A later quest keeps the full shop, hides the previews and allows multi-purchases.
        questManager.StartQuest(questManager.testQuest);
        RunSeconds(5.1f);
        Assert.Equal(Kit("allShopItems"), Shop());
        Assert.Equal((false, true), (Get<GameObject>(ctrl, "tutorialPreviewElements").activeSelf, shopManager.allowMultiPurchases));
    }
}
