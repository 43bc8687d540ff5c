using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Groups toggle buttons; each raises onToggleStateChanged with itself after its state flips.
/// </summary>
public class ToggleGroup : MonoBehaviour
{
    public UnityEvent<ToggleButton> onToggleStateChanged = new UnityEvent<ToggleButton>();
}
