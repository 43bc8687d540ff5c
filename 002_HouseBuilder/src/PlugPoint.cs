/*
 * A socket that accepts a carried plug. It adds the plug's device to the parent power source's
 * connected devices, disables the optional Assemblable while occupied, and leaves placement and
 * power notification to Plug.PlugIn. Unplugging removes the list entry and re-enables the
 * Assemblable.
 */
using HouseBuilder.Assembling;
using HouseBuilder.Interactions;
using UnityEngine;

public class PlugPoint : MonoBehaviour, IInteractable
{
    [SerializeField]
    protected Transform plugPosition;
    [SerializeField]
    private Assemblable assembalble;
    public DevicesPowerSource PowerSource;

    public Plug CurrentlyPluggedIn {get; set;}

    private void Start()
    {
        // Searches this object and its parents, so the point must sit under a DevicesPowerSource.
        PowerSource = GetComponentInParent<DevicesPowerSource>();
    }

    void PluggingBehaviour(Plug plug)
    {
        if (assembalble)
        {
            assembalble.enabled = false;
        }
        CurrentlyPluggedIn = plug;
        // Adding the device before PlugIn means later power changes of the source reach it. A plug
        // with no device is still accepted but powers nothing.
        if(CurrentlyPluggedIn.controlledDevice != null)
            PowerSource.ConnectedDevices.Add(CurrentlyPluggedIn.controlledDevice);
        plug.PlugIn(plugPosition, this);
    }

    public void UnpluggingBehaviour()
    {
        if (assembalble)
        {
            assembalble.enabled = true;
        }
        if (CurrentlyPluggedIn.controlledDevice != null)
            PowerSource.ConnectedDevices.Remove(CurrentlyPluggedIn.controlledDevice);
        CurrentlyPluggedIn = null;
    }

    public void Interact()
    {
        // Only a carried plug is accepted, and only while the point is free.
        if(ItemToCarry.CurrentlyCarried is Plug plug && CurrentlyPluggedIn == null)
        {
            PluggingBehaviour(plug);
        }
    }

    public string GetInteractionPrompt()
    {
        if (ItemToCarry.CurrentlyCarried != null && ItemToCarry.CurrentlyCarried is Plug)
        {
            if (CurrentlyPluggedIn == null)
            {
                ActionPrompt.interactionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKey("PlugIn");
            }
            ActionPrompt.interactionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("PlugPointIsTaken");
        }
        ActionPrompt.interactionColor = Color.red;
        // Red in both cases: an occupied point shows no text, and a free one says there is nothing
        // to plug.
        return CurrentlyPluggedIn != null ? string.Empty : DependencyManager.translationManager.GetTranslationForKey("YouHaveNoItemToPlug");
    }
}
