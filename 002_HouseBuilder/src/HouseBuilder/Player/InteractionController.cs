using HouseBuilder.Interactions;
using UnityEngine;
using UnityEngine.InputSystem;

namespace HouseBuilder.Player
{
    /// <summary>
    /// Shows the interaction prompt for the aimed-at IInteractable and runs it on press.
    /// </summary>
    public class InteractionController : Systems.RaycastFetch<IInteractable>
    {
        protected override IInteractable FetchedComponent
        {
            get => CurrentFetchedComponent;
            set
            {
                // Recording the previous target lets the hint be turned off on the box just looked
                // away from when the target becomes null.
                PreviousFetchedComponent = CurrentFetchedComponent;
                CurrentFetchedComponent = value;

                if (CurrentFetchedComponent == null)
                {
                    ActionPrompt.ResetInteractionPrompt();
                    SetInteractionHintActivity(false);
                }
                else
                {
                    ActionPrompt.SetInteractionPrompt(CurrentFetchedComponent.GetInteractionPrompt());
                    SetInteractionHintActivity(true);
                }
            }
        }

        public void Interact(InputAction.CallbackContext context)
        {
            // Only the started phase counts, so one press interacts once.
            if (!context.started || FetchedComponent == null) return;

            FetchedComponent.Interact();
        }

        public void SetInteractionHintActivity(bool state)
        {
            // The current box takes priority. The previous one is used only when the current
            // target is not a PattressBoxAssembling.
            if (CurrentFetchedComponent is PattressBoxAssembling fetchedComponent)
            {
                fetchedComponent.SetInteractionHintActivity(state);
                return;
            }

            if (PreviousFetchedComponent is PattressBoxAssembling previousFetchedComponent)
            {
                previousFetchedComponent.SetInteractionHintActivity(state);
            }
        }
    }
}
