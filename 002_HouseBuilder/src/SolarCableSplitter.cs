/*
 * Placed splitter that counts the cables plugged into its spots and lets the player take it back
 * into the inventory only when none are. The SolarSpot children raise and lower CableSpotsTaken
 * through their SolarConnector setters.
 */
using UnityEngine;
using HouseBuilder.Interactions;

public class SolarCableSplitter : MonoBehaviour, IInteractable
{
    public SolarCableType establishedType;

    private int _cableSpotsTaken;

    /// <summary>
    /// When the count drops to 0, establishedType goes back to None, so an empty splitter holds no
    /// cable type.
    /// </summary>
    public int CableSpotsTaken {
        get
        {
            return _cableSpotsTaken;
        }
        set
        {
            _cableSpotsTaken = value;
            if(value == 0)
            {
                establishedType = SolarCableType.None;
            }
        }
    }

    [SerializeField] private Item splitterItemReference;

    public string GetInteractionPrompt()
    {
        if (IsAnyCableSpotTaken())
        {
            ActionPrompt.interactionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("ThereAreCablesAttachedToSplitter");
        }
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKey("DemountSplitter");
    }

    /// <summary>
    /// Adds splitterItemReference to the inventory and then destroys the splitter; refused while
    /// any cable is attached.
    /// </summary>
    public void Interact()
    {
        if (IsAnyCableSpotTaken()) return;

        Singleton<InventoryController>.Instance.AddItemToSlot(splitterItemReference, 0f);
        Destroy(gameObject);
    }
    
    private bool IsAnyCableSpotTaken()
    {
        if (CableSpotsTaken > 0) return true;

        return false;
    }
}
