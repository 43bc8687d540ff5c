/*
 * Switch that, on interaction, moves its visual, flips the linked device's turnedOn and plays the
 * switch sound. When IsOnStartValue is false during the SwitchTest tutorial, it shows the final
 * tutorial step.
 */
using HouseBuilder.Player;
using UnityEngine;

public class StaticSwitchController : TransformInteractionObject
{
    [SerializeField] private StaticDevice deviceToToggle;

    public override void Interact()
    {
        MoveTransformObject();

        deviceToToggle.turnedOn = !deviceToToggle.turnedOn;

        DependencyManager.audioManager.PlaySound(Sound.Switch);

        if(!IsOnStartValue)
        {
            if(Singleton<TutorialManager>.Instance.IsCurrentTutorial("SwitchTest"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowFinalTutorial_1();
            }
        }
    }

    public override string GetInteractionPrompt()
    {
        // The prompt colour is set to white each time the prompt is built.
        ActionPrompt.actionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToSwitchState", PlayerInputBindingManager.GetKeyBind("Use"));
    }
}
