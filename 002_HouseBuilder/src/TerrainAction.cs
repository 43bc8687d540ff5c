/*
 * Gives terrain a dig prompt while a shovel is the spawned inventory item and an empty prompt
 * otherwise; the colour is set only when the prompt is shown.
 */
using UnityEngine;

public class TerrainAction : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        if (Singleton<InventoryController>.Instance.SpawnedItem is ShovelItem)
        {
            ActionPrompt.actionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKey("PressLMBToDig");
        }
        return string.Empty;
    }
}
