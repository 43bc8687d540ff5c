/*
 * Lets the player carry one object at a time in the left hand. Interacting parents the object to
 * the inventory's left-hand point, and the drop input unparents whatever is carried and tweens it
 * back over one second to where it stood at Start. All instances share the static CurrentlyCarried
 * slot, so a second pickup is ignored until the first object is dropped. Each instance subscribes
 * StopCarrying to the drop action, and the handler acts on the carried object rather than its own
 * instance.
 */
using DG.Tweening;
using HouseBuilder.Interactions;
using UnityEngine;
using UnityEngine.InputSystem;

public class ItemToCarry : MonoBehaviour, IInteractable
{
    [SerializeField] private InputActionReference dropAction;

    public static ItemToCarry CurrentlyCarried;

    public Vector3 InitialPosition { get; set; }
    public bool IsCarried { get; set; }

    protected virtual void Start()
    {
        // The return point is the world position at Start, not the place where the player drops
        // the object.
        InitialPosition = transform.position;

        dropAction.action.performed += StopCarrying;
    }

    private void OnDestroy()
    {
        dropAction.action.performed -= StopCarrying;
    }

    protected void StartCarrying()
    {
        // This check keeps the player to a single carried object.
        if (CurrentlyCarried != null) { return; }

        CurrentlyCarried = this;
        transform.position = Singleton<InventoryController>.Instance.leftHandPoint.position;
        transform.parent = Singleton<InventoryController>.Instance.leftHandPoint;

        IsCarried = true;
    }

    private void StopCarrying(InputAction.CallbackContext obj)
    {
        // Every instance's handler fires on a drop; the first one clears the static slot, so the
        // rest return here.
        if (CurrentlyCarried == null) { return; }

        CurrentlyCarried.transform.parent = null;
        CurrentlyCarried.transform.DOMove(CurrentlyCarried.InitialPosition, 1);

        CurrentlyCarried.IsCarried = false;
        CurrentlyCarried = null;
    }

    public virtual void Interact()
    {
        StartCarrying();
    }

    public virtual string GetInteractionPrompt()
    {
        if (CurrentlyCarried == null)
        {
            ActionPrompt.interactionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartCarrying", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact"));
        }
        else
        {
            ActionPrompt.interactionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("YouHaveYourHandsFull");
        }
    }
}
