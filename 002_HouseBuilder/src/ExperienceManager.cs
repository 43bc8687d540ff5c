using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds the experience total and maps totals to levels through a fixed threshold table.
/// </summary>
public class ExperienceManager : MonoBehaviour
{
    private int currentExperience;

    public int CurrentExperience => currentExperience;

    //zero value at the start equals to first level, each next value will be used as next level requirement
    //so 0-th element always equals to 1 level
    //1-st element will always be used as second level, and so on
    //so last element in this array will be used as (n+1)-th level
    private readonly int[] levelExperienceRequirements = new int[]
    {
      /*0  1   2   3    4    5    6    7     8     9     10    max   */
        0, 100, 250, 500, 1000, 2500, 5000, 10000, 12500, 15000, 20000, 268435880
    };

    public UnityEvent<int> onLevelChanged = new UnityEvent<int>();
    public UnityEvent<int> onExperienceChanged = new UnityEvent<int>();

    /// <summary>
    /// Level is one plus the last threshold reached: 300 experience passes 250 at index 2, giving
    /// level 3.
    /// </summary>
    public int GetCurrentLevel(int totalExperience)
    {
        int currentValue = 1;

        for (int i = 0; i < levelExperienceRequirements.Length; i++)
        {
            if (totalExperience < levelExperienceRequirements[i])
            {
                break;
            }

            currentValue = i + 1;
        }

        return currentValue;
    }

    public ExperienceDataResult GetExperienceData(int totalExperience)
    {
        // Totals at or above the last threshold return null instead of data.
        if (totalExperience >= (int)levelExperienceRequirements.GetValue(levelExperienceRequirements.Length - 1))
        {
            //it's expended max value, we can't go further
            Debug.LogWarning("Max level reached!");
            return null;
        }

        ExperienceDataResult currentExperienceData = new ExperienceDataResult();

        for (int i = 0; i < levelExperienceRequirements.Length; i++)
        {
            if (totalExperience < levelExperienceRequirements[i])
            {
                break;
            }

            // For 300 this gives level 3 with the bar running from 250 to 500.
            currentExperienceData.currentLevel = i + 1;
            currentExperienceData.sliderMinValue = levelExperienceRequirements[i];

            //when i is second last element, we will use last element as max value (and for last iteration this expression will be out of bounds for exception)
            currentExperienceData.sliderMaxValue = levelExperienceRequirements[i + 1];
        }

        return currentExperienceData;
    }

    public void SetExperience(int amount)
    {
        if (amount < 0)
        {
            return;
        }
        
        currentExperience = amount;
        onExperienceChanged.Invoke(currentExperience);
    }

    /// <summary>
    /// No check on the amount, so a negative value can lower the total here.
    /// </summary>
    public void AddExperience(int amount)
    {
        currentExperience += amount;
        onExperienceChanged.Invoke(currentExperience);
    }

    /// <summary>
    /// A subtraction that would go below zero is ignored entirely, not clamped.
    /// </summary>
    public void SubtractExperience(int amount)
    {
        if (currentExperience - amount < 0)
        {
            return;
        }
        
        currentExperience -= amount;
        onExperienceChanged.Invoke(currentExperience);
    }
}

public class ExperienceDataResult
{
    public int currentLevel;
    public int sliderMinValue;
    public int sliderMaxValue;
}
