/*
 * Checks small UI parts in the booted menu: a panel controller showing one panel, a toggle group
 * reporting flips, a sub-panel label recolouring, a scroll adjuster resetting on disable, the FPS
 * label, the progress circle and the wheel-driven time scale.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

public class UiPartsTests : UiTest
{
    [Fact]
    public void MenuPartsShowOnePanelFlipTogglesRecolourLabelsAndResetScrolls()
    {
        BootToMenu();
        var menu = Scenery.Make<PanelController>("Menu");
        var panels = new List<Panel> { Scenery.Make<Panel>("Main", menu.transform), Scenery.Make<Panel>("Settings", menu.transform), Scenery.Make<Panel>("Stats", menu.transform) };
        EngineHost.Set(menu, "panels", panels);
        EngineHost.RunFrames(1);
        // After one frame only the first panel is active; ShowPanel activates the given one and
        // hides the rest.
        Assert.Equal(new[] { true, false, false }, panels.ConvertAll(p => p.gameObject.activeSelf));
        Click(ButtonFor(menu, () => menu.ShowPanel(panels[2])));
        Assert.Equal(new[] { false, false, true }, panels.ConvertAll(p => p.gameObject.activeSelf));

        var group = Scenery.Make<ToggleGroup>("Tools");
        var toggle = Scenery.Make<ToggleButton>("Grid", group.transform, ("group", group));
        var told = new List<bool>();
        // The group reports the toggle's state after each flip: true, then false.
        group.onToggleStateChanged.AddListener(b => told.Add(b.state));
        var flip = ButtonFor(toggle, toggle.ChangeToggleState);
        Click(flip);
        Click(flip);
        Assert.Equal(new[] { true, false }, told);

        var sub = Scenery.Make<SubPanel>("Graphics");
        var label = Scenery.Make<SubPanelLabel>("GraphicsLabel", null, ("subPanel", sub), ("activeColor", Color.yellow), ("inactiveColor", Color.gray));
        TMP_Text text = EngineHost.Get<TMP_Text>(label, "label");
        EngineHost.RunFrames(1);
        // The label takes the inactive colour while its sub-panel is hidden and the active colour
        // when shown.
        sub.gameObject.SetActive(false);
        Assert.Equal(Color.gray, text.color);
        sub.gameObject.SetActive(true);
        Assert.Equal(Color.yellow, text.color);

        var scroll = Scenery.Make<ScrollContentAdjuster>("Shop", null, ("contents", new List<RectTransform> { Scenery.Make<RectTransform>("Tools") }));
        scroll.contents.ForEach(c => c.anchoredPosition = new Vector2(0, 340));
        // Disabling the adjuster moves every content back to the origin.
        scroll.gameObject.SetActive(false);
        Assert.All(scroll.contents, c => Assert.Equal(Vector2.zero, c.anchoredPosition));
    }

    [Fact]
    public void TheFpsShowsAndTheProgressCircleFills()
    {
        BootToMenu();
        Scenery.Make<FPSCounter>("Fps");
        Time.timeScale = 0.2f;
        EngineHost.RunSeconds(2f);
        Assert.Equal("50 fps", Assert.Single(EngineHost.GuiLabels));

        // The circle's fill amount takes the value given to SetProgress.
        DependencyManager.actionProgressManager.SetProgress(0.4f);
        Assert.Equal(0.4f, EngineHost.Get<UnityEngine.UI.Image>(DependencyManager.actionProgressManager, "progressCircle").fillAmount);
    }

    [Fact]
    public void TheWheelStepsTheTimeScaleBetweenATenthAndOneAndQuittingRestoresIt()
    {
        BootToMenu();
        TMP_Text text = Scenery.Make<TextMeshProUGUI>("TimeScale");
        text.gameObject.AddComponent<AdjustTimeScale>();
        void Wheel(float delta, int times)
        {
            for (int i = 0; i < times; i++) { EngineHost.Scroll(delta); EngineHost.RunFrames(1); }
        }
        // Five steps of −0.1 from 1 give 0.5, and the fixed step follows it: 0.02 × 0.5 = 0.01.
        // Six more stop at 0.1 instead of −0.1, and twelve upward stop at 1; rounding absorbs
        // float drift.
        Wheel(-0.1f, 5);
        Assert.Equal(("Time Scale : 0.5", 0.01), (text.text, Math.Round(Time.fixedDeltaTime, 4)));
        Wheel(-0.1f, 6);
        Assert.Equal(("Time Scale : 0.1", 0.1), (text.text, Math.Round(Time.timeScale, 2)));
        Wheel(0.1f, 12);
        Assert.Equal(("Time Scale : 1", 1.0), (text.text, Math.Round(Time.timeScale, 2)));
        // Quitting restores a time scale of 1 and a fixed step of 0.02.
        UnityEngine.Object.FindObjectOfType<MainMenuController>().QuitGame();
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
    }
}
