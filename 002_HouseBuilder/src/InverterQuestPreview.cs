/*
 * Produces the tool prompt for an inverter quest spot: white with the Use key for an InverterItem,
 * red otherwise.
 */
using UnityEngine;


public class InverterQuestPreview : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        // A pattern test on the spawned item; null or any other item type falls to the else
        // branch.
        if (Singleton<InventoryController>.Instance.SpawnedItem is InverterItem)
        {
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
