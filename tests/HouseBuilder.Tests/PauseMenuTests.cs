/*
 * Tests the pause menu's exit flow. The confirmation panel shown depends on whether a quest is
 * current, and the language buttons are checked. Leaving is checked for the money it leaves and
 * for loading the main menu.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PauseMenuTests : UiTest
{
    [Fact]
    public void LeavingAQuestAsksFirstThenTakesItsMoneyBackAndOpensTheMenuAndTheLanguageButtonsSwitch()
    {
        PlayerPrefs.SetInt("PlayerMoney", 700);
        BootToMenu();
        Object.FindObjectOfType<MainMenuController>().StartTestMode();
        EngineHost.RunSeconds(5.2f);
        var pause = Scenery.Make<PauseController>("PauseMenu");
        // Buttons are found by the pause method they trigger, so the clicks go through the UI
        // rather than direct calls.
        Button exit = ButtonFor(pause, pause.ShowExitValidationPanel), no = ButtonFor(pause, pause.HideExitValidationPanel), yes = ButtonFor(pause, pause.BackToMenu);
        Click(exit);
        Assert.Equal((true, false), (pause.questExitValidationPanel.activeSelf, pause.sandboxExitValidationPanel.activeSelf));
        Click(no);
        Assert.Equal((false, false), (pause.questExitValidationPanel.activeSelf, pause.sandboxExitValidationPanel.activeSelf));
        foreach (Language language in new[] { Language.Polish, Language.French, Language.German, Language.Italian, Language.Spanish, Language.English })
        {
            // The delegate is built from the method named Set plus the enum value, so every listed
            // language needs a matching pause method.
            Click(ButtonFor(pause, (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), pause, $"Set{language}Language")));
            Assert.Equal(language, TranslationManager.currentLanguage);
        }
        Click(exit);
        Click(yes);
        EngineHost.RunSeconds(0.2f);
        // After leaving the quest, both the manager and PlayerPrefs hold the 700 set before it,
        // and the main menu scene and music are active.
        Assert.Equal((700, 700, "MainMenu", "MenuMusic"), (DependencyManager.moneyManager.Money, PlayerPrefs.GetInt("PlayerMoney"), EngineHost.ActiveSceneName, Music.clip.name));
    }

    [Fact]
    public void AShortBalanceDropsToZeroAndOutsideAQuestMoneyStays()
    {
        BootToMenu();
        var pause = Scenery.Make<PauseController>("PauseMenu");
        MoneyManager money = DependencyManager.moneyManager;
        QuestManager.currentQuest = DependencyManager.questManager.testQuest;
        // With a quest current, leaving is expected to take money back and stop at 0 rather than
        // go negative.
        money.SetMoney(1200);
        pause.BackToMenu();
        Assert.Equal(0, money.Money);

        // With no quest, the sandbox panel is used instead, and the 300 balance survives the
        // return to the menu.
        QuestManager.currentQuest = null;
        money.SetMoney(300);
        pause.ShowExitValidationPanel();
        Assert.Equal((false, true), (pause.questExitValidationPanel.activeSelf, pause.sandboxExitValidationPanel.activeSelf));
        pause.HideExitValidationPanel();
        Assert.False(pause.sandboxExitValidationPanel.activeSelf);
        pause.BackToMenu();
        EngineHost.RunSeconds(0.2f);
        Assert.Equal((300, "MainMenu"), (money.Money, EngineHost.ActiveSceneName));
    }
}
