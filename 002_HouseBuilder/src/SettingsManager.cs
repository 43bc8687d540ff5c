/*
 * Keeps player settings as properties stored through DataManager under fixed keys, each with a
 * default used when nothing is stored. Getters read storage on every access, and enums are stored
 * as their integer values. Setters save first and then raise the matching UnityEvent with the new
 * value, which is how SettingsAdjuster and HudScaleAdjuster learn of changes. LoadSettingsValues
 * writes the default for each key not yet stored, raising those events as it goes.
 */
using UnityEngine.Events;
using UnityEngine;

public class SettingsManager
{
    /// <summary>
    /// These strings are the storage keys; renaming one orphans its saved value, and the getter
    /// then falls back to its default.
    /// </summary>
    private const string mouseSensitivityKey = "MouseSensitivity";
    private const string showHintsKey = "ShowHints";
    private const string fieldOfViewKey = "FieldOfView";

    private const string hudSizeKey = "HUDSize";
    
    private const string graphicsQualityKey = "GraphicsQuality";
    private const string resolutionKey = "Resolution";
    private const string hdrKey = "HDR";
    private const string renderScaleKey = "RenderScale";
    private const string ssaoKey = "SSAO";
    private const string realtimeGlobalIlluminationKey = "RealtimeGlobalIllumination";

    private const string antiAliasingKey = "AntiAliasing";
    private const string renderShadowsKey = "RenderShadows";
    private const string bloomKey = "Bloom";
    private const string vignetteKey = "Vignette";


    /// <summary>
    /// SettingsAdjuster divides this by 500, so the default gives a camera sensitivity of 2.
    /// </summary>
    private const float defaultMouseSensitivity = 1000f;
    private const bool defaultShowHints = true;
    private const float defaultFieldOfView = 60f;

    private const HUDSize defaultHUDSize = HUDSize.Medium;

    private const GraphicsQuality defaultGraphicsQuality = GraphicsQuality.High;
    private const Resolution defaultResolution = Resolution._1920x1080;
    private const bool defaultHDR = true;
    private const float defaultRenderScale = 1.0f;
    private const bool defaultSSAO = true;
    private const bool defaultRealtimeGlobalIllumination = true;

    private const AntiAliasing defaultAntiAliasing = AntiAliasing.FXAA;
    private const bool defaultRenderShadows = true;
    private const bool defaultBloom = true;
    private const bool defaultVignette = true;

    /// <summary>
    /// Created along with the instance, so the ?.Invoke checks only matter if a caller replaces one
    /// of these public fields.
    /// </summary>
    public UnityEvent<HUDSize> HudSizeChanged = new UnityEvent<HUDSize>();
    public UnityEvent<GraphicsQuality> QualityChanged = new UnityEvent<GraphicsQuality>();
    public UnityEvent<Resolution> ResolutionChanged = new UnityEvent<Resolution>();

    public UnityEvent<bool> ShowHintsChanged = new UnityEvent<bool>();

    public UnityEvent<bool> HDRChanged = new UnityEvent<bool>();
    public UnityEvent<float> RenderScaleChanged = new UnityEvent<float>();
    public UnityEvent<bool> SSAOChanged = new UnityEvent<bool>();
    public UnityEvent<bool> RealtimeGlobalIlluminationChanged = new UnityEvent<bool>();
    public UnityEvent<AntiAliasing> AntiAliasingChanged = new UnityEvent<AntiAliasing>();
    public UnityEvent<bool> RenderShadowsChanged = new UnityEvent<bool>();
    public UnityEvent<bool> BloomChanged = new UnityEvent<bool>();
    public UnityEvent<bool> VignetteChanged = new UnityEvent<bool>();

    public UnityEvent<float> MouseSensitivityChanged = new UnityEvent<float>();
    public UnityEvent<float> FieldOfViewChanged = new UnityEvent<float>();


    /// <summary>
    /// Enum values are saved as their integer positions, so reordering or inserting members in any
    /// of these enums changes the meaning of previously saved settings.
    /// </summary>
    public enum HUDSize
    {
        Small,
        Medium,
        Large
    }

    public enum GraphicsQuality
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Not listed in size order; saved values are positions, so a stored 2 is _1920x1080, the
    /// default.
    /// </summary>
    public enum Resolution
    {
        _3440x1440,
        _2560x1440,
        _1920x1080,
        _1366x768,
        _1280x720,
        _1920x1200,
        _1680x1050,
        _1440x900,
        _1280x800,
        _1024x768,
        _800x600,
        _640x480
    }


    public enum AntiAliasing
    {
        NoAA,
        FXAA,
        SMAA,
        TAA
    }

    public float MouseSensitivity
    {
        // Reads storage on every access; this class caches nothing.
        get => DataManager.LoadData(mouseSensitivityKey, defaultMouseSensitivity);
        set
        {
            // Saving before invoking means a listener that reads the property gets the new value.
            DataManager.SaveData(mouseSensitivityKey, value);
            MouseSensitivityChanged?.Invoke(value);
        }
    }

    public float FieldOfView
    {
        get => DataManager.LoadData(fieldOfViewKey, defaultFieldOfView);
        set
        {
            DataManager.SaveData(fieldOfViewKey, value);
            FieldOfViewChanged?.Invoke(value);
        }
    }

