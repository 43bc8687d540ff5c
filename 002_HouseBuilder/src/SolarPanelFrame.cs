/*
 * Frame device that accepts one solar panel. Inserting a panel shows the panel object, marks the
 * frame connected and counts toward the SolarPanelInstallation quest objective.
 */
using UnityEngine;
using HouseBuilder.Player;

public class SolarPanelFrame : Device, IToolAction
{
    [SerializeField] private GameObject solarPanelObject;
    
    public bool TryToInsertSolarPanel()
    {
        // On a frame that is already connected it logs a warning and returns false, so a second
        // insert neither shows anything nor counts twice.
        if (!connected)
        {
            solarPanelObject.SetActive(true);
            connected = true;

            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarPanelInstallation);
            return true;
        }

        Debug.LogWarning("Unable to insert panel, as the frame is already taken.");
        return false;
    }

    public string GetToolPrompt()
    {
        // White prompt with the key bound to Use only while a SolarPanelItem is held; otherwise
        // red.
        if (ActionController.CurrentItem is SolarPanelItem)
        {
            ActionPrompt.actionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToPlaceSolarPanel", PlayerInputBindingManager.GetKeyBind("Use"));
        }
        else
        {
            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
        }
    }
}
