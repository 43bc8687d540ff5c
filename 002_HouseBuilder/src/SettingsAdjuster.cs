/*
 * Applies the stored settings to this scene's camera, URP asset, renderer data, global volume,
 * reflection probes, HUD transforms and camera movement. In Awake it subscribes a handler to each
 * settings event it handles and immediately invokes that event with the current stored value. This
 * puts the scene in the saved state at once, and later property sets reach the same handlers.
 * Because the event itself is invoked, any other listener already subscribed also receives these
 * values. OnDestroy removes each listener it added so the events stop calling into a destroyed
 * component.
 */
using System.Collections.Generic;

using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;

using UnityEngine;

public class SettingsAdjuster : MonoBehaviour
{
    public Camera mainCamera;
    public Volume globalVolume;
    /// <summary>
    /// The asset and rendererData are shared objects, so changes made here reach every camera that
    /// uses them, not only mainCamera.
    /// </summary>
    public UniversalRenderPipelineAsset urpAsset;
    public UniversalRendererData rendererData;
    
    /// <summary>
    /// Filled by TryGet in the bloom and vignette handlers; they hold only the result of the last
    /// lookup.
    /// </summary>
    private Bloom bloom;
    private Vignette vignette;

    public GameObject reflectionProbes;

    [Space]
    public List<Transform> hudElements;

    private void Awake()
    {
        SettingsManager manager = DependencyManager.settingsManager;

        manager.HudSizeChanged.AddListener(OnHudSizeChanged);
        // Invoking right after subscribing applies the stored value now; invoking before
        // subscribing would skip this component.
        manager.HudSizeChanged?.Invoke(manager.HudSize);

        manager.ResolutionChanged.AddListener(OnResolutionChanged);
        manager.ResolutionChanged?.Invoke(manager.ScreenResolution);

        manager.QualityChanged.AddListener(OnGraphicsQualityChanged);
        manager.QualityChanged?.Invoke(manager.Quality);

        manager.HDRChanged.AddListener(OnHDRChanged);
        manager.HDRChanged?.Invoke(manager.HDR);

        manager.RenderScaleChanged.AddListener(OnRenderScaleChanged);
        manager.RenderScaleChanged?.Invoke(manager.RenderScale);

        manager.SSAOChanged.AddListener(OnSSAOChanged);
        manager.SSAOChanged?.Invoke(manager.SSAO);

        manager.RealtimeGlobalIlluminationChanged.AddListener(OnRealtimeGlobalIlluminationChanged);
        manager.RealtimeGlobalIlluminationChanged?.Invoke(manager.RealtimeGlobalIllumination);

        manager.AntiAliasingChanged.AddListener(OnAntiAliasingChanged);
        manager.AntiAliasingChanged?.Invoke(manager.AntiAliasingSetting);

        manager.RenderShadowsChanged.AddListener(OnRenderShadowsChanged);
        manager.RenderShadowsChanged?.Invoke(manager.RenderShadows);

        manager.BloomChanged.AddListener(OnBloomChanged);
        manager.BloomChanged?.Invoke(manager.Bloom);

        manager.VignetteChanged.AddListener(OnVignetteChanged);
        manager.VignetteChanged?.Invoke(manager.Vignette);

        // There is no ShowHintsChanged subscription here, so hint visibility is not applied by
        // this component.
        manager.MouseSensitivityChanged.AddListener(OnMouseSensitivityChanged);
        manager.MouseSensitivityChanged?.Invoke(manager.MouseSensitivity);

        manager.FieldOfViewChanged.AddListener(OnFieldOfViewChanged);
        manager.FieldOfViewChanged?.Invoke(manager.FieldOfView);
    }

