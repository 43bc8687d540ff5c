/*
 * Shows an on/off indicator by swapping the renderer's material between two assigned materials; it
 * keeps no state, so callers must set it on every change.
 */
using UnityEngine;

public class Diode : MonoBehaviour
{
    [SerializeField] private Renderer diodeRenderer;

    [Space]
    [Header("Materials")]
    [SerializeField] private Material onMaterial;
    [SerializeField] private Material offMaterial;

    public void ToggleDiodeState(bool newState)
    {
        if (newState)
        {
            diodeRenderer.material = onMaterial;
        }
        else
        {
            diodeRenderer.material = offMaterial;
        }
    }
}
