/*
 * Tracks one objective's count toward its required amount, scaled by acceptablePercentage. It
 * plays a sound and adds 100 money only on the increment that first completes the objective.
 */
using System;
using UnityEngine;

[System.Serializable]
public class QuestObjective
{
    public QuestObjectiveType objectiveType;
    public QuestObjectiveLevel objectiveLevel;
    public int requiredAmount = 1;
    public int currentAmount;
    public int acceptablePercentage = 100;
    private bool rewarded;
    /// <summary>
    /// The threshold rounds up: requiredAmount 5 at 70% needs CeilToInt(3.5) = 4. A requiredAmount
    /// of 0 is complete at once.
    /// </summary>
    public bool IsCompleted => requiredAmount == 0 || currentAmount >= Mathf.CeilToInt(requiredAmount * (acceptablePercentage / 100f));

    public void IncrementAmount()
    {
        // This guard and rewarded mean the sound and money fire only on the increment that first
        // completes the objective.
        if (IsCompleted) return;

        currentAmount++;
        if (IsCompleted && !rewarded)
        {
            rewarded = true;
            DependencyManager.audioManager.PlaySound(Sound.QuestObjectiveCompleted);
            DependencyManager.moneyManager.AddMoney(100);
        }
    }

    public void DecrementAmount()
    {
        // The count is clamped at zero. Lowering it does not clear rewarded, so completing the
        // objective again pays nothing.
        currentAmount = Mathf.Max(0, currentAmount - 1);
    }

    public void SetAmount(int amount)
    {
        currentAmount = amount;
        rewarded = false;
    }
}
