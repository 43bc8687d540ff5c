/*
 * Brings purchased orders into the scene on a truck, waits until the player has emptied every
 * slot, then drives away and destroys itself. The caller fills the slots with SetItemSlots and
 * then starts DeliverItems, which tweens the truck from the spawn point to the target point with
 * DOTween, pauses, honks and starts the wait. Update runs a departure check every few seconds, and
 * once every slot is empty the truck tweens to the departure point, raises onDeliveryCompleted and
 * is destroyed. The shop manager's delivery points must be set before DeliverItems runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class DeliveryTruck : MonoBehaviour
{
    [SerializeField]
    private float pointReachingTime;
    public int SlotsCount => itemSlots.Count;
    [SerializeField]
    private List<Transform> itemSlots;

    [Space]
    [SerializeField]
    private List<Transform> truckWheels;
    /// <summary>
    /// Seconds between departure checks while waiting, so the slot scan runs about once every 5
    /// seconds rather than every frame.
    /// </summary>
    float receiveCheckInterval = 5f;
    bool isWaitingForReceive = false;
    private float receiveTimer = 0f;
    /// <summary>
    /// Starts true so the wheels spin from the moment the truck spawns; cleared on arrival and set
    /// again when departure begins.
    /// </summary>
    bool rotateWheels = true;

    [Space]
    [SerializeField]
    private Cardboard cardboardPrefab;

    [Space]
    public UnityEvent onDeliveryCompleted;

    void Update()
    {
        if (isWaitingForReceive)
        {
            receiveTimer += Time.deltaTime;
            // The comparison is strictly greater and the timer resets on every check, so a truck
            // that still holds items is checked again about 5 seconds later.
            if (receiveTimer > receiveCheckInterval)
            {
                receiveTimer = 0f;
                TryToDeparture();
            }
        }

        AnimateTruckWheels();
    }

    /// <summary>
    /// Walks the slots in order and dequeues at most one order per slot; with 4 slots and 6 orders,
    /// 2 stay in the queue, and with 2 orders the last 2 slots stay empty. A count of 1 spawns the
    /// item's own pickup prefab in its delivery pose, and any larger count spawns a cardboard box
    /// carrying the item and count.
    /// </summary>
    public void SetItemSlots(Queue<ShopOrder> orders)
    {
        foreach (Transform slot in itemSlots)
        {
            if (orders.TryDequeue(out var order))
            {
                if (order.count == 1)
                {
                    ItemObject newItem = Instantiate(order.item.pickupItemPrefab, slot);
                    // The usage value starts at 0 or at one usingUnit, depending on the item's
                    // flag.
                    if (order.item.defaultUsingZero)
                    {
                        newItem.currentUsingValue = 0f;
                    }
                    else
                    {
                        newItem.currentUsingValue = order.item.usingUnit;
                    }
                    newItem.transform.localPosition = order.item.localDeliveryPosition;
                    newItem.transform.localEulerAngles = order.item.localDeliveryRotation;
                    newItem.transform.localScale = order.item.localDeliveryScale;
                }
                else
                {
                    Cardboard newCardboard = Instantiate(cardboardPrefab, slot);
                    newCardboard.SetCardboardData(order.item, order.count);
                    if (order.item.defaultUsingZero)
                    {
                        newCardboard.currentUsingValue = 0f;
                    }
                    else
                    {
                        newCardboard.currentUsingValue = order.item.usingUnit;
                    }
                    // Only the position comes from the box; rotation and scale stay as in the
                    // cardboard prefab.
                    newCardboard.transform.localPosition = newCardboard.DeliverySlotPosition;
                }
            }
        }
    }

    public void DeliverItems()
    {
        // Killing running tweens first lets a new delivery restart cleanly from the spawn point.
        transform.DOKill();
        transform.position = DependencyManager.shopManager.SceneDeliverySpawnPoint.position;
        transform.eulerAngles = DependencyManager.shopManager.SceneDeliverySpawnPoint.eulerAngles;

        rotateWheels = true;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOMove(DependencyManager.shopManager.SceneDeliveryTargetPoint.position, pointReachingTime));
        sequence.Join(transform.DORotate(DependencyManager.shopManager.SceneDeliveryTargetPoint.eulerAngles, pointReachingTime));
        // Wheels stop once the move ends, then 3 seconds pass before the horn and the wait; the
        // first departure check comes about pointReachingTime + 3 + 5 seconds after the call.
        sequence.AppendCallback(() => { rotateWheels = false; });

        sequence.AppendInterval(3f);
        sequence.AppendCallback(() =>
        {
            isWaitingForReceive = true;
            DependencyManager.audioManager.PlaySound(Sound.CarHorn);
        });
    }

    private void TryToDeparture()
    {
        // A slot with any child still holds an undelivered item, so the truck keeps waiting and
        // tries again on the next interval.
        foreach (Transform slot in itemSlots)
        {
            if (slot.childCount > 0)
            {
                return;
            }
        }

        isWaitingForReceive = false;
        receiveTimer = 0f;

        // Snaps to the target pose before departing so the departure tween always starts from the
        // same place.
        transform.DOKill();
        transform.position = DependencyManager.shopManager.SceneDeliveryTargetPoint.position;
        transform.eulerAngles = DependencyManager.shopManager.SceneDeliveryTargetPoint.eulerAngles;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOMove(DependencyManager.shopManager.SceneDeliveryDeparturePoint.position, pointReachingTime));
        sequence.Join(transform.DORotate(DependencyManager.shopManager.SceneDeliveryDeparturePoint.eulerAngles, pointReachingTime));
        // JoinCallback places the callback at the start of the departure move, so the wheels spin
        // while the truck drives off.
        sequence.JoinCallback(() => { rotateWheels = true; });
        sequence.AppendCallback(() =>
        {
            onDeliveryCompleted.Invoke();
            // Listeners run before the truck object is destroyed at the end of the sequence.
            Destroy(gameObject);
        });

        // Runs as soon as departure starts, not when the truck has left.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            GameplayTutorialController.Instance.HandleTutorialAfterDelivery();
        }
    }

    private void AnimateTruckWheels()
    {
        if (rotateWheels)
        {
            foreach (Transform wheel in truckWheels)
            {
                // Turns 10 degrees about local X per frame, so wheel speed depends on frame rate.
                wheel.Rotate(10f, 0f, 0f);
            }
        }
    }
}
