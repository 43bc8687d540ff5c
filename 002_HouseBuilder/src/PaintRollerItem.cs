/*
 * Paint roller that paints channel elements while it holds paint and refills from a paint bucket,
 * keeping the inventory slot and the usage bar in sync.
 */
using UnityEngine;

public class PaintRollerItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (animator != null)
        {
            animator.SetBool("IsUsed", true);
        }

        // Painting requires a positive remaining value and a successful ApplyPaint; only then is
        // one unit subtracted through the inventory.
        if (toolAction is ChannelElement channelElement)
        {
            if (currentUsingValue > 0 && channelElement.ApplyPaint())
            {
              
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                {
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                }
                    
                Singleton<InventoryController>.Instance.SubtractItemUsingValue(1);
            }
        }
        else if (toolAction is PaintBucket paintBucket)
        {
            // Refills to item.usingUnit only when the roller is not already full and the bucket
            // gives paint. For example, with usingUnit 5 and 2 left, a click sets the value to 5
            // and updates the slot and the bar.
            if (currentUsingValue != item.usingUnit && paintBucket.UsePaint() )
            {
                currentUsingValue = item.usingUnit;
                Singleton<InventoryController>.Instance.currentSelectedSlot.usingValue = currentUsingValue;
                Singleton<InventoryController>.Instance.itemUsingBar.SetUsingBar(this); 
                DependencyManager.audioManager.PlaySound(Sound.TakingPaintFromBucket);
            }
        
        }
        
    }
}
