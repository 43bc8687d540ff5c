/*
 * Keeps each non-null transform in hudElements scaled to the saved HUD size. It applies the
 * current size in Awake, reapplies it each time the settings manager raises HudSizeChanged, and
 * unsubscribes in OnDestroy so the event stops calling into a destroyed component.
 */
using System.Collections.Generic;

using UnityEngine;

public class HudScaleAdjuster : MonoBehaviour
{
    public List<Transform> hudElements;

    private void Awake()
    {
        AdjustHudScale(DependencyManager.settingsManager.HudSize);

        DependencyManager.settingsManager.HudSizeChanged.AddListener(OnHudSizeChanged);
    }

    private void OnDestroy()
    {
        DependencyManager.settingsManager.HudSizeChanged.RemoveListener(OnHudSizeChanged);
    }


    private void OnHudSizeChanged(SettingsManager.HUDSize newSize)
    {
        AdjustHudScale(newSize);
    }

    private void AdjustHudScale(SettingsManager.HUDSize size)
    {
        // Stays 1.0 for any value outside the three named sizes, such as a stored integer that
        // maps to no member.
        float scale = 1.0f;

        switch (size)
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
            // Destroyed or unassigned entries compare equal to null here and are skipped.
            if (element != null)
            {
                element.localScale = new Vector3(scale, scale, scale);
            }
        }
    }
}
