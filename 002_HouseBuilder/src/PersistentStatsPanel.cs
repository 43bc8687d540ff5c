/*
 * On Start, reloads the persistent totals from the stats manager and writes each one into its own
 * text field. Each field gets a translated label, a colon and a yellow-tagged value. The texts are
 * built once, and this class does not refresh them after Start.
 */
using TMPro;
using UnityEngine;

public class PersistentStatsPanel : MonoBehaviour
{
    [SerializeField] private TMP_Text totalCompletionTimeText;
    [SerializeField] private TMP_Text totalCableLengthText;
    [SerializeField] private TMP_Text totalBulbsScrewedText;
    [SerializeField] private TMP_Text totalFusesUsedText;
    [SerializeField] private TMP_Text totalChannelsMadeText;
    [SerializeField] private TMP_Text totalItemsPurchasedText;
    [SerializeField] private TMP_Text totalScrewsScrewedText;
    private void Start()
    {
        LoadPersistentStats();
    }

    private void LoadPersistentStats()
    {
        // Reloads the stored totals before any getter below is read.
        DependencyManager.statsManager.LoadPersistentStats();
        System.TimeSpan totalCompletionTime = DependencyManager.statsManager.GetTotalCompletionTime();
        float totalCableLength = DependencyManager.statsManager.GetTotalCableLength();
        int totalBulbsScrewed = DependencyManager.statsManager.GetTotalBulbsScrewed();
        int totalFusesUsed = DependencyManager.statsManager.GetTotalFusesUsed();
        int totalChannelsMade = DependencyManager.statsManager.GetTotalChannelsMade();
        int totalItemsPurchased = DependencyManager.statsManager.GetTotalItemsPurchased();
        int totalScrewsScrewed = DependencyManager.statsManager.GetTotalScrewsScrewed();

        // The whole time is shown in minutes and seconds, so 1:05:03 displays as 65 minutes 3
        // seconds. The yellow tag is never closed, so the value and unit are both
        // coloured.
        totalCompletionTimeText.text = DependencyManager.translationManager.GetTranslationForKey("TotalCompetitionTime") + ": <color=yellow> " + ((int)totalCompletionTime.TotalMinutes).ToString() + " " + DependencyManager.translationManager.GetTranslationForKey("Minutes") + " " + totalCompletionTime.Seconds.ToString() + " " + DependencyManager.translationManager.GetTranslationForKey("Seconds");
        // F2 keeps two decimals, so a cable length of 3.456 is shown as 3.46 followed by the
        // translated metres unit.
        totalCableLengthText.text = DependencyManager.translationManager.GetTranslationForKey("TotalCableLength") + ": <color=yellow>" + totalCableLength.ToString("F2") + " " + DependencyManager.translationManager.GetTranslationForKey("Meters");
        // The count lines use the default integer format and have no unit text.
        totalBulbsScrewedText.text = DependencyManager.translationManager.GetTranslationForKey("TotalBulbsScrewed") + ": <color=yellow>" + totalBulbsScrewed.ToString();
        totalFusesUsedText.text = DependencyManager.translationManager.GetTranslationForKey("TotalFusesUsed") + ": <color=yellow>" + totalFusesUsed.ToString();
        totalChannelsMadeText.text = DependencyManager.translationManager.GetTranslationForKey("TotalChannelsMade") + ": <color=yellow>" + totalChannelsMade.ToString();
        totalItemsPurchasedText.text = DependencyManager.translationManager.GetTranslationForKey("TotalItemsPurchased") + ": <color=yellow>" + totalItemsPurchased.ToString();
        totalScrewsScrewedText.text = DependencyManager.translationManager.GetTranslationForKey("TotalScrewsScrewed") + ": <color=yellow>" + totalScrewsScrewed.ToString();
    }
}
