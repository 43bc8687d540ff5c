/*
 * Holds one hotbar slot's item, stack count and stored using value, and keeps its icon, count
 * label, highlight and background in step with them. InventorySlotData is the serializable form of
 * one slot for saving.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private Image icon;

    [SerializeField] private GameObject highlightEffect;
    [SerializeField] private TMP_Text quantityCounter;
    
    private int quantity;
    public float usingValue;
    
    private Item currentItem;

    public int Quantity => quantity;
    public Item CurrentItem => currentItem;

    /// <summary>
    /// Returns true when the item is taken. An empty slot takes it with quantity 1 and the given
    /// using value. A slot holding the same stackable item adds one unit and keeps its usingValue.
    /// Anything else returns false.
    /// </summary>
    public bool SetViewData(Item item, float usingValue)
    {
        if (currentItem != null)
        {
            if (currentItem == item && currentItem.stackable)
            {
                SetQuantity(quantity + 1);
                return true;
            }
            return false;
        }
        
        currentItem = item;
        icon.sprite = item.icon;
        icon.gameObject.SetActive(true);
        
        this.usingValue = usingValue;

        SetQuantity(1);
        
        return true;
    }

    public void SetSelection(bool state)
    {
        // The colors come from the InventoryController singleton, so one must exist.
        background.color = state ? InventoryController.Instance.SelectedSlotTileColor : InventoryController.Instance.NormalSlotTileColor;
    }

    public void SetQuantity(int value)
    {
        quantity = value;
        
        quantityCounter.text = "x " + (quantity);
        // The count label shows only from 2 units up. The highlight shows whenever at least one
        // unit is held.
        quantityCounter.gameObject.SetActive(value > 1);
        
        highlightEffect.SetActive(value > 0);
    }

    public void ClearSlot()
    {
        currentItem = null;
        icon.sprite = null;
        icon.gameObject.SetActive(false);

        quantity = 0;
        quantityCounter.text = quantity.ToString();
        quantityCounter.gameObject.SetActive(false);
        
        usingValue = 0f;
        
        highlightEffect.SetActive(false);
    }
}

[Serializable]
public class InventorySlotData
{
    public string itemId;
    public int quantity;
    public float usingValue;
}
