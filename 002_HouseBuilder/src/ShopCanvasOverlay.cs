/*
 * A shop overlay whose toggle is blocked during the gameplay tutorial unless a tutorial step is
 * active. After each toggle it rebuilds the layout and re-enables the item scroll view 0.2 seconds
 * later.
 */
using EssentialAssets.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShopCanvasOverlay : CanvasOverlay
{
    public GameObject itemsScrollRect;

    public override void Toggle(InputAction.CallbackContext context)
    {
        if (!TutorialManager.gameplayTutorialPassed && TutorialManager.currentTutorial == null)
        {
            return;
        }

        base.Toggle(context);

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        Canvas.ForceUpdateCanvases();

        itemsScrollRect.SetActive(false);
        // Invoke finds the method by its string name, so renaming ActivateScrollRect would
        // silently stop the scroll view from coming back.
        Invoke("ActivateScrollRect", 0.2f);
    }

    private void ActivateScrollRect()
    {
        itemsScrollRect.SetActive(true);
    }
}
