/*
 * Base for powered devices: it holds the state flags, shows a sprite for the connection state and
 * reacts to power changes.
 */
using UnityEngine;

public abstract class Device : MonoBehaviour
{
    [SerializeField]
    SpotStateData spotStateData;

    public DevicesPowerSource devicesPowerSource;    
    public virtual bool working { get; set; }
    public virtual bool connected { get; set; }
    public virtual bool turnedOn { get; set; }

    protected bool _powered;
    public virtual bool powered
    {
        get => _powered;
        // Losing power always switches the device off. Gaining power switches it on only if
        // turnedOn is already set.
        set
        {
            _powered = value;

            if (_powered)
            {
                if (turnedOn)
                {
                    ToggleDeviceOnPowerStateChange(true);
                }
                return;
            }

            ToggleDeviceOnPowerStateChange(false);
        }
    }

    /// <summary>
    /// Connected and working shows Working, and connected but not working shows NotWorking.
    /// Anything not connected shows NotConnected. Without spotStateData nothing is shown.
    /// </summary>
    public void CheckCurrentDeviceState()
    {
        if (!spotStateData) return;

        if (connected && working)
        {
            spotStateData.SetSpriteByState(ConnectorState.Working);
            return;
        }

        if (connected && !working)
        {
            spotStateData.SetSpriteByState(ConnectorState.NotWorking);
            return;
        }

        spotStateData.SetSpriteByState(ConnectorState.NotConnected);
    }

    /// <summary>
    /// Only logs here; subclasses supply the actual behaviour.
    /// </summary>
    public virtual void ToggleDevice(bool state)
    {
        Debug.Log("Toggling " + name);
    }

    public virtual void ToggleDeviceOnPowerStateChange(bool state)
    {
        Debug.Log("Toggling " + name);
    }
}
