/*
 * Holds the handlers for the main menu buttons. Start unlocks and shows the cursor and lets the
 * shop allow repeat purchases while keeping bought items listed. Each sandbox start marks the
 * gameplay tutorial as passed, resets and clears any current quest, then loads its house scene
 * through the Scene overload, which also records that scene as current. Test mode starts the test
 * quest instead, and the remaining handlers switch the language or quit.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    private void Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        DependencyManager.shopManager.allowMultiPurchases = true;
        DependencyManager.shopManager.hideItemAfterPurchasing = false;
    }


    public void StartSandboxModeEconomicHouse()
    {
        // The static flag is set before the load begins, so it is already true when the house
        // scene comes up.
        TutorialManager.gameplayTutorialPassed = true;

        // The old quest is reset before its reference is dropped, so a sandbox session begins with
        // no quest assigned.
        if (QuestManager.currentQuest != null)
        {
            QuestManager.currentQuest.ResetQuest();
            QuestManager.currentQuest = null;
        }

        DependencyManager.sceneLoader.LoadScene(Scene.EconomicHouse);
    }

    public void StartSandboxModeContainerHouse()
    {
        TutorialManager.gameplayTutorialPassed = true;

        if (QuestManager.currentQuest != null)
        {
            QuestManager.currentQuest.ResetQuest();
            QuestManager.currentQuest = null;
        }

        DependencyManager.sceneLoader.LoadScene(Scene.ContainerHouse);
    }

    public void StartSandboxModeMansonaryHouse()
    {
        TutorialManager.gameplayTutorialPassed = true;

        if (QuestManager.currentQuest != null)
        {
            QuestManager.currentQuest.ResetQuest();
            QuestManager.currentQuest = null;
        }

        DependencyManager.sceneLoader.LoadScene(Scene.MansonaryHouse);
    }

    public void StartSandboxModeModernHouse()
    {
        TutorialManager.gameplayTutorialPassed = true;

        if (QuestManager.currentQuest != null)
        {
            QuestManager.currentQuest.ResetQuest();
            QuestManager.currentQuest = null;
        }

        DependencyManager.sceneLoader.LoadScene(Scene.ModernHouse);
    }


    public void StartTestMode()
    {
        // Unlike the sandbox starts, this loads no scene and does not clear the current quest;
        // what happens next is up to StartQuest.
        TutorialManager.gameplayTutorialPassed = true;

        DependencyManager.questManager.StartQuest(DependencyManager.questManager.testQuest);
    }


    public void SetEnglishLanguage()
    {
        DependencyManager.translationManager.SetLanguage(Language.English);
    }


    public void SetPolishLanguage()
    {
        DependencyManager.translationManager.SetLanguage(Language.Polish);
    }


    public void SetFrenchLanguage()
    {
        DependencyManager.translationManager.SetLanguage(Language.French);
    }


    public void SetGermanLanguage()
    {
        DependencyManager.translationManager.SetLanguage(Language.German);
    }


    public void SetItalianLanguage()
    {
        DependencyManager.translationManager.SetLanguage(Language.Italian);
    }


    public void SetSpanishLanguage()
    {
        DependencyManager.translationManager.SetLanguage(Language.Spanish);
    }


    public void QuitGame()
    {
        // Application.Quit has no effect when running inside the Unity Editor.
        Application.Quit();
    }
}
