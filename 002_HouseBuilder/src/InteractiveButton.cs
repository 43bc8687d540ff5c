using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button that plays a press animation when clicked and raises onInteractionFinished when the
/// press is done. One press animates at a time across all buttons.
/// </summary>
[RequireComponent(typeof(Button))]
public class InteractiveButton : MonoBehaviour
{
    /// <summary>
    /// Set here when a press starts; InteractionSystem clears it when the press ends.
    /// </summary>
    public static bool isAnimating;

    public UnityEvent onInteractionFinished = new UnityEvent();

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Clicks during any press animation are ignored.
    /// </summary>
    private void OnClick()
    {
        if (isAnimating)
        {
            return;
        }

        isAnimating = true;
        InteractionSystem.AnimateButtonPressing(this);
    }
}
