/*
 * Putty knife that spreads joint compound on channel elements, including the wall point a wire
 * connector is attached to. It refills from a joint compound bucket and keeps the inventory slot
 * and the usage bar matching its remaining amount.
 */
using UnityEngine;
public class PuttyKnifeItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (animator != null)
        {
            animator.SetBool("IsUsed", true);
        }

        if (toolAction is ChannelElement channelElement)
        {
            StartApplyingJointCompound(channelElement);
        }
        else if (toolAction is WireConnector wireConnector)
        {
            // A connector with no attached wall point is ignored.
            if (wireConnector.attachedWallPoint != null)
            {
                StartApplyingJointCompound(wireConnector.attachedWallPoint);
            }
        }
        else if (toolAction is JointCompoundBucket jointCompoundBucket)
        {
            // Refills only when the knife is not already at item.usingUnit and the bucket gives
            // compound. The slot value and the usage bar are then updated to the full amount.
            if (currentUsingValue != item.usingUnit && jointCompoundBucket.UseJointCompound() )
            {
                currentUsingValue = item.usingUnit;
                Singleton<InventoryController>.Instance.currentSelectedSlot.usingValue = currentUsingValue;
                Singleton<InventoryController>.Instance.itemUsingBar.SetUsingBar(this); 
                DependencyManager.audioManager.PlaySound(Sound.TakingPuttyFromBucket);
            }
        
        }
    }

    /// <summary>
    /// Needs a positive remaining value and a successful ApplyJointCompound before it plays
    /// feedback and subtracts one unit through the inventory.
    /// </summary>
    private void StartApplyingJointCompound(ChannelElement channelElement)
    {
        if (currentUsingValue > 0 &&  channelElement.ApplyJointCompound())
        {
            DependencyManager.audioManager.PlayItemSound(itemSound);
            if (particleEffect != null)
            {
                Instantiate(particleEffect, transform.position, Quaternion.identity);
            }
                
            Singleton<InventoryController>.Instance.SubtractItemUsingValue(1);
        }
       
    }
}
