/*
 * Toggles the Light on this GameObject each time the referenced input action is performed,
 * starting switched off.
 */
using UnityEngine;

public class Flashlight : MonoBehaviour
{
    [SerializeField] UnityEngine.InputSystem.InputActionReference reference;
    private Light _light;

    private void Start()
    {
        // The handler is added in Start and removed in OnDestroy.
        reference.action.performed += ToggleLight;
        _light = GetComponent<Light>();
        _light.enabled = false;
    }
    private void OnDestroy()
    {
        reference.action.performed -= ToggleLight;
    }

    private void ToggleLight(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        _light.enabled = !_light.enabled;
    }
}
