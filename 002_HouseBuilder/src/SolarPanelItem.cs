/*
 * Inserts a solar panel into the frame it is used on; the item leaves the inventory, with sound
 * and particles, only when the frame accepts the panel.
 */
using UnityEngine;

public class SolarPanelItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is SolarPanelFrame solarPanelFrame)
        {
            if (solarPanelFrame.TryToInsertSolarPanel())
            {
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlaySound(Sound.InsertingFuse);

                if (particleEffect != null)
                {
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                }
            }
        }
    }
}
