/*
 * Lamp whose inserted bulbs light only when every listed broken wire is fixed. Switching on while
 * powered, or power returning while switched on, makes the first inserted bulb blink and blow the
 * linked fuse if any wire is still broken. Switching off or losing power stops the blinking where
 * a wire is broken and turns each inserted bulb off.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticLamp : StaticDevice
{
    [SerializeField] private List<BulbSingleSpot> bulbSlots;

    public override void ToggleDevice(bool state)
    {
        // Switching while unpowered does nothing here; the lamp lights later through
        // ToggleDeviceOnPowerStateChange once power returns and the switch is on.
        if (powered)
        {
            foreach (var slot in bulbSlots)
            {
                if (slot.BulbInserted)
                {
                    if (state)
                    {
                        foreach(var wire in brokenWires)
                        {
                            if(!wire.isFixed)
                            {
                                slot.bulb.BlinkTheLightAndBlowFuse(linkedFuse);
                                // Returning leaves the remaining slots untouched, so only one bulb
                                // blinks and the fuse blows once per attempt.
                                return;
                            } 
                        }

                        slot.bulb.SetLightState(state);
                    }
                    else
                    {
                        foreach (var wire in brokenWires)
                        {
                            if (!wire.isFixed)
                            {
                               slot.bulb.StopLightBlinking();
                            }
                        }
                        // The off state is applied whether or not the wires were fixed.
                        slot.bulb.SetLightState(state);
                    }
                }
            }
        }
    }

    public override void ToggleDeviceOnPowerStateChange(bool state)
    {
        foreach (var slot in bulbSlots)
        {
            if (slot.BulbInserted)
            {
                if (state)
                {
                    foreach (var wire in brokenWires)
                    {
                        if (!wire.isFixed)
                        {
                            // The same rule as ToggleDevice applies: the first inserted bulb
                            // blinks, the fuse blows, and the loop stops.
                            slot.bulb.BlinkTheLightAndBlowFuse(linkedFuse);
                            return;
                        }
                    }

                    slot.bulb.SetLightState(state);
                }
                else
                {
                    foreach (var wire in brokenWires)
                    {
                        if (!wire.isFixed)
                        {
                            slot.bulb.StopLightBlinking();
                        }
                    }

                    slot.bulb.SetLightState(state);
                }
            }
        }
    }
}
