/*
 * Connector that carries a solar cable type and the spot it connects to. Its prompt offers to
 * continue the cable only when it is the last connection and a SolarCableItem is held.
 */
using UnityEngine;
using HouseBuilder.Player;

public class SolarConnector : Connector
{
    public SolarCableType cableType;

    public SolarCableSpot connectedSolarPoint;

    public override string GetToolPrompt()
    {
        if (LastConnection)
        {
            if (ActionController.CurrentItem is SolarCableItem)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToContinueCable", PlayerInputBindingManager.GetKeyBind("Use"));
            }
            else
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("NoCableItemEquiped");
            }
        }
        // A connector that is not the last connection shows no prompt.
        return string.Empty;
    }
}
