/*
 * Lamp device that counts as connected once any bulb slot holds a bulb, and as working when its
 * optional required spot holds a correctly assembled part. Setting turnedOn stores the value and
 * calls ToggleDevice, which acts only when working and powered. ToggleDeviceOnPowerStateChange
 * does the same work but checks only working. Both walk the bulb slots in order. Turning on lights
 * each inserted bulb, unless the source is a StaticPowerSource with an unfixed broken wire; then
 * the first inserted bulb blinks and blows the linked fuse, and the loop stops. Start and
 * OnDestroy add and remove CheckCurrentDeviceState on the bulb and spot events.
 */
using System.Collections.Generic;
using HouseBuilder.Assembling;
using UnityEngine;

public class Lamp : Device
{
    [SerializeField] private List<BulbSingleSpot> bulbSlots;
    [SerializeField] private AssemblingSpot requiredAssembledDevice;
    private bool _turnedOn = false;

    /// <summary>
    /// The stored value changes even when ToggleDevice returns early, so turnedOn can read true
    /// while the bulbs stay dark.
    /// </summary>
    public override bool turnedOn
    {
        get => _turnedOn;
        set
        {
            _turnedOn = value;
            ToggleDevice(_turnedOn);
        }
    }

    /// <summary>
    /// True as soon as one slot holds a bulb; an empty slot list gives false.
    /// </summary>
    public override bool connected
    {
        get {
            foreach (BulbSingleSpot currentSpot in bulbSlots)
            {
                if (currentSpot.BulbInserted)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override bool working
    {
        get
        {
            // With no required part set, the lamp counts as working.
            if (requiredAssembledDevice == null)
            {
                return true;
            }
            else if(requiredAssembledDevice.LinkedAssemblable == null || !requiredAssembledDevice.LinkedAssemblable.CorrectlyAssembled)
            {
                return false;
            }
            return true;
        }
    }
    
    void Start()
    {
        // The required spot is optional, so both subscribing here and unsubscribing in OnDestroy
        // check it first.
        if(requiredAssembledDevice){
            requiredAssembledDevice.AssemblingSpotEvent += CheckCurrentDeviceState;
        }
        foreach (BulbSingleSpot currentBulbSpot in bulbSlots)
        {
            currentBulbSpot.BulbUpdated += CheckCurrentDeviceState;
        }
    }

    void OnDestroy()
    {
        if (requiredAssembledDevice)
        {
            requiredAssembledDevice.AssemblingSpotEvent -= CheckCurrentDeviceState;
        }

        foreach (BulbSingleSpot currentBulbSpot in bulbSlots)
        {
            currentBulbSpot.BulbUpdated -= CheckCurrentDeviceState;
        }
    }

    public override void ToggleDevice(bool state)
    {
        // Switching is ignored until the lamp is assembled and powered; power changes go through
        // ToggleDeviceOnPowerStateChange instead, which skips the powered check.
        if (!working || !powered)
        {
            return;
        }

        StaticPowerSource staticPowerSource = null;
        
        // Only a StaticPowerSource carries broken wires; any other source, or none, sets the
        // bulbs' light state directly.
        if (devicesPowerSource != null)
        {
            if (devicesPowerSource is StaticPowerSource src)
            {
                staticPowerSource = src;
            }
        }
        
        foreach (BulbSingleSpot currentSpot in bulbSlots)
        {
            if (currentSpot.BulbInserted)
            {
                if (state)
                {
                    if (staticPowerSource != null)
                    {
                        // One unfixed wire is enough: the first inserted bulb blinks and blows the
                        // fuse, and the return leaves later bulbs untouched.
                        foreach (BrokenWire currentBroken in staticPowerSource.brokenWires)
                        {
                            if (!currentBroken.isFixed)
                            {
                                currentSpot.bulb.BlinkTheLightAndBlowFuse(staticPowerSource.linkedFuse);
                                return;
                            }
                        }
                    }

                    currentSpot.bulb.SetLightState(state);
                }
                else
                {
                    if (staticPowerSource != null)
                    {
                        foreach (BrokenWire currentBroken in staticPowerSource.brokenWires)
                        {
                            if (!currentBroken.isFixed)
                            {
                                // With a broken wire left, switching off only stops the first
                                // inserted bulb's blinking and returns without calling
                                // SetLightState.
                                currentSpot.bulb.StopLightBlinking();
                                return;
                            }
                        }
                    }

                    currentSpot.bulb.SetLightState(state);
                }
            }
        }
    }

    public override void ToggleDeviceOnPowerStateChange(bool state)
    {
        // Powered isn't checked here, so a power loss still reaches the bulbs and can turn them
        // off.
        if (!working)
        {
            return;
        }
        
        StaticPowerSource staticPowerSource = null;
        
        if (devicesPowerSource != null)
        {
            if (devicesPowerSource is StaticPowerSource src)
            {
                staticPowerSource = src;
            }
        }
        
        foreach (BulbSingleSpot currentSpot in bulbSlots)
        {
            if (currentSpot.BulbInserted)
            {
                // Here state is the new power state, not turnedOn, so regained power lights
                // inserted bulbs whatever turnedOn holds.
                if (state)
                {
                    if (staticPowerSource != null)
                    {
                        foreach (BrokenWire currentBroken in staticPowerSource.brokenWires)
                        {
                            if (!currentBroken.isFixed)
                            {
                                currentSpot.bulb.BlinkTheLightAndBlowFuse(staticPowerSource.linkedFuse);
                                return;
                            }
                        }
                    }

                    currentSpot.bulb.SetLightState(state);
                }
                else
                {
                    if (staticPowerSource != null)
                    {
                        foreach (BrokenWire currentBroken in staticPowerSource.brokenWires)
                        {
                            if (!currentBroken.isFixed)
                            {
                                currentSpot.bulb.StopLightBlinking();
                                return;
                            }
                        }
                    }

                    currentSpot.bulb.SetLightState(state);
                }
            }
        }
    }
}
