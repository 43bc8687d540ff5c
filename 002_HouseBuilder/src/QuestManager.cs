/*
 * Runs the quest flow. At start it loads each quest's saved stars. StartQuest checks the
 * prerequisite, resets progress, grants the item money, loads the quest scene and wires the star
 * events to its handlers. The active quest lives in the static currentQuest, which other scripts
 * read across scene loads. Gameplay sends objective updates to that quest through the Increment
 * and Decrement methods. The handlers do nothing while TutorialManager.gameplayTutorialPassed is
 * false, which StartQuest sets for tutorial quests. Otherwise they save the stars and open the
 * finish or summary panel.
 */
using System;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    public QuestList quests;
    public Quest testQuest;
    public static Quest currentQuest;

    [HideInInspector]
    public DateTime questStartTime;

    private void Start()
    {
        InitializeQuests();
    }

    public void InitializeQuests()
    {
        foreach (Quest quest in quests)
        {
            quest.InitializeQuest();
        }
    }

    public void StartQuest(Quest quest)
    {
        // IsFinished reads passStars, so a prerequisite counts as done once it has at least one
        // star.
        if (quest.availableAfter != null && !quest.availableAfter.IsFinished())
        {
            Debug.Log($"To play this Quest you need to finish '{quest.availableAfter.questName}' quest first");
            return;
        }

        // The order matters here. currentQuest must be set before ResetChannelsAsRequiredObjective
        // reads it. ResetQuest then zeroes the counts and raises onObjectiveChanged.
        questStartTime = DateTime.Now;
        currentQuest = quest;
        ResetChannelsAsRequiredObjective();
        currentQuest.ResetQuest();

        TutorialManager.gameplayTutorialPassed = !quest.tutorial;

        // Item money is added on every start, including restarts from the summary panel.
        DependencyManager.moneyManager.AddMoney(quest.moneyForItems);
        DependencyManager.sceneLoader.LoadScene(quest.scene, true);

        DependencyManager.statsManager.ResetStats();
        // Clearing the listeners first keeps repeated starts of the same asset from stacking
        // handlers. It also removes listeners that other scripts added.
        currentQuest.onQuestCompleted.RemoveAllListeners();
        currentQuest.onQuestCompleted.AddListener(HandleQuestFinishing);
        currentQuest.onOneStarCompleted.RemoveAllListeners();
        currentQuest.onOneStarCompleted.AddListener(HandleQuestFinishingOneStar);
        currentQuest.onTwoStarsCompleted.RemoveAllListeners();
        currentQuest.onTwoStarsCompleted.AddListener(HandleQuestFinishingTwoStars);
    }

    public void HandleQuestFinishing()
    {
        if (!TutorialManager.gameplayTutorialPassed)
        {
            return;
        }
        DependencyManager.statsManager.SetCompletionTime(DateTime.Now - questStartTime);
        // Only full completion scores 3 and pays the reward. The one-star and two-star handlers
        // pay nothing extra.
        currentQuest.passStars = 3;
        currentQuest.MarkAsCompleted();
        DependencyManager.moneyManager.AddMoney(currentQuest.reward);
        Singleton<Crosshair>.Instance.SetCursorActivity(true);
        Singleton<QuestSummaryPanel>.Instance.ShowSummaryPanel();
    }

    public void HandleQuestFinishingOneStar()
    {
        if (!TutorialManager.gameplayTutorialPassed)
        {
            return;
        }
        // The score is saved at once, so the star is kept even if the player continues and then
        // leaves the scene.
        currentQuest.passStars = 1;
        currentQuest.MarkAsCompleted();
        Singleton<Crosshair>.Instance.SetCursorActivity(true);
        Singleton<QuestFinishView>.Instance.ShowPanel();
    }

    public void HandleQuestFinishingTwoStars()
    {
        if (!TutorialManager.gameplayTutorialPassed)
        {
            return;
        }
        currentQuest.passStars = 2;
        currentQuest.MarkAsCompleted();
        Singleton<Crosshair>.Instance.SetCursorActivity(true);
        Singleton<QuestFinishView>.Instance.ShowPanel();
    }

    private void ResetChannelsAsRequiredObjective()
    {
        if (currentQuest == null)
        {
            Debug.LogError("Current Quest is null!");
            return;
        }

        foreach (QuestObjective objective in currentQuest.objectives)
        {
            // These objectives are set to zero required, which makes them complete at once.
            // UpdateProgress then leaves them out of both the filled count and the total.
            if (objective.objectiveType == QuestObjectiveType.JointCompountUsing || objective.objectiveType == QuestObjectiveType.PaintUsing || objective.objectiveType == QuestObjectiveType.CementMortarUsing || objective.objectiveType == QuestObjectiveType.AluminumElementsRemoving){
                objective.requiredAmount = 0;
            }
        }
    }

    public void IncrementCurrentQuestObjective(QuestObjectiveType objectiveType)
    {
        // Gameplay can report objectives while no quest is active. Those calls only log a warning.
        if (currentQuest == null)
        {
            Debug.LogWarning("No quest is currently active.");
            return;
        }

        currentQuest.IncrementObjective(objectiveType);
    }

    public void DecrementCurrentQuestObjective(QuestObjectiveType objectiveType)
    {
        if (currentQuest == null)
        {
            Debug.LogWarning("No quest is currently active.");
            return;
        }

        currentQuest.DecrementObjective(objectiveType);
    }
}
