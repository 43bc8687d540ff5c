/*
 * Covers starting the game and moving between scenes. Boot is checked for the managers it finds,
 * stored money, default settings it writes, the loading screen with trivia and menu music, then
 * the main menu. Loading reports whether the loading screen is up; a plain load finishes within
 * 0.2 s, while a load with the extra wait keeps it up past 4.9 s. Further tests run the menu
 * buttons for sandbox houses, test mode and quit, switch languages, and check that translation
 * keys match in any case, fill the {X} parameter and log missing keys.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootFindsTheManagersLoadsMoneyWritesSettingsAndOpensTheMenu()
    {
        // Stored before boot so the money manager loads 120.
        PlayerPrefs.SetInt("PlayerMoney", 120);
        Boot();

        Assert.All(new Object[] { DependencyManager.actionProgressManager, DependencyManager.audioManager, DependencyManager.experienceManager,
            DependencyManager.questManager, DependencyManager.sceneLoader, DependencyManager.shopManager, DependencyManager.translationManager }, Assert.NotNull);
        Assert.Equal(120, DependencyManager.moneyManager.Money);
        // No field of view was stored, so boot writes the default 60.
        Assert.Equal(60f, PlayerPrefs.GetFloat("FieldOfView"));
        Assert.True(Loading);
        var trivia = EngineHost.Get<TriviaList>(DependencyManager.sceneLoader, "triviaList").trivias;
        // Some trivia entry must translate to the title and description shown on the loading
        // screen.
        Assert.Contains(trivia, t => DependencyManager.translationManager.GetTranslationForKey(t.title) == Text("TriviaTitle")
            && DependencyManager.translationManager.GetTranslationForKey(t.description) == Text("TriviaDescription"));
        Assert.Equal("MenuMusic", Music.clip.name);
        Assert.True(Music.isPlaying);

        EngineHost.RunSeconds(0.2f);
        Assert.False(Loading);
        Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
        // The version label joins "Version " with the BuildData text resource.
        Assert.Equal("Version " + Resources.Load<TextAsset>("BuildData").text, Text("Version"));
    }

    [Fact]
    public void ScenesLoadByEnumIndexAndNameWithTheExtraWaitAndTheirMusic()
    {
        Boot();
        EngineHost.RunSeconds(0.2f);
        var orders = EngineHost.Get<Queue<ShopOrder>>(DependencyManager.shopManager, "orders");
        // A pending order is queued so the load below can be seen clearing it.
        orders.Enqueue(new ShopOrder(null, 1));

        // Loading a gameplay scene clears pending orders and switches to gameplay music at once.
        DependencyManager.sceneLoader.LoadScene(Scene.EconomicHouse, true);
        Assert.Empty(orders);
        Assert.Equal("GameplayMusic", Music.clip.name);
        EngineHost.RunSeconds(4.9f);
        Assert.Equal("EconomicHouse", EngineHost.ActiveSceneName);
        // With the extra wait, the scene is already active at 4.9 s while the loading screen stays
        // up until past 5.1 s.
        Assert.True(Loading);
        EngineHost.RunSeconds(0.2f);
        Assert.False(Loading);

        DependencyManager.sceneLoader.LoadScene("MainMenu");
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
        // After loading the menu by name, the gameplay music is still set.
        Assert.Equal("GameplayMusic", Music.clip.name);

        var button = new GameObject("Play", typeof(SceneLoadingButton)).GetComponent<SceneLoadingButton>();
        button.sceneName = "ModernHouse";
        EngineHost.RunFrames(1);
        EngineHost.Click(button.GetComponent<Button>());
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("ModernHouse", EngineHost.ActiveSceneName);

        // Loading by build index alone leaves the loading screen up; a SceneActivator built next
        // ends it within that frame.
        DependencyManager.sceneLoader.LoadScene(1);
        EngineHost.RunFrames(1);
        EngineHost.BuildScene(() => new GameObject("Activator", typeof(SceneActivator)));
        Assert.False(Loading);
    }

    [Fact]
    public void MenuButtonsStartTheSandboxHousesTheTestQuestAndQuit()
    {
        Boot();
        foreach (var (start, scene) in new (System.Action<MainMenuController>, string)[] { (m => m.StartSandboxModeEconomicHouse(), "EconomicHouse"),
            (m => m.StartSandboxModeMansonaryHouse(), "MansonaryHouse"), (m => m.StartSandboxModeContainerHouse(), "ContainerHouse"), (m => m.StartSandboxModeModernHouse(), "ModernHouse") })
        {
            DependencyManager.sceneLoader.LoadScene(Scene.MainMenu);
            EngineHost.RunSeconds(0.2f);
            // The test quest is set before each start so the check below shows the sandbox start
            // clears it.
            QuestManager.currentQuest = DependencyManager.questManager.testQuest;
            start(Object.FindObjectOfType<MainMenuController>());
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(scene, EngineHost.ActiveSceneName);
            Assert.Null(QuestManager.currentQuest);
            Assert.Equal("GameplayMusic", Music.clip.name);
        }

        DependencyManager.sceneLoader.LoadScene(Scene.MainMenu);
        EngineHost.RunSeconds(0.2f);
        var menu = Object.FindObjectOfType<MainMenuController>();
        menu.StartTestMode();
        Quest test = DependencyManager.questManager.testQuest;
        Assert.Same(test, QuestManager.currentQuest);
        // Test mode stores the quest's moneyForItems as the player's money.
        Assert.Equal(test.moneyForItems, PlayerPrefs.GetInt("PlayerMoney"));
        // Test mode loads with the extra wait, so the screen is still up at 4.9 s.
        EngineHost.RunSeconds(4.9f);
        Assert.Equal("TestHouse", EngineHost.ActiveSceneName);
        Assert.True(Loading);

        menu.QuitGame();
        // The quit request is recorded by the host instead of ending the process.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void LanguageButtonsChangeWhatTheTranslationsReturn()
    {
        Boot();
        EngineHost.RunSeconds(0.2f);
        var menu = Object.FindObjectOfType<MainMenuController>();
        // English comes last, so the loop ends with the language back on English.
        var cases = new (System.Action, Language, string)[] { (menu.SetPolishLanguage, Language.Polish, "Wersja 1"), (menu.SetFrenchLanguage, Language.French, "Version 1"),
            (menu.SetGermanLanguage, Language.German, "Version 1"), (menu.SetItalianLanguage, Language.Italian, "Versione 1"),
            (menu.SetSpanishLanguage, Language.Spanish, "Versión 1"), (menu.SetEnglishLanguage, Language.English, "Version 1") };
        foreach (var (set, language, version) in cases)
        {
            set();
            Assert.Equal(language, TranslationManager.currentLanguage);
            Assert.Equal(version, DependencyManager.translationManager.GetTranslationForKeyWithParameter("Version", "1"));
        }
    }

    [Fact]
    public void TranslationKeysMatchInAnyCaseTakeTheParameterAndMissingOnesLogAnError()
    {
        Boot();
        TranslationManager translations = DependencyManager.translationManager;
        // Keys are matched whatever their case.
        Assert.Equal(translations.GetTranslationForKey("Version"), translations.GetTranslationForKey("vERSION"));
        Assert.Equal("Press E to use", translations.GetTranslationForKeyWithParameter("PressXToUse", "E"));
        var upper = Resources.Load<TranslationsDictionary>("TranslationsDictionary");
        // An entry added at runtime to the loaded dictionary is found, and its {X} is replaced by
        // the parameter.
        upper.translations[0].translations.Add(new TranslationEntry("Upper", "Hold {X}", "", "", "", "", ""));
        Assert.Equal("Hold Q", translations.GetTranslationForKeyWithParameter("Upper", "Q"));

        Assert.Equal("", translations.GetTranslationForKey("NoSuchKey"));
        // A missing key returns an empty string and logs an error that names the key in upper
        // case.
        Assert.Contains(EngineHost.Log, l => l.type == LogType.Error && l.message.Contains("NOSUCHKEY"));
    }
}
