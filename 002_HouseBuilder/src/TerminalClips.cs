/*
 * A spring terminal that flips between open and pressed on each interaction. Pressing tweens its
 * local rotation to endRotation, releasing tweens it back to startRotation, and both play a click.
 */
using UnityEngine;
using HouseBuilder;
using Systems;
using DG.Tweening;

public class TerminalClips : MonoBehaviour, HouseBuilder.Interactions.IInteractable
{
    [SerializeField] float animatingTime = 0.4f;
    [SerializeField] Vector3 startRotation;
    [SerializeField] Vector3 endRotation;
    public Transform attachmentPoint;
    public GameObject previewPoint;
    public bool Taken;
    public bool ClipsPressed;

    void Start()
    {
        previewPoint.SetActive(false);
    }

    void ChangeClipsState()
    {
        if (ClipsPressed)
        {
            transform.DOLocalRotate(startRotation, animatingTime);
        }
        else
        {
            transform.DOLocalRotate(endRotation, animatingTime);
        }
        DependencyManager.audioManager.PlaySound(Sound.SpringTerminalClick);
        // The flag flips immediately while the tween is still running, so a plug check during the
        // animation already sees the new state.
        ClipsPressed = !ClipsPressed;
    }
    public void Interact()
    {
        ChangeClipsState();
    }
    public string GetInteractionPrompt() => string.Empty;
}