    public bool ShowHints
    {
        get => DataManager.LoadData(showHintsKey, defaultShowHints);
        set
        {
            DataManager.SaveData(showHintsKey, value);
            ShowHintsChanged?.Invoke(value);
        }
    }

    public HUDSize HudSize
    {
        // The cast does not check the range: a stored 5 becomes an unnamed HUDSize, which both HUD
        // scalers treat as scale 1.0.
        get => (HUDSize)DataManager.LoadData(hudSizeKey, (int)defaultHUDSize);
        set
        {
            DataManager.SaveData(hudSizeKey, (int)value);
            HudSizeChanged?.Invoke(value);
        }
    }

    public GraphicsQuality Quality
    {
        // The default High is passed as its integer 2, so a missing key reads back as High.
        get => (GraphicsQuality)DataManager.LoadData(graphicsQualityKey, (int)defaultGraphicsQuality);
        set
        {
            DataManager.SaveData(graphicsQualityKey, (int)value);
            QualityChanged?.Invoke(value);
        }
    }

    public Resolution ScreenResolution
    {
        get => (Resolution)DataManager.LoadData(resolutionKey, (int)defaultResolution);
        set
        {
            DataManager.SaveData(resolutionKey, (int)value);
            ResolutionChanged?.Invoke(value);
        }
    }

    public bool HDR
    {
        get => DataManager.LoadData(hdrKey, defaultHDR);
        set
        {
            DataManager.SaveData(hdrKey, value);
            HDRChanged?.Invoke(value);
        }
    }

    public float RenderScale
    {
        // No range is enforced here; whatever is stored goes to the URP render scale as it is.
        get => DataManager.LoadData(renderScaleKey, defaultRenderScale);
        set
        {
            DataManager.SaveData(renderScaleKey, value);
            RenderScaleChanged?.Invoke(value);
        }
    }

    public bool SSAO
    {
        get => DataManager.LoadData(ssaoKey, defaultSSAO);
        set
        {
            DataManager.SaveData(ssaoKey, value);
            SSAOChanged?.Invoke(value);
        }
    }

    public bool RealtimeGlobalIllumination
    {
        get => DataManager.LoadData(realtimeGlobalIlluminationKey, defaultRealtimeGlobalIllumination);
        set
        {
            DataManager.SaveData(realtimeGlobalIlluminationKey, value);
            RealtimeGlobalIlluminationChanged?.Invoke(value);
        }
    }

    public AntiAliasing AntiAliasingSetting
    {
        get => (AntiAliasing)DataManager.LoadData(antiAliasingKey, (int)defaultAntiAliasing);
        set
        {
            DataManager.SaveData(antiAliasingKey, (int)value);
            AntiAliasingChanged?.Invoke(value);
        }
    }

    public bool RenderShadows
    {
        get => DataManager.LoadData(renderShadowsKey, defaultRenderShadows);
        set
        {
            DataManager.SaveData(renderShadowsKey, value);
            RenderShadowsChanged?.Invoke(value);
        }
    }

    public bool Bloom
    {
        get => DataManager.LoadData(bloomKey, defaultBloom);
        set
        {
            DataManager.SaveData(bloomKey, value);
            BloomChanged?.Invoke(value);
        }
    }

    public bool Vignette
    {
        get => DataManager.LoadData(vignetteKey, defaultVignette);
        set
        {
            DataManager.SaveData(vignetteKey, value);
            VignetteChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// Only keys with no stored value are written, through the setters, so their events fire with
    /// the defaults and reach any listener already subscribed. Settings that already exist are left
    /// alone and raise nothing.
    /// </summary>
    public void LoadSettingsValues()
    {
        if (!DataManager.HasKey(mouseSensitivityKey)) MouseSensitivity = defaultMouseSensitivity;
        if (!DataManager.HasKey(fieldOfViewKey)) FieldOfView = defaultFieldOfView;
        if (!DataManager.HasKey(showHintsKey)) ShowHints = defaultShowHints;

        if (!DataManager.HasKey(hudSizeKey)) HudSize = defaultHUDSize;

        if (!DataManager.HasKey(graphicsQualityKey)) Quality = defaultGraphicsQuality;
        if (!DataManager.HasKey(resolutionKey)) ScreenResolution = defaultResolution;
        if (!DataManager.HasKey(hdrKey)) HDR = defaultHDR;
        if (!DataManager.HasKey(renderScaleKey)) RenderScale = defaultRenderScale;
        if (!DataManager.HasKey(ssaoKey)) SSAO = defaultSSAO;
        if (!DataManager.HasKey(realtimeGlobalIlluminationKey)) RealtimeGlobalIllumination = defaultRealtimeGlobalIllumination;

        if (!DataManager.HasKey(antiAliasingKey)) AntiAliasingSetting = defaultAntiAliasing;
        if (!DataManager.HasKey(renderShadowsKey)) RenderShadows = defaultRenderShadows;
        if (!DataManager.HasKey(bloomKey)) Bloom = defaultBloom;
        if (!DataManager.HasKey(vignetteKey)) Vignette = defaultVignette;
    }
}
