/*
 * Inserts a fuse when used on a fuse box. Only if TryToInsertFuse succeeds is the fuse taken from
 * the inventory with sound and particles, and if the running tutorial step is FuseBox_3, the lamp
 * tutorial follows.
 */
using UnityEngine;

public class FuseItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        FuseBox fuseBox = toolAction as FuseBox;
        if (fuseBox != null)
        {
            if (fuseBox.TryToInsertFuse())
            {
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlaySound(Sound.InsertingFuse);
                if (particleEffect != null)
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("FuseBox_3"))
                {
                    Singleton<GameplayTutorialController>.Instance.ShowLampTutorial();
                }
            }
        }
    }
}
