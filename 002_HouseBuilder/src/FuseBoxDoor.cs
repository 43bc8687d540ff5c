/*
 * A door toggle over the fuse box. Its inherited IsOnStartValue reads as closed when true, and
 * FuseBox uses that to block insertion. Toggling the door during the FuseBox_2 tutorial step
 * advances to the next fuse-box tutorial, and the prompt offers close or open to match the current
 * state.
 */
using UnityEngine;

public class FuseBoxDoor : TransformInteractionObject
{
    public override void Interact()
    {
        base.Interact();

        if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("FuseBox_2"))
        {
            Singleton<GameplayTutorialController>.Instance.ShowFuseBoxTutorial_3();
        }
    }

    public override string GetInteractionPrompt()
    {
        ActionPrompt.generalInteractionColor = Color.white;

        if (!IsOnStartValue)
        {
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToClose", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
        }
        else
        {
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToOpen", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
        }
    }
}
