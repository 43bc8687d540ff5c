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
}
