/*
 * Wall switch that moves its own transform, flips every device of the pattress box above it, and
 * plays the switch sound on each use.
 */
using HouseBuilder.Assembling;
using UnityEngine;

public class SwitchController : TransformInteractionObject
{
    
    protected PattresCablesController DevicesController;

    void Start()
    {
        // The controller is found once among the parents, so the switch must already sit under a
        // PattresCablesController when Start runs.
        DevicesController = GetComponentInParent<PattresCablesController>();
    }

    public override void Interact()
    {
        MoveTransformObject();
        DevicesController.ToggleAllDevices();
        DependencyManager.audioManager.PlaySound(Sound.Switch);
        
        // The final tutorial step appears only during SwitchTest and only when IsOnStartValue is
        // false after the move.
        if (!IsOnStartValue && Singleton<TutorialManager>.Instance.IsCurrentTutorial("SwitchTest"))
        {
            Singleton<GameplayTutorialController>.Instance.ShowFinalTutorial_1();
        }
    }
    
    public override string GetInteractionPrompt()
    {
        ActionPrompt.generalInteractionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToSwitchState", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
    }
}
