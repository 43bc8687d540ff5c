using HouseBuilder.Player;
using UnityEngine;

/// <summary>
/// This base class has references to spawn existing spots and attach cables to them.
/// </summary>
public class CableSpot : MonoBehaviour, IToolAction
{
    /// <summary>
    /// Connector possition for cable.
    /// </summary>
    public Transform cableAttachPosition;

    /// <summary>
    /// Flag which indicates if some other cable is attached to connection spot.
    /// </summary>
    [Header("Static connection references")]
    public bool takenByAnotherConnector;

    public WireConnector attachedConnector
    {
        get => connector;
        set
        {
            // The taken flag always matches whether a connector is assigned.
            if (value != null)
            {
                takenByAnotherConnector = true;
            }
            else
            {
                takenByAnotherConnector = false;
            }

            connector = value;
        }
    }


    [SerializeField] protected WireConnector connector;

    protected Collider spotCollider;

    protected virtual void Start()
    {
        spotCollider = GetComponent<Collider>();
        // When no attach position is set, the spot's own transform is used.
        if (cableAttachPosition == null)
        {
            cableAttachPosition = transform;
        }


        HouseBuilder.Player.ActionController.ItemSwaped += CheckCurrentItem;
    }

    private void OnDestroy()
    {
        HouseBuilder.Player.ActionController.ItemSwaped -= CheckCurrentItem;
    }

    private void CheckCurrentItem(Item item)
    {
        if (item == null) return;

        if (item.disablesWallPoints)
            spotCollider.enabled = false;
        else
            spotCollider.enabled = true;
    }

    public virtual string GetToolPrompt()
    {
        // The equipped item is checked before occupancy, so a taken spot shows the missing-item
        // prompt when no cable item is held.
        if (ActionController.CurrentItem is CableItem)
        {
            if (!takenByAnotherConnector)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartCable",
                    HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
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
            return DependencyManager.translationManager.GetTranslationForKey("NoCableItemEquiped");
        }
    }
}

/// <summary>
/// Derived from CableSpot. Used for device and wall power sockets
/// </summary>
public class DeviceCableSpot : CableSpot
{
    public DeviceCablesController deviceCablesController;

    protected override void Start()
    {
        base.Start();
        // The controller is looked up after base.Start, and it is null when no parent has one.
        deviceCablesController = GetComponentInParent<DeviceCablesController>();
    }
}

/// <summary>
/// Derived from cable spot, used for pattre spots and starting cable connection in general
/// </summary>
public class PattresCableSpot : CableSpot
{
    public PattresCablesController pattresCablesController;

    protected override void Start()
    {
        base.Start();

        pattresCablesController = GetComponentInParent<PattresCablesController>();
    }
}
