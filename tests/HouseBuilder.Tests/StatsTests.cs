/*
 * Checks how session statistics join the totals stored in PlayerPrefs and how the stats panel
 * shows those totals translated. Session counters are fed through StatsManager;
 * LoadPersistentStats reads the stored totals, and SavePersistentStats writes them with the
 * session added.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;

public class StatsTests : UiTest
{
    [Fact]
    public void TheSessionIsAddedToTheStoredTotalsAndThePanelShowsThemTranslated()
    {
        PlayerPrefs.SetString("TotalCompletionTime", "00:10:00");
        PlayerPrefs.SetFloat("TotalCableLength", 2.5f);
        PlayerPrefs.SetInt("TotalBulbsScrewed", 4);
        BootToMenu();
        StatsManager stats = DependencyManager.statsManager;
        stats.SetCompletionTime(new TimeSpan(1, 5, 3));
        stats.AddCableLength(1.25f);
        stats.AddBulbScrewed();
        stats.AddFuseUsed();
        stats.AddChannelMade();
        stats.AddItemPurchased();
        stats.AddItemPurchased();
        stats.AddScrewScrewed();
        // Loading comes after the session counts and before saving, and the sums below show both
        // are kept.
        stats.LoadPersistentStats();
        stats.SavePersistentStats();
        // 00:10:00 plus 01:05:03 gives 01:15:03, 2.5 plus 1.25 gives 3.75, and 4 plus one bulb
        // gives 5.
        Assert.Equal(("01:15:03", 3.75f, 5, 1, 1, 2, 1), (PlayerPrefs.GetString("TotalCompletionTime"), PlayerPrefs.GetFloat("TotalCableLength"), PlayerPrefs.GetInt("TotalBulbsScrewed"),
            PlayerPrefs.GetInt("TotalFusesUsed"), PlayerPrefs.GetInt("TotalChannelsMade"), PlayerPrefs.GetInt("TotalItemsPurchased"), PlayerPrefs.GetInt("TotalScrewsScrewed")));

        DependencyManager.translationManager.SetLanguage(Language.Polish);
        var panel = Scenery.Make<PersistentStatsPanel>("Stats");
        EngineHost.RunFrames(1);
        string Shown(string field) => EngineHost.Get<TMP_Text>(panel, field).text;
        // The time shows in whole minutes, 01:15:03 giving 75 minutes 3 seconds.
        Assert.Equal("Czas ukończenia: <color=yellow> 75 minut 3 sekund", Shown("totalCompletionTimeText"));
        Assert.Equal($"Położony kabel: <color=yellow>{3.75f:F2} metrów", Shown("totalCableLengthText"));
        Assert.EndsWith(": <color=yellow>2", Shown("totalItemsPurchasedText"));
    }

    [Fact]
    public void AResetSessionAddsNothingMoreAndANewTimeReplacesTheOld()
    {
        BootToMenu();
        StatsManager stats = DependencyManager.statsManager;
        stats.AddScrewScrewed();
        stats.SetCompletionTime(TimeSpan.FromMinutes(3));
        stats.SetCompletionTime(TimeSpan.FromMinutes(2));
        stats.SavePersistentStats();
        stats.ResetStats();
        stats.SavePersistentStats();
        // The later time of two minutes replaces three, and the save after the reset adds no more
        // screws.
        Assert.Equal(("00:02:00", 1, TimeSpan.Zero), (PlayerPrefs.GetString("TotalCompletionTime"), PlayerPrefs.GetInt("TotalScrewsScrewed"), stats.GetCompletionTime()));
    }
}
