using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseMenuTests : UiTest
{
    [Fact]
    public void LeavingAQuestAsksFirstThenTakesItsMoneyBackAndOpensTheMenu()
    {
        PlayerPrefs.SetInt("PlayerMoney", 700);
        BootToMenu();
        Object.FindObjectOfType<MainMenuController>().StartTestMode();
        EngineHost.RunSeconds(5.2f);
        var pause = Scenery.Make<PauseController>("PauseMenu");
        Button exit = ButtonFor(pause, pause.ShowExitValidationPanel), no = ButtonFor(pause, pause.HideExitValidationPanel), yes = ButtonFor(pause, pause.BackToMenu);

        Click(exit);
        Assert.True(pause.questExitValidationPanel.activeSelf);
        Assert.False(pause.sandboxExitValidationPanel.activeSelf);
        Click(no);
        Assert.False(pause.questExitValidationPanel.activeSelf || pause.sandboxExitValidationPanel.activeSelf);
        Click(exit);
        Click(yes);
        Assert.Equal(700, DependencyManager.moneyManager.Money);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
        Assert.Equal("MenuMusic", Music.clip.name);
        Assert.Equal(700, PlayerPrefs.GetInt("PlayerMoney"));
    }

    [Fact]
    public void AShortBalanceDropsToZeroAndOutsideAQuestMoneyStays()
    {
        BootToMenu();
        var pause = Scenery.Make<PauseController>("PauseMenu");
        MoneyManager money = DependencyManager.moneyManager;
        QuestManager.currentQuest = DependencyManager.questManager.testQuest;
        money.SetMoney(1200);
        pause.BackToMenu();
        Assert.Equal(0, money.Money);

        QuestManager.currentQuest = null;
        money.SetMoney(300);
        pause.ShowExitValidationPanel();
        Assert.True(pause.sandboxExitValidationPanel.activeSelf);
        Assert.False(pause.questExitValidationPanel.activeSelf);
        pause.BackToMenu();
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(300, money.Money);
        Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
    }

    [Fact]
    public void TheSixLanguageButtonsSwitchTheLanguage()
    {
        BootToMenu();
        var pause = Scenery.Make<PauseController>("PauseMenu");
        foreach (var (set, language) in new (UnityEngine.Events.UnityAction, Language)[] { (pause.SetPolishLanguage, Language.Polish), (pause.SetFrenchLanguage, Language.French),
            (pause.SetGermanLanguage, Language.German), (pause.SetItalianLanguage, Language.Italian), (pause.SetSpanishLanguage, Language.Spanish), (pause.SetEnglishLanguage, Language.English) })
        {
            Click(ButtonFor(pause, set));
            Assert.Equal(language, TranslationManager.currentLanguage);
        }
    }
}