    private void OnDestroy()
    {
        SettingsManager manager = DependencyManager.settingsManager;

        manager.HudSizeChanged.RemoveListener(OnHudSizeChanged);
        manager.ResolutionChanged.RemoveListener(OnResolutionChanged);
        manager.QualityChanged.RemoveListener(OnGraphicsQualityChanged);
        manager.HDRChanged.RemoveListener(OnHDRChanged);
        manager.RenderScaleChanged.RemoveListener(OnRenderScaleChanged);
        manager.SSAOChanged.RemoveListener(OnSSAOChanged);
        manager.RealtimeGlobalIlluminationChanged.RemoveListener(OnRealtimeGlobalIlluminationChanged);
        manager.AntiAliasingChanged.RemoveListener(OnAntiAliasingChanged);
        manager.RenderShadowsChanged.RemoveListener(OnRenderShadowsChanged);
        manager.BloomChanged.RemoveListener(OnBloomChanged);
        manager.VignetteChanged.RemoveListener(OnVignetteChanged);
        manager.MouseSensitivityChanged.RemoveListener(OnMouseSensitivityChanged);
        manager.FieldOfViewChanged.RemoveListener(OnFieldOfViewChanged);
    }


    /// <summary>
    /// Uses the same mapping as HudScaleAdjuster: Small 0.7, Medium 0.85, Large 1.0, and 1.0 for
    /// any unnamed value; null entries are skipped.
    /// </summary>
    private void OnHudSizeChanged(SettingsManager.HUDSize newSize)
    {
        // hud
        float scale = 1.0f;

        switch (newSize)
        {
            case SettingsManager.HUDSize.Small:
                scale = 0.7f;
                break;
            case SettingsManager.HUDSize.Medium:
                scale = 0.85f;
                break;
            case SettingsManager.HUDSize.Large:
                scale = 1.0f;
                break;
        }

        foreach (Transform element in hudElements)
        {
            if (element != null)
            {
                element.localScale = new Vector3(scale, scale, scale);
            }
        }
    }

    private void OnResolutionChanged(SettingsManager.Resolution resolution)
    {
        // Resolution here is UnityEngine.Resolution; the nested settings enum is always written
        // through SettingsManager.
        Resolution selectedResolution = GetResolutionFromEnum(resolution);
        // Always switches to a borderless full-screen window; for example, _1366x768 calls
        // SetResolution(1366, 768, FullScreenWindow).
        Screen.SetResolution(selectedResolution.width, selectedResolution.height, FullScreenMode.FullScreenWindow);
    }

    private Resolution GetResolutionFromEnum(SettingsManager.Resolution resolutionEnum)
    {
        switch (resolutionEnum)
        {
            case SettingsManager.Resolution._3440x1440:
                return new Resolution() { width = 3440, height = 1440 };
            case SettingsManager.Resolution._2560x1440:
                return new Resolution() { width = 2560, height = 1440 };
            case SettingsManager.Resolution._1920x1080:
                return new Resolution() { width = 1920, height = 1080 };
            case SettingsManager.Resolution._1366x768:
                return new Resolution() { width = 1366, height = 768 };
            case SettingsManager.Resolution._1280x720:
                return new Resolution() { width = 1280, height = 720 };
            case SettingsManager.Resolution._1920x1200:
                return new Resolution() { width = 1920, height = 1200 };
            case SettingsManager.Resolution._1680x1050:
                return new Resolution() { width = 1680, height = 1050 };
            case SettingsManager.Resolution._1440x900:
                return new Resolution() { width = 1440, height = 900 };
            case SettingsManager.Resolution._1280x800:
                return new Resolution() { width = 1280, height = 800 };
            case SettingsManager.Resolution._1024x768:
                return new Resolution() { width = 1024, height = 768 };
            case SettingsManager.Resolution._800x600:
                return new Resolution() { width = 800, height = 600 };
            case SettingsManager.Resolution._640x480:
                return new Resolution() { width = 640, height = 480 };
            // A stored integer outside the enum lands here and falls back to 1920x1080.
            default:
                return new Resolution() { width = 1920, height = 1080 };
        }
    }


