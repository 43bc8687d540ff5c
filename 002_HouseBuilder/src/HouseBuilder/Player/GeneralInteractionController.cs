/*
 * Raycast fetcher for general interactables that keeps the general interaction prompt and pattress
 * box hints in step with whatever lies under the screen centre. On the started phase of the bound
 * input, it calls Interact on that target.
 */
using HouseBuilder.Interactions;
using UnityEngine;
using UnityEngine.InputSystem;

namespace HouseBuilder.Player
{
    public class GeneralInteractionController : Systems.RaycastFetch<IInteractable>
    {
        protected override IInteractable FetchedComponent
        {
            get => CurrentFetchedComponent;
            set
            {
                // The old target is kept before it is replaced so the hint can be switched off on
                // a box the player looked away from. The setter runs every frame, so a box that
                // stays under the ray is both previous and current and keeps its hint.
                PreviousFetchedComponent = CurrentFetchedComponent;
                CurrentFetchedComponent = value;

                if (CurrentFetchedComponent == null)
                {
                    ActionPrompt.ResetGeneralInteractionPrompt();
                    SetInteractionHintActivity(false);
                }
                else
                {
                    ActionPrompt.SetGeneralInteractionPrompt(CurrentFetchedComponent.GetInteractionPrompt());
                    SetInteractionHintActivity(true);
                }
            }
        }

        public void Interact(InputAction.CallbackContext context)
        {
            if (!context.started || FetchedComponent == null) return;

            FetchedComponent.Interact();
        }

        public void SetInteractionHintActivity(bool state)
        {
            // The current box shows the hint as state says; a previous box that is no longer the
            // target turns its hint off.
            if (CurrentFetchedComponent is PattressBoxAssembling fetchedComponent)
            {
                fetchedComponent.SetInteractionHintActivity(state);
            }

            if (PreviousFetchedComponent is PattressBoxAssembling previousFetchedComponent && !ReferenceEquals(previousFetchedComponent, CurrentFetchedComponent))
            {
                previousFetchedComponent.SetInteractionHintActivity(false);
            }
        }
    }
}
