/*
 * Keeps purchased orders and runs truck deliveries for them. BuyItem charges the price times the
 * count while the shop view is open and queues one order. A delivery runs deliveryTime seconds
 * after the shop closes, or when forced. ScheduleDelivery spawns a truck and moves up to its slot
 * count of orders into it. When a truck finishes, another run is scheduled if orders remain, and
 * deliveryInProgress stops these paths from starting a second run meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    private Transform sceneDeliverySpawnPoint;
    private Transform sceneDeliveryTargetPoint;
    private Transform sceneDeliveryDeparturePoint;
    public Transform SceneDeliverySpawnPoint => sceneDeliverySpawnPoint;
    public Transform SceneDeliveryTargetPoint => sceneDeliveryTargetPoint;
    public Transform SceneDeliveryDeparturePoint => sceneDeliveryDeparturePoint;

    [Space]
    public ShopItems toolsItems;
    public ShopItems materialsItems;
    public ShopItems devicesItems;

    /// <summary>
    /// A multi-unit purchase is one order and fills one truck slot.
    /// </summary>
    private Queue<ShopOrder> orders = new Queue<ShopOrder>();
    private Queue<ShopOrder> currentDeliveryItems = new Queue<ShopOrder>();
    
    private bool deliveryInProgress;

    [Space]
    private float deliveryTime = 5f;
    
    public bool hideItemAfterPurchasing;
    [Space]
    [Header("Tutorial helpers")]
    public bool allowMultiPurchases = true;

    [Space]
    [SerializeField]
    private DeliveryTruck deliveryTruckPrefab;

    public void SetDeliveryPoints(Transform spawnPoint, Transform targetPoint, Transform departurePoint)
    {
        sceneDeliverySpawnPoint = spawnPoint;
        sceneDeliveryTargetPoint = targetPoint;
        sceneDeliveryDeparturePoint = departurePoint;
    }

    public bool BuyItem(Item item, int count = 1)
    {
        if (!SceneShopController.Instance.shopView.IsActive)
        {
            return false;
        }
        
        // For a price of 25 and a count of 10, 250 is subtracted and the stats manager gets 10
        // increments.
        if (DependencyManager.moneyManager.SubtractMoney(item.price * count))
        {
            DependencyManager.audioManager.PlaySound(Sound.ShopPurchase);
            
            ShopOrder order = new ShopOrder(item, count);
            orders.Enqueue(order);

            for (int i = 0; i < count; i++)
            {
                DependencyManager.statsManager.AddItemPurchased();
            }

            return true;
        }
        return false;
    }

    private void ScheduleDelivery()
    {
        // A fresh queue for each run, which the truck's SetItemSlots consumes.
        currentDeliveryItems = new Queue<ShopOrder>();

        DeliveryTruck deliveryTruck = Instantiate(deliveryTruckPrefab);

        // With 4 slots and 6 waiting orders, 4 go on this truck and 2 wait for the next run.
        for (int i = 0; i < deliveryTruck.SlotsCount; i++)
        {
            if (orders.Count > 0)
            {
                currentDeliveryItems.Enqueue(orders.Dequeue());
            }
        }
        deliveryTruck.SetItemSlots(currentDeliveryItems);
        deliveryTruck.onDeliveryCompleted.AddListener(OnDeliveryComplete);

        deliveryTruck.DeliverItems();
    }

    public void ScheduleDeliveryIfPossible(bool state)
    {
        // When bought items are hidden, closing the shop schedules nothing; the scene controller
        // forces a delivery after everything is bought.
        if (hideItemAfterPurchasing)
        {
            return;
        }

        // A false state means the shop has just closed.
        if (!state && orders.Count > 0 && !deliveryInProgress)
        {
            deliveryInProgress = true;
            Invoke(nameof(ScheduleDelivery), deliveryTime);
        }
    }

    public void ForceDeliveryScheduling()
    {
        if (orders.Count > 0 && !deliveryInProgress)
        {
            deliveryInProgress = true;
            Invoke(nameof(ScheduleDelivery), deliveryTime);
        }
    }

    private void OnDeliveryComplete()
    {
        // Stays true while orders remain, so closing the shop during the wait cannot schedule a
        // second run.
        deliveryInProgress = orders.Count > 0;

        if (orders.Count > 0)
        {
            Invoke(nameof(ScheduleDelivery), deliveryTime);
        }
    }

    public void ResetDelivery()
    {
        orders.Clear();
        currentDeliveryItems.Clear();

        // Cancels a pending run; a truck already in the scene is not removed here.
        CancelInvoke(nameof(ScheduleDelivery));

        deliveryInProgress = false;

        Debug.Log("Delivery state has been reset.");
    }
}
