/*
 * Presents the end-of-quest summary after full completion. It hides the gameplay canvases and
 * inventory, opens its overlay and counts the run's stats up from zero over animationDuration. The
 * stats are read once when the animation starts, and the persistent totals are updated before any
 * counting. Its two buttons either restart the same quest through QuestManager.StartQuest, or
 * clear the active quest and return to the main menu. Both first reset the objective counts.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using EssentialAssets.UI;

public class QuestSummaryPanel : Singleton<QuestSummaryPanel>
{
    [SerializeField]
    private TMP_Text completionTimeText;
    [SerializeField]
    private TMP_Text cableLengthText;
    [SerializeField]
    private TMP_Text bulbsScrewedText;
    [SerializeField]
    private TMP_Text fusesUsedText;
    [SerializeField]
    private TMP_Text groovesMadeText;
    [SerializeField]
    private TMP_Text itemsPurchasedText;
    [SerializeField]
    private TMP_Text screwsScrewedText;
    [Space]
    [SerializeField]
    private float animationDuration = 2f;
    [SerializeField]
    private CanvasOverlay canvasOverlay;
    [Space]
    [SerializeField]
    private GameObject gameplayCanvases;

    private void Start() {
        // The panel starts closed, and QuestManager.HandleQuestFinishing opens it.
        Singleton<QuestSummaryPanel>.Instance.HideSummaryPanel();
    }

    public void ShowSummaryPanel()
    {
        gameplayCanvases.SetActive(false);
        StartCoroutine(AnimateSummaryStats());
        canvasOverlay.ForceOpen();
        Singleton<InventoryController>.Instance.gameObject.SetActive(false);
        Singleton<Crosshair>.Instance.SetCursorActivity(true);
    }

    public void HideSummaryPanel()
    {
        canvasOverlay.Close();
    }

    private IEnumerator AnimateSummaryStats()
    {
        // The values are captured once, so later stat changes do not alter the numbers being
        // counted up.
        TimeSpan completionTime = DependencyManager.statsManager.GetCompletionTime();
        float cableLength = DependencyManager.statsManager.GetCableLength();
        int bulbsScrewed = DependencyManager.statsManager.GetBulbsScrewed();
        int fusesUsed = DependencyManager.statsManager.GetFusesUsed();
        int groovesMade = DependencyManager.statsManager.GetChannelsMade();
        int itemsPurchased = DependencyManager.statsManager.GetItemsPurchased();
        int screwsScrewed = DependencyManager.statsManager.GetScrewsScrewed();

        // Stats are saved before the animation, so leaving the scene before it finishes still
        // keeps them. The totals are loaded first, since saving adds to those in memory.
        DependencyManager.statsManager.LoadPersistentStats();
        DependencyManager.statsManager.SavePersistentStats();

        float elapsedTime = 0f;

        while (elapsedTime < animationDuration)
        {
            elapsedTime += Time.deltaTime;
            // Clamped so the frame where elapsedTime passes the duration shows the final values
            // without overshooting.
            float progress = Mathf.Clamp01(elapsedTime / animationDuration);

            // The whole time is shown in minutes and seconds, so hours count as minutes. For
            // example, 1:05:30 shows as 65 minutes 30 seconds.
            completionTimeText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalCompetitionTime")}: " + $"{(int)(completionTime.TotalMinutes * progress)} {DependencyManager.translationManager.GetTranslationForKey("Minutes")} " + $"{(int)(completionTime.Seconds * progress)} {DependencyManager.translationManager.GetTranslationForKey("Seconds")}";
            cableLengthText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalCableLength")}: " + $"<color=yellow>{cableLength * progress:F2} {DependencyManager.translationManager.GetTranslationForKey("Meters")}</color>";
            // The counters round to whole numbers: 7 bulbs at progress 0.5 give 3.5, and
            // RoundToInt shows 4. Cable length above keeps two decimals.
            bulbsScrewedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalBulbsScrewed")}: " + $"<color=yellow>{Mathf.RoundToInt(bulbsScrewed * progress)}</color>";
            fusesUsedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalFusesUsed")}: " + $"<color=yellow>{Mathf.RoundToInt(fusesUsed * progress)}</color>";
            groovesMadeText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalChannelsMade")}: " + $"<color=yellow>{Mathf.RoundToInt(groovesMade * progress)}</color>";
            itemsPurchasedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalItemsPurchased")}: " + $"<color=yellow>{Mathf.RoundToInt(itemsPurchased * progress)}</color>";
            screwsScrewedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalScrewsScrewed")}: " + $"<color=yellow>{Mathf.RoundToInt(screwsScrewed * progress)}</color>";

            yield return null;
        }

        // The exact values are written after the loop so they appear even when animationDuration
        // is zero or less and the loop never runs.
        completionTimeText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalCompetitionTime")}: " + $"{(int)completionTime.TotalMinutes} {DependencyManager.translationManager.GetTranslationForKey("Minutes")} " + $"{completionTime.Seconds} {DependencyManager.translationManager.GetTranslationForKey("Seconds")}";
        cableLengthText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalCableLength")}: " + $"<color=yellow>{cableLength:F2} {DependencyManager.translationManager.GetTranslationForKey("Meters")}</color>";
        bulbsScrewedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalBulbsScrewed")}: " + $"<color=yellow>{bulbsScrewed}</color>";
        fusesUsedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalFusesUsed")}: " + $"<color=yellow>{fusesUsed}</color>";
        groovesMadeText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalChannelsMade")}: " + $"<color=yellow>{groovesMade}</color>";
        itemsPurchasedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalItemsPurchased")}: " + $"<color=yellow>{itemsPurchased}</color>";
        screwsScrewedText.text = $"{DependencyManager.translationManager.GetTranslationForKey("TotalScrewsScrewed")}: " + $"<color=yellow>{screwsScrewed}</color>";
    }

    public void RestartQuest()
    {
        // StartQuest resets the counts again, adds moneyForItems again and reloads the quest
        // scene.
        QuestManager.currentQuest.ResetQuest();
        HideSummaryPanel();
        DependencyManager.questManager.StartQuest(QuestManager.currentQuest);
    }

    public void ReturnToMenu()
    {
        QuestManager.currentQuest.ResetQuest();
        // Cleared so that scripts in later scenes, such as QuestProgressBar and
        // QuestSceneActivator, see no active quest.
        QuestManager.currentQuest = null;
        HideSummaryPanel();
        DependencyManager.sceneLoader.LoadScene(Scene.MainMenu);
    }
}
