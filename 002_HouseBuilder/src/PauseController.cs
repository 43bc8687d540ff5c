/*
 * Runs the pause menu. It shows the quest or sandbox exit confirmation depending on
 * QuestManager.currentQuest, returns to the main menu, and sets the translation language through
 * six one-line setters.
 */
using UnityEngine;

public class PauseController : MonoBehaviour
{
    public GameObject questExitValidationPanel;
    public GameObject sandboxExitValidationPanel;

    // Called on QuestExitButton
    public void ShowExitValidationPanel()
    {
        // Check if player is in quest or sandbox and enables proper panel
        questExitValidationPanel.SetActive(QuestManager.currentQuest != null);
        // The two conditions are complements, so exactly one of the panels ends up visible.
        sandboxExitValidationPanel.SetActive(QuestManager.currentQuest == null);
    }
    // Called on ExitPanelNoButton
    public void HideExitValidationPanel()
    {
        // Both panels are hidden, whichever one was shown.
        questExitValidationPanel.SetActive(false);
        sandboxExitValidationPanel.SetActive(false);
    }

    // Called on ConfirmBackToMainMenuButton
    public void BackToMenu()
    {
        // If quest fee was not subtracted then reset player money
        if (QuestManager.currentQuest != null && !DependencyManager.moneyManager.SubtractMoney(QuestManager.currentQuest.moneyForItems))
            DependencyManager.moneyManager.SetMoney(0);

            // Only SetMoney(0) belongs to the if; the main menu loads in every case. For example,
            // with 100 held and a quest fee of 150, the subtraction fails and the balance becomes
            // 0 before the scene loads.
            DependencyManager.sceneLoader.LoadScene(Scene.MainMenu, false);
    }

    public void SetEnglishLanguage()
    {
        // Each setter passes one fixed Language value to the translation manager and does nothing
        // else.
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
}
