/*
 * Shows the player's level and an experience bar that slides toward each new total reported by the
 * experience manager. Start draws the current total without animation and then listens for
 * changes. Each change restarts a one-second coroutine that interpolates the shown value and
 * redraws every frame. Each redraw asks the manager for the bar's range and the level of the shown
 * value. When that level rises above the stored one, it raises the manager's level-changed event
 * with the new level.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceCounter : MonoBehaviour
{
    [SerializeField] private TMP_Text levelValue;
    [SerializeField] private Slider experienceBar;
    
    private int currentValue;
    private int targetValue;
    private int currentLevel = 1;   //start level always parsed as 1

    private float animationDuration = 1.0f;
    private ExperienceDataResult experienceDataResult = new ExperienceDataResult();

    void Start()
    {
        currentValue = DependencyManager.experienceManager.CurrentExperience;
        currentLevel = DependencyManager.experienceManager.GetCurrentLevel(currentValue);
        UpdateExperienceValue(currentValue, true);

        DependencyManager.experienceManager.onExperienceChanged.AddListener(OnValueChanged);
    }

    private void OnDestroy()
    {
        DependencyManager.experienceManager.onExperienceChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(int value)
    {
        targetValue = value;
        // Stopping the running animation first means a new total slides from whatever value is
        // shown now, not from the previous target.
        StopAllCoroutines();
        StartCoroutine(AnimateValueSliding());
    }

    IEnumerator AnimateValueSliding()
    {
        float timer = 0f;
        int startValue = currentValue;

        while (timer < animationDuration)
        {
            // Unscaled time keeps the bar moving when the game's time scale is zero or altered.
            timer += Time.unscaledDeltaTime;
            // Example: from 100 to 250 with timer at 0.5 gives Mathf.Lerp = 175, and the int cast
            // truncates any fraction.
            currentValue = (int)Mathf.Lerp(startValue, targetValue, timer / animationDuration);
            UpdateExperienceValue(currentValue);
            yield return null;
        }

        currentValue = targetValue;
        UpdateExperienceValue(currentValue);
    }

    private void UpdateExperienceValue(int value, bool initializing = false)
    {
        experienceDataResult = DependencyManager.experienceManager.GetExperienceData(value);

        experienceBar.minValue = experienceDataResult.sliderMinValue;
        experienceBar.maxValue = experienceDataResult.sliderMaxValue;
        experienceBar.value = value;

        levelValue.text = experienceDataResult.currentLevel.ToString();

        // At initialization the stored level is already in sync, so nothing fires; afterwards only
        // increases fire, and a lower level never changes currentLevel.
        if (!initializing && currentLevel < experienceDataResult.currentLevel)
        {
            currentLevel = experienceDataResult.currentLevel;
            
            DependencyManager.experienceManager.onLevelChanged?.Invoke(currentLevel);
            
            Debug.Log("New level reached!");
        }
    }
}
