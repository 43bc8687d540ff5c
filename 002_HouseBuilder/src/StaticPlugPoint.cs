/*
 * Socket that toggles on each interaction. Carrying a plug while the socket is empty plugs it in
 * and registers its controlled device with the power source. With empty hands while the socket is
 * occupied, it unplugs and deregisters that device; any other combination does nothing.
 */
using HouseBuilder.Interactions;
using UnityEngine;

public class StaticPlugPoint : PlugPoint, IInteractable
{
    private void PluggingBehaviour(Plug plug)
    {
        CurrentlyPluggedIn = plug;

        if (CurrentlyPluggedIn.controlledDevice != null)
        {
            PowerSource.ConnectedDevices.Add(CurrentlyPluggedIn.controlledDevice);
        }

        plug.PlugIn(plugPosition, this);
    }

    public void Interact()
    {
        // The cast yields null for any carried item that is not a Plug.
        Plug plugToCheck = ItemToCarry.CurrentlyCarried as Plug;

        if (plugToCheck != null && CurrentlyPluggedIn == null)
        {
            PluggingBehaviour(plugToCheck);
        }
        else
        {
            if (ItemToCarry.CurrentlyCarried == null && CurrentlyPluggedIn != null)
            {
                CurrentlyPluggedIn.Unplug();

                if (CurrentlyPluggedIn.controlledDevice != null)
                {
                    PowerSource.ConnectedDevices.Remove(CurrentlyPluggedIn.controlledDevice);
                }

                CurrentlyPluggedIn = null;
            }
        }
    }
}
