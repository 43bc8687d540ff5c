/*
 * Checks the settings flow from stored PlayerPrefs to what the game applies. Values are written
 * before BootToMenu so the boot reads them. Gameplay then builds the objects the settings adjuster
 * acts on, and Panel builds the settings panel. Panel hooks each control's value change to its
 * handler by reflection, so setting a control's value in a test runs the handler the UI would run.
 * The first test checks display, apply and store after a frame. The second checks defaults,
 * fallbacks for stored values out of range, and that an unloaded scene stops reacting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class SettingsTests : UiTest
{
    /// <summary>A gameplay scene's settings part: player, main camera, volume, URP assets, HUD.</summary>
    private static (SettingsAdjuster, HudScaleAdjuster) Gameplay()
    {
        (SettingsAdjuster adjuster, HudScaleAdjuster scaler) = (null, null);
        // The callback assigns the captured locals, so the tuple returned below holds the
        // components only after BuildScene has run it.
        EngineHost.BuildScene(() =>
        {
            Scenery.Make<CameraMovement>("Player");
            // The camera carries URP's additional camera data, which CameraData later reads for
            // antialiasing and shadow rendering.
            Camera camera = Scenery.Make<UniversalAdditionalCameraData>("MainCamera").GetComponent<Camera>();
            camera.tag = "MainCamera";
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            // Bloom and Vignette are the profile's components that Active<T> looks up; a missing
            // one would read as inactive.
            profile.components.AddRange(new VolumeComponent[] { ScriptableObject.CreateInstance<Bloom>(), ScriptableObject.CreateInstance<Vignette>() });
            var renderer = ScriptableObject.CreateInstance<UniversalRendererData>();
            // Feature order matters: Feature(a, 0) reads the ambient occlusion entry and
            // Feature(a, 1) reads Outline, which the SSAO toggle must leave untouched.
            renderer.rendererFeatures.AddRange(new[] { "Screen Space Ambient Occlusion", "Outline" }.Select(n => { var f = ScriptableObject.CreateInstance<RenderObjects>(); f.name = n; return f; }));
            // Private fields are filled as name and value pairs; hudElements holds one
            // RectTransform whose x scale Scale reads.
            adjuster = Scenery.Make<SettingsAdjuster>("Settings", null, ("mainCamera", camera), ("globalVolume", Scenery.Make<Volume>("Volume", null, ("sharedProfile", profile))),
                ("urpAsset", ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>()), ("rendererData", renderer), ("hudElements", new List<Transform> { Scenery.Make<RectTransform>("Hud") }));
            // A second, separate HUD scaler with its own element checks that it follows the same
            // HUD size as the main adjuster.
            scaler = Scenery.Make<HudScaleAdjuster>("MenuHud", null, ("hudElements", new List<Transform> { Scenery.Make<RectTransform>("Menu") }));
        });
        return (adjuster, scaler);
    }

    /// <summary>The settings panel, its sliders' ranges, and each control's change wired to its handler by name.</summary>
    private static SettingsPanelController Panel()
    {
        SettingsPanelController p = null;
        EngineHost.BuildScene(() =>
        {
            // A new Slider's range is 0 to 1, so the maxima and the field-of-view minimum are
            // widened to let 750, 90 and 0.5 stand without clamping.
            p = Scenery.Make<SettingsPanelController>("SettingsPanel");
            (p.mouseSensitivitySlider.maxValue, p.fieldOfViewSlider.maxValue, p.renderScaleSlider.maxValue, p.fieldOfViewSlider.minValue) = (2000f, 120f, 2f, 30f);
            // Every public field is treated as a control with onValueChanged, so each one needs
            // exactly one handler, or Single throws.
            foreach (FieldInfo f in typeof(SettingsPanelController).GetFields())
            {
                // The suffix is stripped to form the handler name, for example fieldOfViewSlider
                // gives OnfieldOfViewChanged, matched case-insensitively below; showHints has no
                // suffix and gives OnshowHintsChanged.
                string handler = "On" + Regex.Replace(f.Name, "(Slider|Toggle|Dropdown)$", "") + "Changed";
                MethodInfo m = typeof(SettingsPanelController).GetMethods().Single(x => x.Name.Equals(handler, StringComparison.OrdinalIgnoreCase));
                // The event is read through reflection because the fields have different control
                // types.
                object changed = f.FieldType.GetProperty("onValueChanged").GetValue(f.GetValue(p));
                MethodInfo add = changed.GetType().GetMethod("AddListener");
                // AddListener's parameter type gives the action type, and the delegate is bound to
                // the panel instance.
                add.Invoke(changed, new object[] { Delegate.CreateDelegate(add.GetParameters()[0].ParameterType, p, m) });
            }
        });
        return p;
    }

    private static float Scale(SettingsAdjuster a) => a.hudElements[0].localScale.x;
    private static bool Feature(SettingsAdjuster a, int i) => a.rendererData.rendererFeatures[i].isActive;
    /// <summary>
    /// TryGet fails when the component is absent, which also yields false.
    /// </summary>
    private static bool Active<T>(SettingsAdjuster a) where T : VolumeComponent => a.globalVolume.profile.TryGet(out T c) && c.active;
    private static UniversalAdditionalCameraData CameraData(SettingsAdjuster a) => a.mainCamera.GetComponent<UniversalAdditionalCameraData>();

    [Fact]
    public void ThePanelShowsTheStoredSettingsAndEachChangeIsStoredAndApplied()
    {
        // Stored before boot so the loaded settings come from these values rather than defaults.
        PlayerPrefs.SetInt("HUDSize", 2);
        PlayerPrefs.SetInt("Resolution", 1);
        PlayerPrefs.SetInt("GraphicsQuality", 1);
        PlayerPrefs.SetInt("AntiAliasing", 2);
        PlayerPrefs.SetInt("Bloom", 0);
        PlayerPrefs.SetFloat("MouseSensitivity", 750f);
        BootToMenu();
        var (a, hud) = Gameplay();
        SettingsPanelController p = Panel();
        EngineHost.RunFrames(1);
        // The field of view shows 60 because none was stored, and option 1 of the resolution list
        // reads 2560x1440.
        Assert.Equal((2, "2560x1440", 1, 2, false, 750f, 60f), (p.hudSizeDropdown.value, p.resolutionDropdown.options[1].text, p.graphicsQualityDropdown.value,
            p.antiAliasingDropdown.value, p.bloomToggle.isOn, p.mouseSensitivitySlider.value, p.fieldOfViewSlider.value));
        // HUD size 2 gives scale 1 on both scalers, resolution 1 sets 2560x1440 full-screen
        // window, and quality 1 gives two shadow cascades at medium resolution.
        Assert.Equal((1f, 1f, 2560, 1440, FullScreenMode.FullScreenWindow, 2, ShadowResolution.Medium), (Scale(a), hud.hudElements[0].localScale.x, Screen.width, Screen.height,
            Screen.fullScreenMode, a.urpAsset.shadowCascadeCount, QualitySettings.shadowResolution));
        // Anti-aliasing 2 maps to SMAA, Bloom 0 turns bloom off while vignette stays on, and
        // stored sensitivity 750 reaches the player as 1.5; with 1000 giving 2 below, both fit a
        // division by 500.
        Assert.Equal((AntialiasingMode.SubpixelMorphologicalAntiAliasing, false, true, 1.5f), (CameraData(a).antialiasing, Active<Bloom>(a), Active<Vignette>(a), CameraMovement.Instance.mouseSensitivity));

        (p.hudSizeDropdown.value, p.resolutionDropdown.value, p.graphicsQualityDropdown.value, p.antiAliasingDropdown.value) = (0, 11, 0, 3);
        (p.hdrToggle.isOn, p.ssaoToggle.isOn, p.realtimeGlobalIlluminationToggle.isOn, p.renderShadowsToggle.isOn, p.bloomToggle.isOn, p.vignetteToggle.isOn, p.showHints.isOn) = (false, false, false, false, true, false, false);
        (p.renderScaleSlider.value, p.mouseSensitivitySlider.value, p.fieldOfViewSlider.value) = (0.5f, 1000f, 90f);
        // The changes above fire the handlers at once; one frame runs before anything is checked.
        EngineHost.RunFrames(1);
        // HUD size 0 scales both HUD elements to 0.7, and resolution 11 gives 640x480.
        Assert.Equal((0.7f, 0.7f, 640, 480), (Scale(a), hud.hudElements[0].localScale.x, Screen.width, Screen.height));
        // Quality 0 drops to one cascade and low shadow resolution; turning SSAO off disables only
        // feature 0.
        Assert.Equal((1, ShadowResolution.Low, false, 0.5f, false, true), (a.urpAsset.shadowCascadeCount, QualitySettings.shadowResolution, a.urpAsset.supportsHDR, a.urpAsset.renderScale,
            Feature(a, 0), Feature(a, 1)));
        // Turning realtime global illumination off deactivates the reflection probes object, and
        // anti-aliasing 3 maps to TAA.
        Assert.Equal((false, AntialiasingMode.TemporalAntiAliasing, false, true, false), (a.reflectionProbes.activeSelf, CameraData(a).antialiasing, CameraData(a).renderShadows, Active<Bloom>(a), Active<Vignette>(a)));
        Assert.Equal((2f, 90f), (CameraMovement.Instance.mouseSensitivity, a.mainCamera.fieldOfView));
        // The new values are stored too; the hints toggle turned off is stored as 0.
        Assert.Equal((0, 11, 0, 90f), (PlayerPrefs.GetInt("HUDSize"), PlayerPrefs.GetInt("Resolution"), PlayerPrefs.GetInt("ShowHints"), PlayerPrefs.GetFloat("FieldOfView")));
    }

    [Fact]
    public void MissingSettingsAreStoredAtTheirDefaultsUnknownOnesFallBackAndAnUnloadedSceneListensNoMore()
    {
        // Both values lie outside the options, and the asserts below show they stay stored while
        // the defaults are applied.
        PlayerPrefs.SetInt("HUDSize", 7);
        PlayerPrefs.SetInt("Resolution", 40);
        // A screen of 800x600 makes the 1920x1080 seen later come from the fallback and not from
        // the starting screen.
        EngineHost.SetScreenSize(800, 600);
        BootToMenu();
        Assert.Equal((1000f, 60f, 1f), (PlayerPrefs.GetFloat("MouseSensitivity"), PlayerPrefs.GetFloat("FieldOfView"), PlayerPrefs.GetFloat("RenderScale")));
        // Reading with -1 as default tells a missing key apart; every key is present after boot,
        // and 7 and 40 are kept unchanged.
        Assert.Equal(new[] { 1, 7, 2, 40, 1, 1, 1, 1, 1, 1, 1 }, new[] { "ShowHints", "HUDSize", "GraphicsQuality", "Resolution", "HDR", "SSAO", "RealtimeGlobalIllumination",
            "AntiAliasing", "RenderShadows", "Bloom", "Vignette" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        var (a, hud) = Gameplay();
        EngineHost.RunFrames(1);
        Assert.Equal((1f, 1f, 1920, 1080), (Scale(a), hud.hudElements[0].localScale.x, Screen.width, Screen.height));

        // Loading the menu unloads the gameplay scene built above; 0.2 s covers a plain load.
        DependencyManager.sceneLoader.LoadScene(Scene.MainMenu);
        EngineHost.RunSeconds(0.2f);
        // Setting these after the unload sends change notices with the gameplay objects gone; any
        // exception from a stale listener would fail the test.
        SettingsManager settings = DependencyManager.settingsManager;
        (settings.HudSize, settings.AntiAliasingSetting, settings.RenderShadows, settings.MouseSensitivity, settings.Vignette) = (SettingsManager.HUDSize.Small, SettingsManager.AntiAliasing.NoAA, false, 10f, false);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CameraMovement>());
    }
}
