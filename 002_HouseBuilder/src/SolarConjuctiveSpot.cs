/*
 * Cable spot belonging to a SolarConjunction, with one rule added to the base prompt: a roof spot
 * can end a cable but cannot start one. Setting or clearing a connector on a roof spot turns on
 * the conjunction's interior spot.
 */
using UnityEngine;
using HouseBuilder.Player;

public class SolarConjuctiveSpot : SolarCableSpot
{
    public bool IsRoofSpot;

    public SolarConjunction conjunction;

    public override SolarConnector SolarConnector
    {
        set
        {
            if (value == null) takenByAnotherConnector = false;
            else takenByAnotherConnector = true;

            solarConnectorAttached = value;

            // This also runs when the connector is cleared, so once shown, the interior spot stays
            // active.
            if (IsRoofSpot) conjunction.interiorSpot.gameObject.SetActive(true);
        }
    }

    private void Awake()
    {
        // GetComponentInParent also checks this object, and its result replaces any conjunction
        // set in the Inspector.
        conjunction = GetComponentInParent<SolarConjunction>();
    }

    public override string GetToolPrompt()
    {
        if (ActionController.CurrentItem is SolarCableItem)
        {
            if (!takenByAnotherConnector)
            {
                // With no master cable in progress, a roof spot only gives the refusal prompt.
                if (Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.currentMasterCable == null && IsRoofSpot)
                {
                    ActionPrompt.actionColor = Color.red;
                    return DependencyManager.translationManager.GetTranslationForKeyWithParameter("CantStartCableHere", PlayerInputBindingManager.GetKeyBind("Use"));
                }

                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartCable", PlayerInputBindingManager.GetKeyBind("Use"));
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
            return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
        }
    }
}
