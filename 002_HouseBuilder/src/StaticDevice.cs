/*
 * Base class for fixed devices fed by a fuse: turnedOn is the switch state, and powered follows
 * the fuse's PowerStateChanged event. Setting turnedOn always calls ToggleDevice. Gaining power
 * calls ToggleDeviceOnPowerStateChange(true) only when the device is switched on, while losing
 * power always calls it with false.
 */
using HouseBuilder.Interactions;
using System.Collections.Generic;
using UnityEngine;

public class StaticDevice : MonoBehaviour
{
    [SerializeField] protected Fuse linkedFuse;
    [SerializeField] protected List<BrokenWire> brokenWires;

    private bool _powered = false;
    private bool _turnedOn = false;

    public virtual bool turnedOn
    {
        get
        {
            return _turnedOn;
        }

        set
        {
            _turnedOn = value;
            ToggleDevice(_turnedOn);
        }
    }

    public virtual bool powered
    {
        get
        {
            return _powered;
        }

        set
        {
            _powered = value;

            if (_powered)
            {
                if (turnedOn) ToggleDeviceOnPowerStateChange(true);
            }
            else ToggleDeviceOnPowerStateChange(false);
        }
    }

    private void Start()
    {
        // The handler is subscribed in Start and removed in OnDestroy, so the fuse keeps no
        // handler after this object is gone.
        linkedFuse.PowerStateChanged += UpdateStaticPoweredState;
    }

    private void OnDestroy()
    {
        linkedFuse.PowerStateChanged -= UpdateStaticPoweredState;
    }

    public virtual void ToggleDevice(bool state)
    {
        Debug.Log("Toggling " + this.name);
    }

    public virtual void ToggleDeviceOnPowerStateChange(bool state)
    {
        Debug.Log("Toggling " + this.name);
    }

    private void UpdateStaticPoweredState(bool state)
    {
        powered = state;
    }
}
