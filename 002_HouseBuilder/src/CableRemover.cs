/*
 * Removes the IRemovable fetched by its RaycastFetch base when the bound remove action is pressed.
 * The FetchedComponent setter remembers the previous target and shows a removal prompt naming the
 * Cancel key binding only for a target that can be removed; for a null or unremovable target it
 * resets the prompt.
 */
using Systems;
using UnityEngine;

public class CableRemover : RaycastFetch<IRemovable>
{
    [SerializeField] private UnityEngine.InputSystem.InputActionReference removeAction;

    protected override IRemovable FetchedComponent
    {
        get => CurrentFetchedComponent;
        set
        {
            PreviousFetchedComponent = CurrentFetchedComponent;
            CurrentFetchedComponent = value;
            if (CurrentFetchedComponent == null || !CurrentFetchedComponent.CanBeRemoved())
            {
                ActionPrompt.ResetRemovalnPrompt();
                return;
            }

            ActionPrompt.SetRemovalPrompt(
                DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToRemoveCable",
                    HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Cancel")));
        }
    }


    public override void Start()
    {
        base.Start();
        // Enabled here and disabled in OnDestroy, so input is only read while this component
        // lives.
        removeAction.action.Enable();
    }

    private void OnDestroy()
    {
        removeAction.action.Disable();
    }

    public override void Update()
    {
        base.Update();
        CheckForRemove();
    }

    private void CheckForRemove()
    {
        if (CurrentFetchedComponent == null) return;
        // CanBeRemoved is checked again at press time, since a target can become unremovable after
        // its prompt was shown.
        if (removeAction.action.WasPressedThisFrame() && CurrentFetchedComponent.CanBeRemoved())
        {
            CurrentFetchedComponent.Remove();
        }
    }
}