    private void OnGraphicsQualityChanged(SettingsManager.GraphicsQuality quality)
    {
        // The enum is turned into a name string that AdjustGraphicsQuality matches again; an
        // unnamed value changes nothing.
        switch (quality)
        {
            case SettingsManager.GraphicsQuality.Low:
                AdjustGraphicsQuality("Low");
                break;

            case SettingsManager.GraphicsQuality.Medium:
                AdjustGraphicsQuality("Medium");
                break;

            case SettingsManager.GraphicsQuality.High:
                AdjustGraphicsQuality("High");
                break;
        }
    }

    private void AdjustGraphicsQuality(string qualityLevel)
    {
        // All three levels use the same lightmap mode and differ only in shadow cascades and
        // shadow resolution: Low uses 1 and Low, Medium uses 2 and Medium, and High uses 4 and
        // VeryHigh.
        switch (qualityLevel)
        {
            case "Low":
                LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
                urpAsset.shadowCascadeCount = 1;
                QualitySettings.shadowResolution = ShadowResolution.Low;
                break;

            case "Medium":
                LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
                urpAsset.shadowCascadeCount = 2;
                QualitySettings.shadowResolution = ShadowResolution.Medium;
                break;

            case "High":
                LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
                urpAsset.shadowCascadeCount = 4;
                QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                break;
        }
    }

    private void OnHDRChanged(bool isEnabled)
    {
        urpAsset.supportsHDR = isEnabled;
    }

    private void OnRenderScaleChanged(float scale)
    {
        // Passed through unchanged; the default of 1.0 renders at native resolution.
        urpAsset.renderScale = scale;
    }

    private void OnSSAOChanged(bool isEnabled)
    {
        // The SSAO feature is found by its exact name: every feature with that name is toggled,
        // and none is toggled if it has been renamed.
        for (int i = 0; i < rendererData.rendererFeatures.Count; i++)
        {
            if (rendererData.rendererFeatures[i].name == "Screen Space Ambient Occlusion")
            {
                rendererData.rendererFeatures[i].SetActive(isEnabled);
            }
        }
    }

    private void OnRealtimeGlobalIlluminationChanged(bool isEnabled)
    {
        // Scenes with no probe object assigned skip this setting.
        if (reflectionProbes != null)
        {
            reflectionProbes.SetActive(isEnabled);
        }
    }

    private void OnAntiAliasingChanged(SettingsManager.AntiAliasing antiAliasing)
    {
        // Looked up on every change rather than cached.
        UniversalAdditionalCameraData cameraData = mainCamera.GetComponent<UniversalAdditionalCameraData>();
        switch (antiAliasing)
        {
            case SettingsManager.AntiAliasing.NoAA:
                cameraData.antialiasing = AntialiasingMode.None;
                break;
            case SettingsManager.AntiAliasing.FXAA:
                cameraData.antialiasing = AntialiasingMode.FastApproximateAntialiasing;
                break;
            case SettingsManager.AntiAliasing.SMAA:
                cameraData.antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
                break;
            case SettingsManager.AntiAliasing.TAA:
                cameraData.antialiasing = AntialiasingMode.TemporalAntiAliasing;
                break;
        }
    }

    private void OnRenderShadowsChanged(bool isEnabled)
    {
        UniversalAdditionalCameraData cameraData = mainCamera.GetComponent<UniversalAdditionalCameraData>();
        cameraData.renderShadows = isEnabled;
    }

    private void OnBloomChanged(bool isEnabled)
    {
        // If the profile has no Bloom override, TryGet fails and nothing is changed.
        if (globalVolume.profile.TryGet(out bloom))
        {
            bloom.active = isEnabled;
        }
    }

    private void OnVignetteChanged(bool isEnabled)
    {
        if (globalVolume.profile.TryGet(out vignette))
        {
            vignette.active = isEnabled;
        }
    }

    private void OnMouseSensitivityChanged(float sensitivity)
    {
        // Scales the stored value down by 500, so the default of 1000 becomes 2 on the camera
        // movement singleton.
        Singleton<CameraMovement>.Instance.mouseSensitivity = sensitivity / 500;
    }

    private void OnFieldOfViewChanged(float fov)
    {
        // The value is in degrees and goes straight to the camera; the stored default is 60.
        mainCamera.fieldOfView = fov;
    }
}
