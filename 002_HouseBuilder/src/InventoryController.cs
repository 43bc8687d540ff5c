/*
 * Runs the player's hotbar. Number keys and the scroll wheel pick a slot, and picking one destroys
 * the previous held object and spawns the new slot's holding prefab at a hand point. Whenever the
 * held object changes, ActionController's current item and the using bar are updated with it.
 * Picking up, dropping, selling and consuming change slot quantities and the using value, which
 * the slot keeps while its item isn't held. The controller also builds the per-slot save list and
 * fades in item names.
 */
using System.Collections.Generic;
using DG.Tweening;
using HouseBuilder.Player;
using Systems;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InventoryController : Singleton<InventoryController>, IInputAction
{
    [SerializeField] private InputActionReference dropAction;
    /// <summary>
    /// Slot order is the hotbar order. Index i answers to number key i+1 and is position i in the
    /// saved data.
    /// </summary>
    [SerializeField] private List<InventorySlot> inventorySlots;

    [Space]
    [SerializeField] private List<Item> allItems;

    [Space]
    [Header("Colors")]
    [SerializeField] private Color normalSlotTileColor;
    [SerializeField] private Color selectedSlotTileColor;

    [Space]
    [HideInInspector] public InventorySlot currentSelectedSlot;
    
    public Transform leftHandPoint;
    public Transform rightHandPoint;
    /// <summary>
    /// A wayOfHolding of 0 parents the held object to rightHandPoint and any other value to
    /// bothHandsPoint. bothHandsPoint also sets where dropped items appear and which way they are
    /// thrown.
    /// </summary>
    public Transform bothHandsPoint;

    /// <summary>
    /// This is the held object spawned from the selected slot's item. It is null while the slot is
    /// empty or nothing is selected, and every change to it is passed on to ActionController and
    /// itemUsingBar.
    /// </summary>
    private UtilityItem spawnedItem;

    [Space] 
    public Hands hands;

    [Space]
    [SerializeField] private float itemThrowingForce;

    [Space] 
    public ItemUsingBar itemUsingBar;

    [Space]
    public TMP_Text itemNameDisplay;
    public float itemNameDisplayingAnimationTime = 0.5f;
    public float itemNameDisplayingInterval = 2f;
    /// <summary>
    /// Kept so that a new DisplayItemName call can kill a fade that is still running.
    /// </summary>
    private Sequence itemNameSequence;

    public Color NormalSlotTileColor => normalSlotTileColor;
    public Color SelectedSlotTileColor => selectedSlotTileColor;
    public UtilityItem SpawnedItem => spawnedItem;
    
    /// <summary>
    /// Update and DropItem check this. While it is false, no selecting, scrolling, selling or
    /// dropping happens.
    /// </summary>
    public bool IsActive { get; set; }

    private void Awake()
    {
        // Reads its keys from the start, as the player's other controls do; overlays turn it off.
        IsActive = true;

        // Dropping is driven by the input action's event rather than polled. OnDestroy removes the
        // handler so the action stops calling into this controller.
        dropAction.action.performed += DropItem;
    }

    private void Update()
    {
        if (!IsActive) return;
        
        SelectSlot();
        ScrollSlot();

        // Selling is polled directly on the B key.
        if (Input.GetKeyDown(KeyCode.B))
            SellCurrentItem();
    }

    private void OnDestroy()
    {
        dropAction.action.performed -= DropItem;
    }

    private void SelectSlot()
    {
        // Slot keys are ignored while a full-screen tutorial is open.
        if (TutorialManager.currentTutorial is FullScreenTutorial) return;
        
        for (var i = 0; i < inventorySlots.Count; i++)
        {
            // The digit KeyCode values are consecutive, so slot 0 answers to key 1 and slot 2 to
            // key 3.
            if (Input.GetKeyDown(KeyCode.Alpha1 + i))
            {
                // Pressing the key of the slot that is already selected deselects it and puts the
                // held object away, leaving nothing selected.
                if (currentSelectedSlot == inventorySlots[i])
                {
                    currentSelectedSlot.SetSelection(false);
                    currentSelectedSlot = null;
                    
                    // The held object is released and its preview hidden before it is destroyed.
                    // ActionController then receives the null reference.
                    if (spawnedItem != null)
                    {
                        spawnedItem.Release();
                        spawnedItem.HidePreview();
                        Destroy(spawnedItem.gameObject);
                        spawnedItem = null;
                        
                        ActionController.SetCurrentItem(spawnedItem);

                        itemUsingBar.Hide();
                    }
                }
                else
                {
                    // When switching slots, the old selection is cleared and its held object
                    // destroyed before anything is spawned for the new slot.
                    if (currentSelectedSlot != null)
                    {
                        currentSelectedSlot.SetSelection(false);

                        if (spawnedItem != null)
                        {
                            spawnedItem.Release();
                            spawnedItem.HidePreview();
                            Destroy(spawnedItem.gameObject);
                            spawnedItem = null;

                            ActionController.SetCurrentItem(spawnedItem);

                            itemUsingBar.Hide();
                        }
                    }

                    currentSelectedSlot = inventorySlots[i];
                    currentSelectedSlot.SetSelection(true);

                    if (currentSelectedSlot.CurrentItem != null)
                    {
                        // The slot's stored usingValue is handed to the new held object, so a
                        // partly used item keeps its level between selections.
                        spawnedItem = Instantiate(currentSelectedSlot.CurrentItem.holdingItemPrefab, currentSelectedSlot.CurrentItem.wayOfHolding == 0 ? rightHandPoint : bothHandsPoint);
                        ActionController.SetCurrentItem(spawnedItem);
                        
                        spawnedItem.currentUsingValue = currentSelectedSlot.usingValue;

                        itemUsingBar.SetUsingBar(spawnedItem);

                        // These values are local to the chosen hand point, so they are read from
                        // the item's holding data.
                        spawnedItem.transform.localPosition = currentSelectedSlot.CurrentItem.localHoldingPosition;
                        spawnedItem.transform.localEulerAngles = currentSelectedSlot.CurrentItem.localHoldingRotation;
                        spawnedItem.transform.localScale = currentSelectedSlot.CurrentItem.localHoldingScale;
                        
                        // An item's own tutorial shows the first time that item is selected, but
                        // only after the gameplay tutorial has been passed.
                        if (TutorialManager.gameplayTutorialPassed && currentSelectedSlot.CurrentItem.tutorial != null && currentSelectedSlot.CurrentItem.tutorial.alreadySeen == false)
                            Singleton<TutorialManager>.Instance.ShowTutorial(currentSelectedSlot.CurrentItem.tutorial.tutorialName);
                    }
                }
            }
        }
    }

    private void ScrollSlot()
    {
        if (TutorialManager.currentTutorial is FullScreenTutorial) return;
        
        float mouseScroll = Input.GetAxis("Mouse ScrollWheel");
        if (mouseScroll != 0)
        {
            var index = inventorySlots.IndexOf(currentSelectedSlot);
            // Nothing selected counts as index -1, so scrolling down from there selects slot 0.
            if (currentSelectedSlot == null)
                index = -1;
            
            // Scrolling up lowers the index and scrolling down raises it, wrapping at both ends.
            // With 5 slots and slot 0 selected, scrolling up gives -1, which wraps to 4. Scrolling
            // always ends with a slot selected.
            if (mouseScroll > 0)
                index--;
            else if (mouseScroll < 0)
                index++;
            
            if (index < 0)
                index = inventorySlots.Count - 1;
            else if (index >= inventorySlots.Count)
                index = 0;
            
            if (currentSelectedSlot != null)
            {
                currentSelectedSlot.SetSelection(false);

                if (spawnedItem != null)
                {
                    spawnedItem.Release();
                    spawnedItem.HidePreview();
                    Destroy(spawnedItem.gameObject);
                    spawnedItem = null;

                    ActionController.SetCurrentItem(spawnedItem);

                    itemUsingBar.Hide();
                }
            }

            currentSelectedSlot = inventorySlots[index];
            currentSelectedSlot.SetSelection(true);

            if (currentSelectedSlot.CurrentItem != null)
            {
                spawnedItem = Instantiate(currentSelectedSlot.CurrentItem.holdingItemPrefab, currentSelectedSlot.CurrentItem.wayOfHolding == 0 ? rightHandPoint : bothHandsPoint);
                ActionController.SetCurrentItem(spawnedItem);
                
                spawnedItem.currentUsingValue = currentSelectedSlot.usingValue;
                
                itemUsingBar.SetUsingBar(spawnedItem);

                spawnedItem.transform.localPosition = currentSelectedSlot.CurrentItem.localHoldingPosition;
                spawnedItem.transform.localEulerAngles = currentSelectedSlot.CurrentItem.localHoldingRotation;
                spawnedItem.transform.localScale = currentSelectedSlot.CurrentItem.localHoldingScale;
                
                if (TutorialManager.gameplayTutorialPassed && currentSelectedSlot.CurrentItem.tutorial != null && currentSelectedSlot.CurrentItem.tutorial.alreadySeen == false)
                    Singleton<TutorialManager>.Instance.ShowTutorial(currentSelectedSlot.CurrentItem.tutorial.tutorialName);
            }
        }
    }

    private void DropItem(InputAction.CallbackContext callbackContext)
    {
        if (!IsActive) return;
        
        if (currentSelectedSlot != null && spawnedItem != null)
        {
            // With more than one unit, one unit is thrown while the held object stays, because the
            // remaining units still fill the slot.
            if (currentSelectedSlot.Quantity > 1)
            {
                currentSelectedSlot.SetQuantity(currentSelectedSlot.Quantity - 1);
                
                var itemObject = Instantiate(currentSelectedSlot.CurrentItem.pickupItemPrefab, bothHandsPoint.position, Quaternion.identity);
                // The thrown pickup copies the held object's current using value.
                itemObject.currentUsingValue = spawnedItem.currentUsingValue;

                // A Rigidbody is added at runtime and pushed with VelocityChange, so
                // itemThrowingForce acts as a speed regardless of mass.
                itemObject.gameObject.AddComponent<Rigidbody>().AddForce(bothHandsPoint.forward * itemThrowingForce, ForceMode.VelocityChange);
                
                spawnedItem.Release();
                spawnedItem.HidePreview();
                return;
            }
            
            var newItemObject = Instantiate(currentSelectedSlot.CurrentItem.pickupItemPrefab, bothHandsPoint.position, Quaternion.identity);
            newItemObject.currentUsingValue = spawnedItem.currentUsingValue;
            
            newItemObject.gameObject.AddComponent<Rigidbody>().AddForce(bothHandsPoint.forward * itemThrowingForce, ForceMode.VelocityChange);

            // Unity's Destroy takes effect at the end of the frame, so the Release and HidePreview
            // calls below still reach the component.
            Destroy(spawnedItem.gameObject);
            currentSelectedSlot.ClearSlot();
            spawnedItem.Release();
            spawnedItem.HidePreview();
            spawnedItem = null;

            DependencyManager.audioManager.PlaySound(Sound.ItemThrowOut);

            // Passing null to SetUsingBar hides the bar.
            itemUsingBar.SetUsingBar(spawnedItem);
            
            ActionController.SetCurrentItem(spawnedItem);
        }
    }

    public bool AddItemToSlot(Item item, float itemUsingValue = 0f)
    {
        // A stackable item first goes onto a slot that already holds the same item. SetViewData
        // there adds one to the quantity and doesn't store the given using value.
        if (item.stackable)
        {
            var Slot = CheckForSlotWithItem(item);
            if (Slot != null)
            {
                Slot.SetViewData(item, itemUsingValue);
                
                DependencyManager.audioManager.PlaySound(Sound.ItemPickUp);
                
                return true;
            }
        }
        
        // Otherwise the item goes into the first slot that accepts it. Since no slot holds this
        // item yet, that is the first empty slot.
        foreach (var slot in inventorySlots)
        {
            if (slot.SetViewData(item, itemUsingValue))
            {
                // If the item lands in the selected slot, which was empty, the held object is
                // spawned at once with the new using value.
                if (currentSelectedSlot == slot)
                {
                    currentSelectedSlot.SetSelection(true);
                    if (currentSelectedSlot.CurrentItem != null && currentSelectedSlot.Quantity == 1)
                    {
                        spawnedItem = Instantiate(currentSelectedSlot.CurrentItem.holdingItemPrefab, currentSelectedSlot.CurrentItem.wayOfHolding == 0 ? rightHandPoint : bothHandsPoint);
                        ActionController.SetCurrentItem(spawnedItem);
                        spawnedItem.currentUsingValue = itemUsingValue;
                        
                        itemUsingBar.SetUsingBar(spawnedItem);
                        
                        spawnedItem.transform.localPosition = currentSelectedSlot.CurrentItem.localHoldingPosition;
                        spawnedItem.transform.localEulerAngles = currentSelectedSlot.CurrentItem.localHoldingRotation;
                        spawnedItem.transform.localScale = currentSelectedSlot.CurrentItem.localHoldingScale;
                    }
                }
                
                DependencyManager.audioManager.PlaySound(Sound.ItemPickUp);
                
                return true;
            }
        }

        // Reached only when no slot accepted the item.
        if (TutorialManager.gameplayTutorialPassed) 
            Singleton<TutorialManager>.Instance.ShowTutorial("InventoryFull");
        return false;
    }

    public void AddItemToSlotOrDrop(Item item, float itemUsingValue = 0f)
    {
        if (AddItemToSlot(item, itemUsingValue) == false)
        {
            // When no slot has room, the item is thrown out in front of the player.
            var itemObject = Instantiate(item.pickupItemPrefab, bothHandsPoint.position, Quaternion.identity);
            itemObject.gameObject.AddComponent<Rigidbody>().AddForce(bothHandsPoint.forward * itemThrowingForce, ForceMode.VelocityChange);
        }
    }

    public InventorySlot CheckForSlotWithItem(Item item)
    {
        // Compares Item references and returns the first slot holding that same item, or null.
        return inventorySlots.Find(slot => slot.CurrentItem == item);
    }

    public void RemoveItem()
    {
        if (currentSelectedSlot != null && spawnedItem != null)
        {
            if (currentSelectedSlot.Quantity > 1)
            {
                currentSelectedSlot.SetQuantity(currentSelectedSlot.Quantity - 1);

                // The next unit in the stack starts fresh: at 0 when defaultUsingZero is set,
                // otherwise full at usingUnit. For example, a usingUnit of 10 resets the bar to
                // 10.
                if (spawnedItem.item.defaultUsingZero)
                    spawnedItem.currentUsingValue = 0f;
                else
                    spawnedItem.currentUsingValue = spawnedItem.item.usingUnit;
                currentSelectedSlot.usingValue = spawnedItem.currentUsingValue;
            }
            else
            {
                // With the last unit consumed, the held object is destroyed and the slot emptied.
                // The selection stays on the now-empty slot.
                Destroy(spawnedItem.gameObject);
                currentSelectedSlot.ClearSlot();
                spawnedItem = null;
                
                ActionController.SetCurrentItem(spawnedItem);
            }
            
            itemUsingBar.SetUsingBar(spawnedItem);
        }
    }

    public void SellCurrentItem()
    {
        if (!TutorialManager.gameplayTutorialPassed) return;
        // Selling is blocked until the gameplay tutorial is passed, and the item with id
        // Item_Hammer is never sold.
        if (spawnedItem != null && spawnedItem.item.id == "Item_Hammer") return;
        
        if (currentSelectedSlot != null && spawnedItem != null)
        {
            if (currentSelectedSlot.Quantity > 1)
            {
                currentSelectedSlot.SetQuantity(currentSelectedSlot.Quantity - 1);

                if (spawnedItem.item.defaultUsingZero)
                    spawnedItem.currentUsingValue = 0f;
                else
                    spawnedItem.currentUsingValue = spawnedItem.item.usingUnit;
                currentSelectedSlot.usingValue = spawnedItem.currentUsingValue;
                
                // Each sale pays the item's price for one unit.
                DependencyManager.moneyManager.AddMoney(spawnedItem.item.price);
            }
            else
            {
                Destroy(spawnedItem.gameObject);
                currentSelectedSlot.ClearSlot();
                // The price is read before spawnedItem is set to null.
                DependencyManager.moneyManager.AddMoney(spawnedItem.item.price);
                spawnedItem = null;
                
                ActionController.SetCurrentItem(spawnedItem);
            }
            
            itemUsingBar.SetUsingBar(spawnedItem);
        }
    }

    public void ClearInventory()
    {
        // Every slot is emptied first. Then the held object is removed and the selection dropped,
        // so afterwards nothing is selected or held.
        foreach (var slot in inventorySlots) 
            slot.ClearSlot();

        if (spawnedItem != null)
        {
            Destroy(spawnedItem.gameObject);
            spawnedItem = null;
            
            itemUsingBar.Hide();
            
            ActionController.SetCurrentItem(null);
        }

        if (currentSelectedSlot != null)
            currentSelectedSlot.SetSelection(false);
        currentSelectedSlot = null;
    }

    public Item GetItemById(string id)
    {
        foreach (var item in allItems)
            if (item.id == id)
                return item;

        // Linear search by id. An unknown id logs an error and returns null.
        Debug.LogError("No item added with following id: " + id);
        return null;
    }

    public List<InventorySlotData> GetInventoryDataToSave()
    {
        var inventoryData = new List<InventorySlotData>();

        // Builds one entry per slot in slot order. An empty slot gives an entry with default
        // fields (null itemId, 0 quantity, 0 usingValue), so the list length always equals the
        // slot count.
        foreach (var slot in inventorySlots)
        {
            var slotData = new InventorySlotData();

            if (slot.CurrentItem != null)
            {
                slotData.itemId = slot.CurrentItem.id;
                slotData.quantity = slot.Quantity;
                slotData.usingValue = slot.usingValue;
            }
            
            inventoryData.Add(slotData);
        }

        return inventoryData;
    }

    public void SubtractItemUsingValue(float value)
    {
        // This assumes a held object and a selected slot exist. The slot mirrors the new value so
        // it survives reselection: 1 minus 0.25 leaves 0.75. At 0 or below, a removeWhenUsed item
        // loses one unit through RemoveItem.
        spawnedItem.currentUsingValue -= value;
        currentSelectedSlot.usingValue = spawnedItem.currentUsingValue;
        
        if (spawnedItem.item.removeWhenUsed && spawnedItem.currentUsingValue <= 0)
            RemoveItem();
        
        itemUsingBar.SetUsingBar(spawnedItem);
    }

    public void DisplayItemName(Item item)
    {
        if (item == null) return;
        
        // Killing the old sequence restarts the fade instead of letting two sequences fight over
        // the label's alpha.
        if (itemNameSequence != null) itemNameSequence.Kill();
        
        itemNameSequence = DOTween.Sequence();
        
        // The item's name is used as the translation key.
        itemNameDisplay.text = DependencyManager.translationManager.GetTranslationForKey(item.name);

        // The label is set transparent at once, fades in, holds, then fades out. With the default
        // values this takes 0.5 + 2 + 0.5 = 3 seconds.
        itemNameSequence.Append(itemNameDisplay.DOFade(0, 0));
        itemNameSequence.Append(itemNameDisplay.DOFade(1, itemNameDisplayingAnimationTime));
        itemNameSequence.AppendInterval(itemNameDisplayingInterval);
        itemNameSequence.Append(itemNameDisplay.DOFade(0, itemNameDisplayingAnimationTime));
    }
}
