/*
 * Each frame, the base raycast first picks the tool target under the screen centre, and then the
 * held item is applied to it. The item's preview is shown or hidden, and Use fires on a press, or
 * repeatedly while the button is held for dragging items. The held item is static and shared. It
 * falls back to the hands when empty, and swapping it cancels the old item's usage and sets the
 * ray length.
 */
using System;
using Systems;
using UnityEngine;
using UnityEngine.InputSystem;

namespace HouseBuilder.Player
{
    public class ActionController : RaycastFetch<IToolAction>
    {
        [SerializeField] private InputActionReference useAction;

        public static bool CanShowPreview = true;
        public static UtilityItem CurrentItem { get; private set; }

        public static event Action<Item> ItemSwaped;

        private bool _itemUsing;
        private float _usingTimer;

        protected override IToolAction FetchedComponent
        {
            get { return CurrentFetchedComponent; }
            set
            {
                CurrentFetchedComponent = value;

                if (CurrentFetchedComponent == null)
                {
                    ActionPrompt.ResetActionPrompt();
                }
                else
                {
                    ActionPrompt.SetActionPrompt(CurrentFetchedComponent.GetToolPrompt());
                }
            }
        }

        public override void Start()
        {
            base.Start();

            useAction.action.Enable();
        }

        private void OnDestroy()
        {
            useAction.action.Disable();
        }

        public override void Update()
        {
            base.Update();

            if (IsActive)
            {
                CheckForItemUse();
            }
        }

        private void CheckForItemUse()
        {
            if (!CurrentItem) SetCurrentItem(InventoryController.Instance.hands);

            if (CanShowPreview)
            {
                CurrentItem.ShowPreview(FetchedComponent, LastRaycastHit);
            }
            else
            {
                CurrentItem.HidePreview();
            }

            if (CurrentItem.draggingUsage)
            {
                if (useAction.action.WasPressedThisFrame())
                {
                    _itemUsing = true;
                }
                else if (useAction.action.WasReleasedThisFrame())
                {
                    _itemUsing = false;
                    // Setting the timer to the interval makes the next press fire on its first
                    // held frame; with an interval of 0.5, the press frame adds its delta, passes
                    // 0.5 and uses the item at once.
                    _usingTimer = CurrentItem.useInterval;

                    CurrentItem.Release();
                }

                if (_itemUsing)
                {
                    _usingTimer += Time.deltaTime;
                    if (_usingTimer > CurrentItem.useInterval)
                    {
                        CurrentItem.Use(FetchedComponent, LastRaycastHit);
                        // Resetting to zero spaces later uses one interval apart while the button
                        // stays down.
                        _usingTimer = 0;
                    }
                }
            }
            else
            {
                if (useAction.action.WasPerformedThisFrame())
                {
                    CurrentItem.Use(FetchedComponent, LastRaycastHit);
                }
            }
        }

        public static void SetCurrentItem(UtilityItem item)
        {
            if (CurrentItem != null) CurrentItem.CancelUsage();
            CurrentItem = item;

            if (item != null)
            {
                // This sets the distance for RaycastFetch<IToolAction> only; a static field in a
                // generic class is separate for each type argument, so the interaction controllers
                // keep their own.
                MaxInteractionDistance = item.maxRange;
                InventoryController.Instance.DisplayItemName(item.item);
                ItemSwaped?.Invoke(item.item);
            }
        }
    }
}
