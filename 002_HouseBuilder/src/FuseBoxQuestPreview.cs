/*
 * Chooses the tool prompt for a fuse-box quest spot by checking whether the inventory's spawned
 * item is a FuseBoxItem.
 */
using UnityEngine;

public class FuseBoxQuestPreview : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        if (Singleton<InventoryController>.Instance.SpawnedItem is FuseBoxItem)
        {
            // The colour is written to the static ActionPrompt field, not returned, so callers
            // read it after this call.
            ActionPrompt.actionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToUse", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
        }
        else
        {
            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
        }
    }
}
