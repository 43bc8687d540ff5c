/*
 * A device that also powers others: setting its power passes the same value to every device in
 * ConnectedDevices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DevicesPowerSource : Device
{
    public event Action<bool> PowerStateChanged;

    public List<Device> ConnectedDevices = new List<Device>();

    public override bool powered
    {
        get => _powered;
        set
        {
            _powered = value;

            if (_powered)
            {
                PowerDevicesOnPowerStateChange(true);
                return;
            }
            PowerDevicesOnPowerStateChange(false);
        }
    }

    protected virtual void SetPowerState(bool state)
    {
        // Setting the property first updates the connected devices, then the event reports the new
        // value to listeners.
        powered = state;    

        PowerStateChanged?.Invoke(powered);
    }

    public void PowerDevicesOnPowerStateChange(bool newState)
    {
        foreach (var device in ConnectedDevices)
        {
            device.powered = newState;
        }
    }
}
