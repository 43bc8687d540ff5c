/*
 * An interactable that toggles a transform between start and end values for position, rotation and
 * scale, each turned on separately and animated with DOTween over animationTime. Each call
 * animates toward the side opposite IsOnStartValue, flips that flag, then raises
 * TransformObjectStateChange with the new value. The prompt text comes from the translation
 * manager, filled in with the bound general interact key.
 */
using DG.Tweening;
using HouseBuilder.Interactions;
using HouseBuilder.Player;
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TransformInteractionObject : MonoBehaviour, IInteractable
{
    [Header("Positions")]
    [SerializeField] protected bool usePosition;

    [SerializeField] protected Vector3 startPosition;
    [SerializeField] protected Vector3 endPosition;

    [Space]
    [Header("Rotations")]
    [SerializeField] protected bool useRotation;

    [SerializeField] protected Vector3 startRotation;
    [SerializeField] protected Vector3 endRotation;

    [Space]
    [Header("Scales")]
    [SerializeField] protected bool useScale;

    [SerializeField] protected Vector3 startScale;
    [SerializeField] protected Vector3 endScale;

    [Space]
    [Header("Target Object")]
    [SerializeField] protected Transform targetObject;

    [Space]
    [SerializeField] protected float animationTime;

    public bool IsOnStartValue = true;

    public event Action<bool> TransformObjectStateChange;

    public virtual void Interact()
    {
        MoveTransformObject();
    }

    public void MoveTransformObject()
    {
        // With no target assigned, the component's own transform is animated.
        Transform objectTransform = targetObject == null ? transform : targetObject; 

        if (usePosition)
        {
            Vector3 newPosition = IsOnStartValue ? endPosition : startPosition;

            objectTransform.DOLocalMove(newPosition, animationTime);
        }

        if (useRotation)
        {
            // Rotations are stored as Euler angles and converted to quaternions on each call.
            Quaternion startPos = Quaternion.Euler(startRotation.x, startRotation.y, startRotation.z);
            Quaternion endPos = Quaternion.Euler(endRotation.x, endRotation.y, endRotation.z);

            Quaternion newRotation = IsOnStartValue ? endPos : startPos;

            objectTransform.DOLocalRotateQuaternion(newRotation, animationTime);
        }

        if (useScale)
        {
            Vector3 newScale = IsOnStartValue ? endScale : startScale;

            objectTransform.DOScale(newScale, animationTime);
        }

        // The flag flips as soon as the tweens start, so the event reports the state being
        // animated toward, not the state once the animation ends.
        IsOnStartValue = !IsOnStartValue;

        TransformObjectStateChange?.Invoke(IsOnStartValue);
    }

    public virtual string GetInteractionPrompt()
    {
        // Sets the shared colour before returning, so ActionPrompt applies white when this text is
        // shown as a general interaction prompt.
        ActionPrompt.generalInteractionColor = Color.white;

        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToUse", PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
    }
}
