/*
 * Holds one quest's settings and live progress as a ScriptableObject asset: its objectives, the
 * quest that unlocks it, shop item sets, money values and star score. InitializeQuest reads the
 * saved star count, so passStars and questPassed reflect earlier play. MarkAsCompleted writes
 * passStars back under the same key. Gameplay reports progress through IncrementObjective and
 * DecrementObjective. These update the first objective of the matching type and raise
 * onObjectiveChanged. Only increments then run CheckQuestCompletionLevels, which may raise the
 * one-star, two-star and full-completion events.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Quest", menuName = "Quest System/Quest")]
public class Quest : ScriptableObject
{
    public string questName;
    public Scene scene;
    public bool questPassed;
    public bool tutorial;
    [Space]
    public string author;
    public Sprite authorPicture;
    public string messageTitleKey;
    public string messageKey;
    public int moneyForItems;
    public int reward;
    [HideInInspector]
    public int passTimeMinutes;
    [HideInInspector]
    public int passTimeSeconds;
    [Space]
    public int passStars;
    [Space]
    public bool usePredefinedFuseBox;
    public bool usePredefinedElectricComponents;
    public bool usePredefinedLamps;
    public bool usePredefinedSolarElements;
    [Space]
    public Quest availableAfter;
    [Space]
    public ShopItems toolsItems;   
    public ShopItems materialsItems;   
    public ShopItems devicesItems;  
    [Space]
    public List<QuestNeededItem> neededItems;
    [Space]
    public List<QuestObjective> objectives;
    [Space]
    public UnityEvent onObjectiveChanged;
    public UnityEvent onOneStarCompleted;
    public UnityEvent onTwoStarsCompleted;
    public UnityEvent onQuestCompleted;

    public void InitializeQuest()
    {
        // The save key is built from questName, so quests with the same name share one stored
        // score. A missing entry yields 0, which means the quest has not been passed.
        passStars = DataManager.LoadData<int>($"Quest_{questName}_Passed", 0);
        questPassed = passStars > 0;
    }

    public bool IsCompleted()
    {
        // An empty objectives list returns true, so such a quest counts as fully complete.
        foreach (var objective in objectives)
        {
            if (!objective.IsCompleted)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsFinished()
    {
        return passStars > 0;
    }

    public void IncrementObjective(QuestObjectiveType objectiveType)
    {
        // Default is never matched, even if an objective has that type.
        if (objectiveType == QuestObjectiveType.Default) return;

        // Only the first objective of the given type is advanced. Later objectives with the same
        // type stay untouched.
        foreach (var objective in objectives)
        {
            if (objective.objectiveType == objectiveType)
            {
                objective.IncrementAmount();
                onObjectiveChanged.Invoke();
                // Completion is checked only on increments, so DecrementObjective never lowers
                // passStars.
                CheckQuestCompletionLevels();
                return;
            }
        }
    }

    public void DecrementObjective(QuestObjectiveType objectiveType)
    {
        if (objectiveType == QuestObjectiveType.Default) return;

        foreach (var objective in objectives)
        {
            if (objective.objectiveType == objectiveType)
            {
                objective.DecrementAmount();
                onObjectiveChanged.Invoke();
                return;
            }
        }
    }

    public void ResetQuest()
    {
        foreach(QuestObjective objective in objectives)
        {
            // SetAmount also clears each objective's rewarded flag, so the completion bonus can be
            // paid again in a new run.
            objective.SetAmount(0);
        }
        onObjectiveChanged.Invoke();
    }

    public bool IsLevelCompleted(QuestObjectiveLevel level)
    {
        bool hasTargetLevel = false;

        foreach (var objective in objectives)
        {
            if (objective.objectiveLevel == level)
            {
                hasTargetLevel = true;
                if (!objective.IsCompleted)
                {
                    return false;
                }
            }
        }

        // A level with no objectives counts as not completed. A quest without OneStar objectives
        // therefore never earns one star here.
        if (!hasTargetLevel) return false;
        return true;
    }

    public void CheckQuestCompletionLevels()
    {
        // The passStars guards stop a level from firing again once it is reached or passed. Both
        // checks can pass in one call: from 0, if all OneStar and TwoStars objectives are done,
        // passStars goes to 1 and then 2, and both events fire in that order.
        if (passStars == 0 && IsLevelCompleted(QuestObjectiveLevel.OneStar))
        {
            Debug.Log($"{questName} quest completed with 1 star!");
            passStars = 1;
            onOneStarCompleted.Invoke();
        }
        if (passStars <= 1 && IsLevelCompleted(QuestObjectiveLevel.TwoStars))
        {
            Debug.Log($"{questName} quest completed with 2 stars!");
            passStars = 2;
            onTwoStarsCompleted.Invoke();
        }
        // This check has no passStars guard. Once every objective is done, each later increment of
        // a listed type sets 3 again and raises onQuestCompleted again.
        if (IsCompleted())
        {
            Debug.Log($"{questName} quest completed with 3 stars!");
            passStars = 3;
            onQuestCompleted.Invoke();
        }
    }

    public void MarkAsCompleted()
    {
        questPassed = true;
        // Stores the current passStars under the key InitializeQuest reads, so callers set
        // passStars before calling this.
        DataManager.SaveData($"Quest_{questName}_Passed", passStars);
    }
}

/// <summary>
/// Pairs an item with the count the quest needs. QuestDetailsPanel lists these as bullets.
/// </summary>
[System.Serializable]
public class QuestNeededItem
{
    public Item item;
    public int count;
}
