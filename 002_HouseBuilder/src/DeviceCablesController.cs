/*
 * Links a device to the pattress box it is wired to, reports as a shock source whether power
 * reaches it, and forwards interaction to an optional assembling spot. SendsPower defers to the
 * connected box. With a device, the box must both pass voltage to that device and have its own
 * fuse on; without a device only the box's fuse counts. Start hides the assembling spot when no
 * box is linked, so Interact and the prompt then treat assembling as unavailable.
 */
using HouseBuilder.Assembling;
using HouseBuilder.Interactions;
using UnityEngine;
using UnityEngine.InputSystem;

public class DeviceCablesController : MonoBehaviour, IInteractable, IShockSource
{
    public Device device;
    public DeviceCableSpot deviceCableSpot;
    public AssemblingSpot optionalDeviceAssemblingSpot;
    public PattresCablesController connectedPattresBox;

    private void Start()
    {
        // With no box linked the spot is hidden, which makes isActiveAndEnabled false in Interact
        // and GetInteractionPrompt.
        if (connectedPattresBox == null)
        {
            optionalDeviceAssemblingSpot.gameObject.SetActive(false);
        }
    }

    public bool SendsPower()
    {
        // Unity's bool conversion also treats destroyed objects as missing, so a destroyed box or
        // cable lands in the warning branch.
        if (connectedPattresBox && connectedPattresBox.FuseBoxCable)
        {
            if (device)
            {
                if (connectedPattresBox.PassesVoltageToDevice(device) && connectedPattresBox.SendsPower())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return connectedPattresBox.SendsPower();
            }
        }
        else
        {
            Debug.LogWarning("Fusebox cable for " + gameObject.name + " is null, so no power detected");
            return false;
        }
    }

    public void Interact()
    {
        if (optionalDeviceAssemblingSpot && optionalDeviceAssemblingSpot.isActiveAndEnabled)
        {
            optionalDeviceAssemblingSpot.Interact();
        }
    }

    public string GetInteractionPrompt()
    {
        // Besides the text, this sets the shared interaction colour: white when assembling can
        // start, red otherwise.
        if (optionalDeviceAssemblingSpot && optionalDeviceAssemblingSpot.isActiveAndEnabled)
        {
            ActionPrompt.interactionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartAssembling", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact"));
        }
        else
        {
            ActionPrompt.interactionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("AssemblingNotPossible");
        }
    }
}
