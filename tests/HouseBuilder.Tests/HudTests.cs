/*
 * Checks the money and experience HUD counters against their managers. `MoneyHud` builds a counter
 * with a floating-text prefab, and `Floating` reads the texts spawned under the counter's
 * `floatingTextParent`. The money tests show a roll of about one second on unscaled time, during
 * which each change spawns a signed coloured label that rises and fades. A change mid-roll
 * restarts from the shown value, and a disabled counter spawns nothing and shows the total at once
 * when re-enabled. The experience tests cover the level bands, the bar's range, level-up events
 * and refused negative totals.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests : UiTest
{
    private static MoneyCounter MoneyHud()
    {
        var prefab = Scenery.Make<MoneyFloatingText>("FloatingText");
        return Scenery.Make<MoneyCounter>("Money", null, ("floatingTextPrefab", prefab));
    }

    /// <summary>
    /// Enumerating a `Transform` yields its direct children, one per live floating text.
    /// </summary>
    private static List<Transform> Floating(MoneyCounter counter) =>
        EngineHost.Get<Transform>(counter, "floatingTextParent").Cast<Transform>().ToList();

    [Fact]
    public void MoneyRollsOnUnscaledTimeWithTheCoinSoundAndAFloatingText()
    {
        // Set before boot so the money manager starts from 100 and the counter first shows "100".
        PlayerPrefs.SetInt("PlayerMoney", 100);
        BootToMenu();
        AudioSource sound = Source("soundSource");
        ListSound(Sound.GettingMoney, 0.5f);
        MoneyManager money = DependencyManager.moneyManager;
        MoneyCounter counter = MoneyHud();
        TMP_Text text = counter.GetComponent<TMP_Text>();
        Assert.Equal("100", text.text);

        // Game time is frozen; the roll and the floating text must still advance on unscaled time.
        Time.timeScale = 0f;
        money.AddMoney(200);
        Transform floating = Assert.Single(Floating(counter));
        TMP_Text label = floating.GetComponentInChildren<TMP_Text>();
        // A gain shows "+200" in green, starts the label at y -100 and plays the money sound.
        Assert.Equal(("+200", Color.green, -100f, true), (label.text, label.color, floating.localPosition.y, sound.isPlaying));
        EngineHost.RunSeconds(0.5f);
        // Halfway through the roll the shown value is near 100 + 200 × 0.5 = 200.
        Assert.InRange(long.Parse(text.text), 190, 210);
        EngineHost.RunSeconds(0.55f);
        // After 1.05 s the roll is done at 300 and the label has risen to y 0; it then fades and
        // is gone by about 1.35 s.
        Assert.Equal(("300", 0f), (text.text, floating.localPosition.y));
        EngineHost.RunSeconds(0.25f);
        Assert.InRange(label.color.a, 0.01f, 0.99f);
        EngineHost.RunSeconds(0.3f);
        Assert.Empty(Floating(counter));

        money.SubtractMoney(50);
        label = Assert.Single(Floating(counter)).GetComponentInChildren<TMP_Text>();
        // A loss shows "-50" in red without the sound.
        Assert.Equal(("-50", Color.red, false), (label.text, label.color, sound.isPlaying));
        EngineHost.RunSeconds(1.1f);
        Assert.Equal("250", text.text);
    }

    [Fact]
    public void AChangeMidRollRestartsFromTheShownValueAndADisabledCounterStopsListening()
    {
        BootToMenu();
        MoneyManager money = DependencyManager.moneyManager;
        MoneyCounter counter = MoneyHud();
        TMP_Text text = counter.GetComponent<TMP_Text>();
        money.AddMoney(1000);
        EngineHost.RunSeconds(0.5f);
        money.SetMoney(0);
        EngineHost.RunSeconds(0.5f);
        // The roll had shown about 500 of 1000 when the total was set to 0. The new roll starts
        // from 500, so halfway it reads near 250.
        Assert.InRange(long.Parse(text.text), 240, 260);
        EngineHost.RunSeconds(0.55f);
        Assert.Equal("0", text.text);

        counter.gameObject.SetActive(false);
        // While the counter is disabled, a change spawns no floating text.
        money.AddMoney(40);
        Assert.Empty(Floating(counter));
        counter.gameObject.SetActive(true);
        // On enable, the counter jumps straight to the total of 40 without a roll.
        Assert.Equal("40", text.text);
        money.AddMoney(2);
        EngineHost.RunSeconds(1.1f);
        Assert.Equal("42", text.text);
        Assert.Single(Floating(counter));
    }

    [Fact]
    public void TheLevelAndBarFollowTheTotalAndEachRiseRaisesLevelChanged()
    {
        BootToMenu();
        ExperienceManager experience = DependencyManager.experienceManager;
        var levels = new List<int>();
        experience.onLevelChanged.AddListener(levels.Add);
        experience.SetExperience(300);
        var counter = Scenery.Make<ExperienceCounter>("Experience");
        Slider bar = EngineHost.Get<Slider>(counter, "experienceBar");
        TMP_Text level = EngineHost.Get<TMP_Text>(counter, "levelValue");
        EngineHost.RunFrames(1);
        // 300 experience is level 3, whose band runs from 250 to 500.
        Assert.Equal(("3", 250f, 500f, 300f), (level.text, bar.minValue, bar.maxValue, bar.value));

        experience.AddExperience(800);
        EngineHost.RunSeconds(1.05f);
        Assert.Equal(("5", 1000f, 2500f, 1100f), (level.text, bar.minValue, bar.maxValue, bar.value));
        // Rising from 300 to 1100 crosses two thresholds and raises `onLevelChanged` for 4 and 5;
        // the band becomes 1000–2500.
        Assert.Equal(new[] { 4, 5 }, levels);

        experience.SubtractExperience(1000);
        EngineHost.RunSeconds(1.05f);
        Assert.Equal(("2", 100f, 250f, 100f), (level.text, bar.minValue, bar.maxValue, bar.value));
        // Dropping to 100 gives level 2 (band 100–250) and raises no further event.
        Assert.Equal(new[] { 4, 5 }, levels);
    }

    [Fact]
    public void NegativeTotalsAreRefusedAndLevelsTurnAtTheirThresholds()
    {
        BootToMenu();
        ExperienceManager experience = DependencyManager.experienceManager;
        experience.SetExperience(50);
        experience.SubtractExperience(60);
        experience.SetExperience(-5);
        // Both a subtraction below zero and a negative total are refused, so 50 stays.
        Assert.Equal(50, experience.CurrentExperience);
        // Each level begins at its threshold: 99 is still level 1, 100 is 2, 249 is still 2.
        Assert.Equal(new[] { 1, 2, 2, 11, 12 }, new[] { 99, 100, 249, 20000, 268435880 }.Select(experience.GetCurrentLevel));
        // The band just below 268435880 ends at that threshold.
        Assert.Equal(268435880, experience.GetExperienceData(268435879).sliderMaxValue);
    }
}
