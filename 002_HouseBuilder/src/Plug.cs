/*
 * A carryable plug that connects a device to a plug point. PlugIn moves it onto the point's spot,
 * ends carrying and raises PlugStateChange with whether the source supplies power. Unplug reverses
 * this and raises false, and Interact either unplugs or falls back to normal carrying.
 */
using DG.Tweening;
using HouseBuilder.Interactions;
using System;
using UnityEngine;

public class Plug : ItemToCarry
{
    public Device controlledDevice;

    public PlugPoint PlugPoint { get; set; }

    /// <summary>
    /// True only when the plug sits in a point whose power source is a PattresCablesController.
    /// </summary>
    public bool PluggedToSocket => PlugPoint != null && PlugPoint.PowerSource is PattresCablesController;

    public event Action<bool> PlugStateChange;

    public void PlugIn(Transform spot, PlugPoint point)
    {
        // Detaching first lets the tween move the plug in world space before it is parented to the
        // spot.
        transform.parent = null;

        MovePlugToConnectionSpot(spot);

        IsCarried = false;
        CurrentlyCarried = null;
        PlugPoint = point;
        // Listeners get the source's current power at once, so a live socket powers the device on
        // plug-in; a switched-off extension cord passes none.
        PlugStateChange?.Invoke(PlugPoint.PowerSource.powered && !(PlugPoint.PowerSource is ExtensionCord cord && !cord.turnedOn));

        if (point is StaticPlugPoint)
        {
            var socket = (StaticPlugPoint)point;
            // Only static points assign the device's power source; other points leave it
            // unchanged.
            controlledDevice.devicesPowerSource = socket.PowerSource;
        }
    }

    public void Unplug()
    {
        PlugPoint = null;
        PlugStateChange?.Invoke(false);
        StartCarrying();
        controlledDevice.devicesPowerSource = null;
    }

    private void MovePlugToConnectionSpot(Transform spot)
    {
        transform.DOMove(spot.position, 0.25f);
        transform.rotation = spot.rotation;
        transform.parent = spot;
    }

    public override void Interact()
    {
        if (PlugPoint == null || CurrentlyCarried != null)
        {
            base.Interact();
            return;
        }

        // The point must be released first, because it reads its plugged-in plug to remove the
        // device from the source. Unplug then clears PlugPoint.
        PlugPoint.UnpluggingBehaviour();
        Unplug();
    }

    public override string GetInteractionPrompt()
    {
        // Shows one of three prompts: carry when the plug is loose, unplug when it is plugged in
        // and hands are empty, and a red warning when it is plugged in while something is carried.
        if (PlugPoint == null)
        {
            ActionPrompt.interactionColor = Color.white;

            return DependencyManager.translationManager.GetTranslationForKeyWithParameter
                 ("PressXToStartCarrying", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact"));
        }

        if (CurrentlyCarried == null)
        {
            ActionPrompt.interactionColor = Color.white;

            return DependencyManager.translationManager.GetTranslationForKey("Unplug");
        }

        ActionPrompt.interactionColor = Color.red;
        return DependencyManager.translationManager.GetTranslationForKey("YouHaveYourHandsFull");
    }
}
