/*
 * Binds the settings widgets to the settings manager in both directions. Awake copies the
 * manager's current values into the sliders, toggles and dropdowns, building each enum-backed
 * dropdown from that enum's names. Each On...Changed handler writes a widget's new value back to
 * the matching manager property. Dropdown indexes are cast straight to enum values, so the enums
 * must be numbered 0, 1, 2 and so on in name order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelController : MonoBehaviour
{
    public Slider mouseSensitivitySlider;
    public Slider fieldOfViewSlider;
    public Toggle showHints;
    public TMP_Dropdown hudSizeDropdown;
    public TMP_Dropdown graphicsQualityDropdown;
    public TMP_Dropdown resolutionDropdown;
    public Toggle hdrToggle;
    public Slider renderScaleSlider;
    public Toggle ssaoToggle;
    public Toggle realtimeGlobalIlluminationToggle;
    public TMP_Dropdown antiAliasingDropdown;
    public Toggle renderShadowsToggle;
    public Toggle bloomToggle;
    public Toggle vignetteToggle;

    private SettingsManager settingsManager;

    private void Awake()
    {
        // Must be assigned before InitializeSettings, which reads every value from it.
        settingsManager = DependencyManager.settingsManager;

        InitializeSettings();
    }

    private void InitializeSettings()
    {
        // Assigning value through the property raises the widget's change event when the value
        // differs, so any listener bound to it also runs here.
        mouseSensitivitySlider.value = settingsManager.MouseSensitivity;
        fieldOfViewSlider.value = settingsManager.FieldOfView;

        // HUD Size
        hudSizeDropdown.options.Clear();
        // Enum.GetNames returns names ordered by underlying value, so option i lines up with enum
        // value i only when values run contiguously from 0.
        foreach (var hudSize in System.Enum.GetNames(typeof(SettingsManager.HUDSize)))
        {
            hudSizeDropdown.options.Add(new TMP_Dropdown.OptionData(hudSize));
        }
        // The enum's integer value selects the option; a value outside the option range would not
        // match any built entry.
        hudSizeDropdown.value = (int)settingsManager.HudSize;

        // Quality
        graphicsQualityDropdown.options.Clear();
        foreach (var graphicsQuality in System.Enum.GetNames(typeof(SettingsManager.GraphicsQuality)))
        {
            graphicsQualityDropdown.options.Add(new TMP_Dropdown.OptionData(graphicsQuality));
        }
        graphicsQualityDropdown.value = (int)settingsManager.Quality;

        // Resolution
        resolutionDropdown.options.Clear();
        foreach (var resolution in System.Enum.GetNames(typeof(SettingsManager.Resolution)))
        {
            // Every enum name has at least one character, so Substring(1) cannot fail; the label
            // is the name without its first character.
            string resolutionString = resolution.Substring(1); // remove first character
            resolutionDropdown.options.Add(new TMP_Dropdown.OptionData(resolutionString));
        }
        resolutionDropdown.value = (int)settingsManager.ScreenResolution;

        // Show Hints
        showHints.isOn = settingsManager.ShowHints;

        // HDR
        hdrToggle.isOn = settingsManager.HDR;

        // Render Scale
        renderScaleSlider.value = settingsManager.RenderScale;

        // SSAO
        ssaoToggle.isOn = settingsManager.SSAO;

        // Realtime Global Illumination
        realtimeGlobalIlluminationToggle.isOn = settingsManager.RealtimeGlobalIllumination;

        // Anti Aliasing
        antiAliasingDropdown.options.Clear();
        foreach (var antiAliasing in System.Enum.GetNames(typeof(SettingsManager.AntiAliasing)))
        {
            antiAliasingDropdown.options.Add(new TMP_Dropdown.OptionData(antiAliasing));
        }
        antiAliasingDropdown.value = (int)settingsManager.AntiAliasingSetting;

        // Render Shadows
        renderShadowsToggle.isOn = settingsManager.RenderShadows;

        // Bloom
        bloomToggle.isOn = settingsManager.Bloom;

        // Vignette
        vignetteToggle.isOn = settingsManager.Vignette;
    }

    /// <summary>
    /// Each handler writes straight to the manager with no range check here.
    /// </summary>
    public void OnMouseSensitivityChanged(float value)
    {
        settingsManager.MouseSensitivity = value;
    }

    public void OnFieldOfViewChanged(float value)
    {
        settingsManager.FieldOfView = value;
    }

    public void OnShowHintsChanged(bool value)
    {
        settingsManager.ShowHints = value;
    }

    public void OnHudSizeChanged(int value)
    {
        // The index is cast without a check, so it relies on the dropdown only offering the
        // options built in InitializeSettings.
        settingsManager.HudSize = (SettingsManager.HUDSize)value;
    }

    public void OnGraphicsQualityChanged(int value)
    {
        settingsManager.Quality = (SettingsManager.GraphicsQuality)value;
    }

    public void OnResolutionChanged(int value)
    {
        settingsManager.ScreenResolution = (SettingsManager.Resolution)value;
    }

    public void OnHDRChanged(bool value)
    {
        settingsManager.HDR = value;
    }

    public void OnRenderScaleChanged(float value)
    {
        settingsManager.RenderScale = value;
    }

    public void OnSSAOChanged(bool value)
    {
        settingsManager.SSAO = value;
    }

    public void OnRealtimeGlobalIlluminationChanged(bool value)
    {
        settingsManager.RealtimeGlobalIllumination = value;
    }

    public void OnAntiAliasingChanged(int value)
    {
        settingsManager.AntiAliasingSetting = (SettingsManager.AntiAliasing)value;
    }

    public void OnRenderShadowsChanged(bool value)
    {
        settingsManager.RenderShadows = value;
    }

    public void OnBloomChanged(bool value)
    {
        settingsManager.Bloom = value;
    }

    public void OnVignetteChanged(bool value)
    {
        settingsManager.Vignette = value;
    }
}
