using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class SettingsTests : UiTest
{
    /// <summary>A gameplay scene's settings part: player, main camera, volume, URP assets, HUD.</summary>
    private static SettingsAdjuster Gameplay(out HudScaleAdjuster hud)
    {
        SettingsAdjuster adjuster = null;
        HudScaleAdjuster scaler = null;
        EngineHost.BuildScene(() =>
        {
            Scenery.Make<CameraMovement>("Player");
            Camera camera = Scenery.Make<UniversalAdditionalCameraData>("MainCamera").GetComponent<Camera>();
            camera.tag = "MainCamera";
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.components.AddRange(new VolumeComponent[] { ScriptableObject.CreateInstance<Bloom>(), ScriptableObject.CreateInstance<Vignette>() });
            var renderer = ScriptableObject.CreateInstance<UniversalRendererData>();
            foreach (string name in new[] { "Screen Space Ambient Occlusion", "Outline" })
            {
                var feature = ScriptableObject.CreateInstance<RenderObjects>();
                feature.name = name;
                renderer.rendererFeatures.Add(feature);
            }
            adjuster = Scenery.Make<SettingsAdjuster>("Settings", null, ("mainCamera", camera), ("globalVolume", Scenery.Make<Volume>("Volume", null, ("sharedProfile", profile))),
                ("urpAsset", ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>()), ("rendererData", renderer), ("hudElements", new List<Transform> { Scenery.Make<RectTransform>("Hud") }));
            scaler = Scenery.Make<HudScaleAdjuster>("MenuHud", null, ("hudElements", new List<Transform> { Scenery.Make<RectTransform>("Menu") }));
        });
        hud = scaler;
        return adjuster;
    }

    /// <summary>The settings panel, its sliders' ranges and each control's event wired to its handler.</summary>
    private static SettingsPanelController Panel()
    {
        SettingsPanelController p = null;
        EngineHost.BuildScene(() =>
        {
            p = Scenery.Make<SettingsPanelController>("SettingsPanel");
            (p.mouseSensitivitySlider.maxValue, p.fieldOfViewSlider.maxValue, p.renderScaleSlider.maxValue) = (2000f, 120f, 2f);
            (p.fieldOfViewSlider.minValue, p.renderScaleSlider.minValue) = (30f, 0.1f);
            p.mouseSensitivitySlider.onValueChanged.AddListener(p.OnMouseSensitivityChanged);
            p.fieldOfViewSlider.onValueChanged.AddListener(p.OnFieldOfViewChanged);
            p.renderScaleSlider.onValueChanged.AddListener(p.OnRenderScaleChanged);
            p.showHints.onValueChanged.AddListener(p.OnShowHintsChanged);
            p.hdrToggle.onValueChanged.AddListener(p.OnHDRChanged);
            p.ssaoToggle.onValueChanged.AddListener(p.OnSSAOChanged);
            p.realtimeGlobalIlluminationToggle.onValueChanged.AddListener(p.OnRealtimeGlobalIlluminationChanged);
            p.renderShadowsToggle.onValueChanged.AddListener(p.OnRenderShadowsChanged);
            p.bloomToggle.onValueChanged.AddListener(p.OnBloomChanged);
            p.vignetteToggle.onValueChanged.AddListener(p.OnVignetteChanged);
            p.hudSizeDropdown.onValueChanged.AddListener(p.OnHudSizeChanged);
            p.graphicsQualityDropdown.onValueChanged.AddListener(p.OnGraphicsQualityChanged);
            p.resolutionDropdown.onValueChanged.AddListener(p.OnResolutionChanged);
            p.antiAliasingDropdown.onValueChanged.AddListener(p.OnAntiAliasingChanged);
        });
        return p;
    }

    private static float Scale(SettingsAdjuster a) => a.hudElements[0].localScale.x;
    private static bool Feature(SettingsAdjuster a, string name) => a.rendererData.rendererFeatures.Single(f => f.name == name).isActive;
    private static bool Active<T>(SettingsAdjuster a) where T : VolumeComponent => a.globalVolume.profile.TryGet(out T c) && c.active;
    private static UniversalAdditionalCameraData CameraData(SettingsAdjuster a) => a.mainCamera.GetComponent<UniversalAdditionalCameraData>();

    [Fact]
    public void ThePanelShowsTheStoredSettingsAndEachChangeIsStoredAndApplied()
    {
        PlayerPrefs.SetInt("HUDSize", 2);
        PlayerPrefs.SetInt("Resolution", 1);
        PlayerPrefs.SetInt("GraphicsQuality", 1);
        PlayerPrefs.SetInt("AntiAliasing", 2);
        PlayerPrefs.SetInt("Bloom", 0);
        PlayerPrefs.SetFloat("MouseSensitivity", 750f);
        BootToMenu();
        SettingsAdjuster a = Gameplay(out HudScaleAdjuster hud);
        SettingsPanelController p = Panel();
        EngineHost.RunFrames(1);
        Assert.Equal((2, "2560x1440", 1, 2, false, true, 750f, 60f), (p.hudSizeDropdown.value, p.resolutionDropdown.options[1].text, p.graphicsQualityDropdown.value,
            p.antiAliasingDropdown.value, p.bloomToggle.isOn, p.vignetteToggle.isOn, p.mouseSensitivitySlider.value, p.fieldOfViewSlider.value));
        Assert.Equal((1f, 1f, 2560, 1440, FullScreenMode.FullScreenWindow), (Scale(a), hud.hudElements[0].localScale.x, Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal((2, ShadowResolution.Medium, true, 1f, true), (a.urpAsset.shadowCascadeCount, QualitySettings.shadowResolution, a.urpAsset.supportsHDR, a.urpAsset.renderScale, Feature(a, "Screen Space Ambient Occlusion")));
        Assert.Equal((true, AntialiasingMode.SubpixelMorphologicalAntiAliasing, true, false, true), (a.reflectionProbes.activeSelf, CameraData(a).antialiasing, CameraData(a).renderShadows, Active<Bloom>(a), Active<Vignette>(a)));
        Assert.Equal((1.5f, 60f), (CameraMovement.Instance.mouseSensitivity, a.mainCamera.fieldOfView));

        (p.hudSizeDropdown.value, p.resolutionDropdown.value, p.graphicsQualityDropdown.value, p.antiAliasingDropdown.value) = (0, 11, 0, 3);
        (p.hdrToggle.isOn, p.ssaoToggle.isOn, p.realtimeGlobalIlluminationToggle.isOn, p.renderShadowsToggle.isOn, p.bloomToggle.isOn, p.vignetteToggle.isOn, p.showHints.isOn) = (false, false, false, false, true, false, false);
        (p.renderScaleSlider.value, p.mouseSensitivitySlider.value, p.fieldOfViewSlider.value) = (0.5f, 1000f, 90f);
        EngineHost.RunFrames(1);
        Assert.Equal((0.7f, 0.7f, 640, 480), (Scale(a), hud.hudElements[0].localScale.x, Screen.width, Screen.height));
        Assert.Equal((1, ShadowResolution.Low, false, 0.5f, false, true), (a.urpAsset.shadowCascadeCount, QualitySettings.shadowResolution, a.urpAsset.supportsHDR, a.urpAsset.renderScale,
            Feature(a, "Screen Space Ambient Occlusion"), Feature(a, "Outline")));
        Assert.Equal((false, AntialiasingMode.TemporalAntiAliasing, false, true, false), (a.reflectionProbes.activeSelf, CameraData(a).antialiasing, CameraData(a).renderShadows, Active<Bloom>(a), Active<Vignette>(a)));
        Assert.Equal((2f, 90f), (CameraMovement.Instance.mouseSensitivity, a.mainCamera.fieldOfView));
        Assert.Equal((0, 11, 0, 3, 0, 0, 1, 0), (PlayerPrefs.GetInt("HUDSize"), PlayerPrefs.GetInt("Resolution"), PlayerPrefs.GetInt("GraphicsQuality"), PlayerPrefs.GetInt("AntiAliasing"),
            PlayerPrefs.GetInt("HDR"), PlayerPrefs.GetInt("SSAO"), PlayerPrefs.GetInt("Bloom"), PlayerPrefs.GetInt("ShowHints")));
        Assert.Equal((0.5f, 1000f, 90f), (PlayerPrefs.GetFloat("RenderScale"), PlayerPrefs.GetFloat("MouseSensitivity"), PlayerPrefs.GetFloat("FieldOfView")));
    }

    [Fact]
    public void BootStoresEveryMissingSettingAtItsDefaultAndKeepsTheStoredOnes()
    {
        PlayerPrefs.SetFloat("FieldOfView", 75f);
        PlayerPrefs.SetInt("Vignette", 0);
        BootToMenu();
        Assert.Equal((1000f, 75f, 1f), (PlayerPrefs.GetFloat("MouseSensitivity"), PlayerPrefs.GetFloat("FieldOfView"), PlayerPrefs.GetFloat("RenderScale")));
        Assert.Equal(new[] { 1, 1, 2, 2, 1, 1, 1, 1, 1, 1, 0 }, new[] { "ShowHints", "HUDSize", "GraphicsQuality", "Resolution", "HDR", "SSAO", "RealtimeGlobalIllumination",
            "AntiAliasing", "RenderShadows", "Bloom", "Vignette" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        Assert.False(DependencyManager.settingsManager.Vignette);
    }

    [Fact]
    public void UnknownStoredValuesFallBackMissingPartsArePassedOverAndAnUnloadedSceneListensNoMore()
    {
        PlayerPrefs.SetInt("HUDSize", 7);
        PlayerPrefs.SetInt("Resolution", 40);
        EngineHost.SetScreenSize(800, 600);
        BootToMenu();
        SettingsAdjuster a = Gameplay(out HudScaleAdjuster hud);
        EngineHost.RunFrames(1);
        Assert.Equal((1f, 1f, 1920, 1080), (Scale(a), hud.hudElements[0].localScale.x, Screen.width, Screen.height));

        SettingsManager settings = DependencyManager.settingsManager;
        a.globalVolume.profile.components.RemoveAll(c => c is Bloom);
        a.reflectionProbes = null;
        settings.Bloom = false;
        settings.RealtimeGlobalIllumination = false;
        Assert.True(Active<Vignette>(a));

        DependencyManager.sceneLoader.LoadScene(Scene.MainMenu);
        EngineHost.RunSeconds(0.2f);
        (settings.HudSize, settings.AntiAliasingSetting, settings.RenderShadows, settings.MouseSensitivity, settings.Vignette) = (SettingsManager.HUDSize.Small, SettingsManager.AntiAliasing.NoAA, false, 10f, false);
        Assert.Null(Object.FindObjectOfType<CameraMovement>());
    }
}
