/*
 * Supplies the tool prompt for an outer wall: it offers placing an electric box only while one is
 * the current item, and returns an empty prompt otherwise.
 */
using HouseBuilder.Player;
using UnityEngine;

public class OuterWallAction : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        if (ActionController.CurrentItem is ElectricBoxItem)
        {
            ActionPrompt.actionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToPlaceElectricBox", PlayerInputBindingManager.GetKeyBind("Use"));
        }
        return string.Empty;
    }
}
