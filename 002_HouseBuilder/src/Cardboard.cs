/*
 * A box holding several copies of one Item. SetCardboardData fills it and puts the item's icon on
 * every icon sprite, and Interact moves the copies into the inventory one at a time.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Cardboard : ItemObject
{
    public int itemsCount;
    [SerializeField] private List<SpriteRenderer> itemIcons;
    [SerializeField] private Vector3 deliverySlotPosition;

    public Vector3 DeliverySlotPosition => deliverySlotPosition;

    public void SetCardboardData(Item item, int itemsCount)
    {
        this.item = item;
        this.itemsCount = itemsCount;

        foreach(var icon in itemIcons)
        {
            icon.sprite = item.icon;
        }
    }
   
    public override void Interact()
    {
        // _alreadyAdded stops a second pickup from the same box before the deferred Destroy takes
        // effect.
        if (_alreadyAdded) return;

        // Example: with itemsCount 3 and room for two, two adds succeed and the count drops to 1.
        // The third add fails, and the box stays and shows x1.
        for (; itemsCount > 0; itemsCount--)
        {
            // If the inventory fills partway, the box stays with what did not fit.
            if (!Singleton<InventoryController>.Instance.AddItemToSlot(item, currentUsingValue))
            {
                return;
            }
        }

        _alreadyAdded = true;
        Destroy(gameObject);
    }

    public override string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToPickUp",
               HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact")) + " x" + itemsCount.ToString();
    }
}
