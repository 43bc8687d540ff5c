/*
 * Cable spot whose prompt explains why a cable can or cannot be started here, red for blocked
 * cases and white for the usable one.
 */
using UnityEngine;

public class InverterFuseboxSpot : CableSpot
{
    public override string GetToolPrompt()
    {
        if (HouseBuilder.Player.ActionController.CurrentItem is CableItem)
        {
            // Checks run in order: a cable item must be held, a master cable must already exist,
            // and the spot must be free; only the last case gives the white start prompt.
            if(Singleton<CablesController<WireMasterCable, WireConnectibleCable, WireConnector>>.Instance.currentMasterCable == null)
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("CableMustStartFromFusebox");
            }

            if (takenByAnotherConnector == false)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartCable", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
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
