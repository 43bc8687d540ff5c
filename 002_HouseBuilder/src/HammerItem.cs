/*
 * Animates the hammer on each use; its sound plays only when AluminumCablesController reports an
 * aluminium element hit.
 */
using UnityEngine;

public class HammerItem : UtilityItem
{
    /// <summary>
    /// Each hammer instance counts toward the FindHammer objective once, on Start.
    /// </summary>
    private void Start()
    {
        DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FindHammer);
    }
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (animator != null)
        {
            animator.SetBool("IsUsed", true);
        }

        if (Singleton<AluminumCablesController>.Instance.CheckForAluminumElementHit())
        {
            DependencyManager.audioManager.PlaySound(itemSound);
        }
    }
}
