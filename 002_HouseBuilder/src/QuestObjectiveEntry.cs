/*
 * Shows one unfinished objective in the progress panel as current/required plus its translated
 * type name. Its stars are coloured to show which score level the objective belongs to.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestObjectiveEntry: MonoBehaviour
{
    public TMP_Text entryText;
    [Space]
    public List<Image> stars;

    public void SetEntry(QuestObjective objective){
        SetEntryText(objective);
        UpdateStars(ConvertObjectiveLevelToStarsInt(objective.objectiveLevel));
    }
    
    private void SetEntryText(QuestObjective objective){
        // Shows requiredAmount itself, not the threshold from acceptablePercentage. At 70% of 5 it
        // reads 3/5, and 4 completes the objective.
        entryText.text = $"{objective.currentAmount}/{objective.requiredAmount} {DependencyManager.translationManager.GetTranslationForKey(objective.objectiveType.ToString())}";
    }

    private void UpdateStars(int starsAchieved)
    {
        for (int i = 0; i < stars.Count; i++)
        {
            if (i < starsAchieved)
            {
                stars[i].color = Color.white;
            }
            else
            {
                stars[i].color = Color.black;
            }
        }
    }

    /// <summary>
    /// Default maps to 1, so any other level value shows one star.
    /// </summary>
    private int ConvertObjectiveLevelToStarsInt(QuestObjectiveLevel level)
    {
        switch (level)
        {
            case QuestObjectiveLevel.OneStar:
                return 1;
            case QuestObjectiveLevel.TwoStars:
                return 2;
            case QuestObjectiveLevel.ThreeStars:
                return 3;
            default:
                return 1;
        }
    }
}
