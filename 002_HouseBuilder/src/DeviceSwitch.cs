/*
 * Links a plug to the device it feeds. The plug's state events set the device's power, and
 * interacting plays a sound and flips whether the device is turned on.
 */
using HouseBuilder.Interactions;
using UnityEngine;

public class DeviceSwitch : MonoBehaviour, IInteractable
{
    [SerializeField]
    private AudioClip switchSoundEffect;
    [SerializeField]
    private Device controlledDevice;
    [SerializeField]
    private Plug plug;

    public Device ControlledDevice => controlledDevice;

    void Start()
    {
        // Paired with the unsubscribe in OnDestroy, so the plug keeps no handler of a destroyed
        // switch.
        plug.PlugStateChange += ToggleDevicePowerState;
    }

    private void OnDestroy()
    {
        plug.PlugStateChange -= ToggleDevicePowerState;
    }

    public void Interact()
    {
        DependencyManager.audioManager.PlayItemSound(switchSoundEffect);
        // In Device itself turnedOn has no side effects, so what this toggle does depends on the
        // device's override.
        controlledDevice.turnedOn = !controlledDevice.turnedOn;
    }

    void ToggleDevicePowerState(bool state)
    {
        controlledDevice.powered = state;
    }

    public string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter
                                                     ("PressXToSwitchState", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("InteractGeneral"));
    }
}
