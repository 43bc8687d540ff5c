/*
 * Spreads cement mortar on floor channel elements and refills from a mortar bucket. The item's
 * using value is the mortar load: each successful application asks the inventory to take 1 off it,
 * and a refill sets it back to the item's full using unit.
 */
using UnityEngine;

public class TrowelItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        // The animator flag is set on every use, whatever was hit.
        if (animator != null)
            animator.SetBool("IsUsed", true);

        if (toolAction is ChannelElement channelElement)
        {
            if (channelElement.channelPlace == ChannelPlace.Floor)
            {
                StartApplyingCementMortar(channelElement);
            }
        }
        else if (toolAction is CementMortarBucket cementMortarBucket)
        {
            // Refills only when the load isn't already a full unit and only if the bucket gives
            // mortar; the slot value and using bar are then updated to match.
            if (currentUsingValue != item.usingUnit)
            {
                if(cementMortarBucket.UseCementMortar())
                {
                    currentUsingValue = item.usingUnit;
                    Singleton<InventoryController>.Instance.currentSelectedSlot.usingValue = currentUsingValue;
                    Singleton<InventoryController>.Instance.itemUsingBar.SetUsingBar(this);
                    DependencyManager.audioManager.PlaySound(Sound.TakingPuttyFromBucket);
                }
            }
        }
    }

    private void StartApplyingCementMortar(ChannelElement channelElement)
    {
        if (currentUsingValue > 0f)
        {
            if (channelElement.ApplyCementMortar())
            {
                DependencyManager.audioManager.PlayItemSound(itemSound);

                if (particleEffect != null)
                {
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                }

                Singleton<InventoryController>.Instance.SubtractItemUsingValue(1f);                
            }
        }
    }
}
