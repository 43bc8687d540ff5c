/*
 * Marks the storage as connected and advances the current quest objective, but only on the first
 * call.
 */
using UnityEngine;

public class EnergyStorage : MonoBehaviour
{
    private bool isConnected = false;

    public void SetConnectedStatus()
    {
        if (isConnected)
        {
            return;
        }

        isConnected = true;
        DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.EnergyStorageCorrectConnection);
    }
}
