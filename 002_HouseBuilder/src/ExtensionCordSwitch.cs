/*
 * Acts as the press button on an extension cord. Each interaction runs a coroutine that tweens the
 * switch down, flips the cord's turnedOn state through ToggleDevice, and then tweens the switch
 * back up. The toggling flag makes further clicks do nothing until the whole press and release,
 * two clickTime tweens, has finished.
 */
using System.Collections;
using HouseBuilder.Interactions;
using DG.Tweening;
using UnityEngine;

public class ExtensionCordSwitch : MonoBehaviour, IInteractable
{
    [SerializeField] private ExtensionCord extensionCord;

    [SerializeField] private float clickDepth = 0.01f;
    [SerializeField] private float clickTime = 0.6f;

    private float initialY;

    private bool toggling;

    private void Start()
    {
        // The resting height is captured once, and both tweens are measured from it.
        initialY = transform.localPosition.y;
    }

    private IEnumerator CordSwitchRoutine()
    {
        toggling = true;

        yield return transform.DOLocalMoveY(initialY - clickDepth, clickTime).WaitForCompletion();

        // The cord changes state at the bottom of the press; with the default clickTime of 0.6,
        // that is 0.6 s after the click.
        extensionCord.ToggleDevice(!extensionCord.turnedOn);

        yield return transform.DOLocalMoveY(initialY, clickTime).WaitForCompletion();

        toggling = false;
    }

    public void Interact()
    {
        if (toggling)
        {
            return;
        }

        StartCoroutine(CordSwitchRoutine());
    }

    public string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToSwitchState", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
    }
}
