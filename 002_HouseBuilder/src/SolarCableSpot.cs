/*
 * Point where a solar cable can start or end: it holds the connector attached to it and tells the
 * player, through its tool prompt, whether a cable can be started here. Start subscribes to the
 * ActionController.ItemSwaped event and OnDestroy unsubscribes. On each swap the collider is
 * switched off while the held item has disablesWallPoints set, and back on for any other non-null
 * item.
 */
using UnityEngine;
using HouseBuilder.Player;

public class SolarCableSpot : MonoBehaviour, IToolAction
{
    public SolarCableType initialEstablishedType;

    [Header("Cable data references")]
    
    [SerializeField] protected SolarConnector solarConnectorAttached;

    public Transform cableAttachPosition;
    
    /// <summary>
    /// The setter keeps takenByAnotherConnector equal to whether a connector is attached;
    /// subclasses override it to also update their splitter or conjunction.
    /// </summary>
    public virtual SolarConnector SolarConnector
    {
        set
        {
            solarConnectorAttached = value;
            if(value != null) takenByAnotherConnector = true;
            else takenByAnotherConnector = false;
        }

        get
        {
            return solarConnectorAttached;
        }
    }    

    /// <summary>
    /// Public, so other code can clear it without touching the stored connector, as
    /// SolarConnectibleCable does for an ending spot.
    /// </summary>
    public bool takenByAnotherConnector;

    [Header("Solar panel references")]

    public GameObject panelObject;

    private Collider spotCollider;

    protected virtual void Start()
    {
        spotCollider = GetComponent<Collider>();

        ActionController.ItemSwaped += CheckCurrentItem;
    }

    private void OnDestroy()
    {
        ActionController.ItemSwaped -= CheckCurrentItem;
    }

    private void CheckCurrentItem(Item item)
    {
        // A null item leaves the collider as it was.
        if (item == null) return;

        if (item.disablesWallPoints) spotCollider.enabled = false;
        else spotCollider.enabled = true;
    }

    /// <summary>
    /// Red prompt when no SolarCableItem is held or the spot is already taken; otherwise white,
    /// with the key bound to Use.
    /// </summary>
    public virtual string GetToolPrompt()
    {
        if (ActionController.CurrentItem is SolarCableItem)
        {
            if(!takenByAnotherConnector)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartCable", PlayerInputBindingManager.GetKeyBind("Use"));
            }
            else
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("SpotTakenByAnotherConnector");
            }
        }
        else
        {
            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
        }
    }
}
