/*
 * Default prompt for tool targets: white text asking the player to press the key bound to Use.
 */
using UnityEngine;

public interface IToolAction
{
    public string GetToolPrompt()
    {
        ActionPrompt.actionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToUse", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
    }
}
