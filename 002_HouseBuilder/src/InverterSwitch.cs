/*
 * An interactable button that toggles its inverter with a press animation: it moves in along local
 * Z by clickFactor, flips turnedOn, then moves back. The toggling flag ignores presses that arrive
 * while one is running.
 */
using System.Collections;
using DG.Tweening;
using HouseBuilder.Interactions;
using UnityEngine;

public class InverterSwitch : MonoBehaviour, IInteractable
{
    [SerializeField]
    private Inverter inverter;

    [SerializeField]
    private float clickFactor = 0.005f;

    private float initialZ;
    private bool toggling;

    private void Start()
    {
        // The rest depth is captured once, and every press returns to it.
        initialZ = transform.localPosition.z;
    }

    public string GetInteractionPrompt()
    {
        // Sets the shared static prompt colour as a side effect of building the prompt.
        ActionPrompt.generalInteractionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKey("PressLMBToToggleInverter");
    }

    public void Interact()
    {
        if (toggling)
        {
            return;
        }

        StartCoroutine(TogglingRoutine());
    }

    private IEnumerator TogglingRoutine()
    {
        toggling = true;

        // Each half of the press takes 0.75 seconds.
        yield return transform.DOLocalMoveZ(initialZ - clickFactor, 0.75f).WaitForCompletion();
        inverter.turnedOn = !inverter.turnedOn;
        yield return transform.DOLocalMoveZ(initialZ, 0.75f).WaitForCompletion();

        toggling = false;
    }
}
