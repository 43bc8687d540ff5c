/*
 * Abstract end point of a cable segment, hidden and unclickable from Awake until ActivateConnector
 * shows it. Awake finds the parent MasterCable and ObiSolver; LastConnection compares that solver
 * with the newest entry of the master's segment list, and GetToolPrompt offers continuing the
 * cable only there. On each item swap the collider is switched off for items flagged
 * disablesWallPoints and otherwise follows whether the renderer is visible.
 */
using Obi;
using UnityEngine;

public abstract class Connector : MonoBehaviour, IToolAction
{
    /// <summary>
    /// Parent master cable. 
    /// </summary>
    public MasterCable masterCable;

    /// <summary>
    /// Renderer is set as visual connector element.
    /// </summary>
    public Renderer connectorRenderer;

    public Collider connectorCollider { get; set; }

    /// <summary>
    /// Flag for last attached cable.
    /// </summary>
    public bool LastConnection => masterCable.cableSegments[^1] == cableReference;


    private ObiSolver cableReference;


    public virtual void ActivateConnector(bool decreaseSize)
    {
        var size = connectorRenderer.transform.localScale;
        // Halves the current scale, so two calls with true leave a quarter of the size.
        if (decreaseSize)
            connectorRenderer.transform.localScale = size * 0.5f;
        connectorCollider.enabled = true;
        connectorRenderer.enabled = true;
    }

    private void Awake()
    {
        masterCable = GetComponentInParent<MasterCable>();
        cableReference = GetComponentInParent<ObiSolver>();
        connectorCollider = GetComponent<Collider>();

        connectorCollider.enabled = false;
        connectorRenderer.enabled = false;
    }

    private void Start()
    {
        // Unsubscribed in OnDestroy, so the static event keeps no destroyed connector.
        HouseBuilder.Player.ActionController.ItemSwaped += CheckCurrentItem;
    }

    private void OnDestroy()
    {
        HouseBuilder.Player.ActionController.ItemSwaped -= CheckCurrentItem;
    }

    protected void CheckCurrentItem(Item item)
    {
        // A null item leaves the collider in its current state; a connector not yet placed stays
        // unclickable.
        if (item == null) return;

        if (item.disablesWallPoints)
            connectorCollider.enabled = false;
        else
            connectorCollider.enabled = connectorRenderer.enabled;
    }

    public virtual string GetToolPrompt()
    {
        if (LastConnection)
        {
            if (HouseBuilder.Player.ActionController.CurrentItem is CableItem)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.
                    GetTranslationForKeyWithParameter("PressXToContinueCable",
                        HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
            }

            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoCableItemEquiped");
        }

        // Connectors that are not the newest show no prompt.
        return string.Empty;
    }
}
