/*
 * World pickup for an Item. Interacting with it moves it into the inventory together with its
 * remaining usage value, then removes the object.
 */
using HouseBuilder.Assembling;
using HouseBuilder.Interactions;
using HouseBuilder.Player;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ItemObject : MonoBehaviour, IInteractable
{
    [SerializeField] protected Item item;
    protected bool _alreadyAdded;
    [HideInInspector] public float currentUsingValue;
    public virtual void Interact()
    {
        // Destroy takes effect at the end of the frame, so this flag stops a second interaction in
        // the same frame from adding the item twice.
        if (_alreadyAdded)
        {
            return;
        }

        // The object is removed only when the inventory accepts it; on a false return it stays in
        // the world and can be tried again.
        if (Singleton<InventoryController>.Instance.AddItemToSlot(item, currentUsingValue))
        {
            _alreadyAdded = true;
            Destroy(gameObject); 
        }
        
     
    }
    
    public virtual string GetInteractionPrompt()
    {
        // As a side effect, resets the shared prompt colour before returning the translated,
        // key-bound prompt.
        ActionPrompt.interactionColor = Color.white;  
        var interactionPromptTranslated =  DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToPickUp", PlayerInputBindingManager.GetKeyBind("Interact"));
        return interactionPromptTranslated;
    }
}
