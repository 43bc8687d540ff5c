using System;
using HouseBuilder;
using UnityEngine;

public class UndergroundCableEndingSpot : UndergroundCableSpot
{
    [SerializeField] public SpotStateData spotStateData;
    public event Action<WireConnector> CablesChanged;

    private WireConnector wireConnector;

    /// <summary>
    /// Write-only; null frees the spot, and CablesChanged fires on every set, even when the value
    /// is unchanged.
    /// </summary>
    public WireConnector connectedPoint
    {
        set
        {
            wireConnector = value;
            takenByAnotherConnector = value != null;

            CablesChanged?.Invoke(wireConnector);
        }
    }

    /// <summary>
    /// Offers attaching whenever a CableItem is held, without checking whether the spot is taken.
    /// </summary>
    public override string GetToolPrompt()
    {
        if (HouseBuilder.Player.ActionController.CurrentItem is CableItem)
        {
            ActionPrompt.actionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToAttachCable",
                HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
        }
        else
        {
            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoCableItemEquiped");
        }
    }
}
