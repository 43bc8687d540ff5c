/*
 * Fills the three category list views for the scene and links the scene's delivery points and the
 * shop's open and close events to the shop manager. Awake shows quest items once the gameplay
 * tutorial is passed, shows all shop items when no quest is active, and sets nothing otherwise.
 * When bought items are hidden, OnItemBought tracks distinct purchases and, once every listed item
 * is bought, closes the shop and forces a delivery.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SceneShopController : Singleton<SceneShopController>
{
    [SerializeField]
    private Transform deliverySpawnPoint;
    [SerializeField]
    private Transform deliveryTargetPoint;
    [SerializeField]
    private Transform deliveryDeparturePoint;

    [Space]
    public ShopItemsListView shopItemsListViewTools;
    public ShopItemsListView shopItemsListViewMaterials;
    public ShopItemsListView shopItemsListViewDevices;

    [Space]
    public ShopCanvasOverlay shopView;

    private HashSet<Item> itemsBought = new HashSet<Item>();

    private void Awake()
    {

        // With a quest active but the tutorial not yet passed, no collection is set here.
        if (QuestManager.currentQuest != null)
        {
            if (TutorialManager.gameplayTutorialPassed)
            {
                SetQuestItems();
            }
        }
        else
        {
            SetAllItems();
        }
    }

    private void Start()
    {
        DependencyManager.shopManager.SetDeliveryPoints(deliverySpawnPoint, deliveryTargetPoint, deliveryDeparturePoint);

        // Each shop open or close reaches the manager, which schedules a delivery on close; the
        // listener is removed in OnDestroy.
        shopView.onStateChanged.AddListener(DependencyManager.shopManager.ScheduleDeliveryIfPossible);
    }

    private void OnDestroy()
    {
        shopView.onStateChanged.RemoveListener(DependencyManager.shopManager.ScheduleDeliveryIfPossible);
    }

    public void SetQuestItems()
    {
        SetShopItems(
            QuestManager.currentQuest.toolsItems,
            QuestManager.currentQuest.materialsItems,
            QuestManager.currentQuest.devicesItems
        );
    }

    public void SetAllItems()
    {
        SetShopItems(
            DependencyManager.shopManager.toolsItems,
            DependencyManager.shopManager.materialsItems,
            DependencyManager.shopManager.devicesItems
        );
    }

    public void SetShopItems(ShopItems tools, ShopItems materials, ShopItems devices)
    {
        shopItemsListViewTools.SetCollection(tools);
        shopItemsListViewMaterials.SetCollection(materials);
        shopItemsListViewDevices.SetCollection(devices);

        // Forces an immediate layout pass so the new tiles are placed at once.
        LayoutRebuilder.ForceRebuildLayoutImmediate(shopView.transform as RectTransform);
    }

    private int GetAllCategoriesItemsCount()
    {
        int itemsCount = 0;
        // A category without a collection counts as zero items.
        if (shopItemsListViewTools.collection != null)
        {
            itemsCount += shopItemsListViewTools.collection.elements.Count;
        }
        if (shopItemsListViewMaterials.collection != null)
        {
            itemsCount += shopItemsListViewMaterials.collection.elements.Count;
        }
        if (shopItemsListViewDevices.collection != null)
        {
            itemsCount += shopItemsListViewDevices.collection.elements.Count;
        }
        return itemsCount;
    }

    public void OnItemBought(Item item)
    {
        if (DependencyManager.shopManager.hideItemAfterPurchasing)
        {
            // The HashSet counts each item once. With 2 tools, 3 materials and 1 device listed,
            // the shop closes when the sixth distinct item is bought.
            itemsBought.Add(item);

            LayoutRebuilder.ForceRebuildLayoutImmediate(shopView.transform as RectTransform);

            if (itemsBought.Count == GetAllCategoriesItemsCount())
            {
                shopView.Close();
                // Cleared so the next round of purchases counts from zero.
                itemsBought.Clear();

                DependencyManager.shopManager.ForceDeliveryScheduling();
                GameplayTutorialController.Instance.ShowDeliveryTutorial();
            }
        }
    }
}
