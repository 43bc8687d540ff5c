using UnityEngine;

/// <summary>
/// Power strip that takes power from whatever its plug is plugged into, and passes it on only while
/// it is both powered and switched on.
/// </summary>
public class ExtensionCord : DevicesPowerSource
{
    [SerializeField] private Diode diode;
    [SerializeField] private Plug plug;

    private DevicesPowerSource _fuseBoxController;

    public override bool powered
    {
        get
        {
            return _powered;
        }
        // Power loss always cuts the outputs, but power returning turns them on again only if the
        // cord's own switch is on.
        set
        {
            _powered = value;
            if (_powered)
            {
                if (turnedOn)
                {
                    ToggleDeviceOnPowerStateChange(true);
                }
            }
            else
            {
                ToggleDeviceOnPowerStateChange(false);
            }
        }
    }

    private void Start()
    {
        // Subscribed here and removed in OnDestroy so a destroyed cord leaves no handler on the
        // plug.
        plug.PlugStateChange += EstablishFuseEvent;
        // The cord starts with its light off until a power source reports its state.
        diode.ToggleDiodeState(false);
    }

    private void OnDestroy()
    {
        plug.PlugStateChange -= EstablishFuseEvent;
    }

    /// <summary>
    /// Runs on every plug state change; a non-null PlugPoint means plugged in and null means
    /// unplugged.
    /// </summary>
    private void EstablishFuseEvent(bool plugState)
    {
        if (plug.PlugPoint != null)
        {
            // A fuse box outlet gets its power state from the source fuse of its cable.
            var fuseBoxController = plug.PlugPoint.PowerSource as PattresCablesController;
            if (fuseBoxController != null)
            {
                connected = true;

                fuseBoxController.FuseBoxCable.sourceFuse.PowerStateChanged += SetPowerState;
                // The current state is applied right away because the event fires only on later
                // changes.
                SetPowerState(fuseBoxController.FuseBoxCable.sourceFuse.IsOn);

                // Remembered so that unplugging can unsubscribe from the same source.
                _fuseBoxController = fuseBoxController;
                return;
            }

            var staticPowerSource = plug.PlugPoint.PowerSource as StaticPowerSource;
            if (staticPowerSource != null)
            {
                connected = true;

                staticPowerSource.PowerStateChanged += SetPowerState;
                // A static source takes its starting state from its linked fuse but gets later
                // changes from its own event.
                SetPowerState(staticPowerSource.linkedFuse.IsOn);

                _fuseBoxController = staticPowerSource;
                return;
            }
        }
        else
        {
            // On unplugging, the stored source is used because the plug no longer has a point to
            // read.
            var fuseBoxController = _fuseBoxController as PattresCablesController;
            if (fuseBoxController != null)
            {
                connected = false;

                // Power is cut before unsubscribing so the outputs turn off as well.
                SetPowerState(false);

                fuseBoxController.FuseBoxCable.sourceFuse.PowerStateChanged -= SetPowerState;
                _fuseBoxController = null;
                return;
            }

            var staticPowerSource = _fuseBoxController as StaticPowerSource;
            if (staticPowerSource != null)
            {
                connected = false;

                SetPowerState(false);

                staticPowerSource.PowerStateChanged -= SetPowerState;
                _fuseBoxController = null;
                return;
            }
        }
    }

    /// <summary>
    /// Player switch. The on/off state is stored even without power, so it takes effect once power
    /// arrives.
    /// </summary>
    public override void ToggleDevice(bool state)
    {
        turnedOn = state;

        if (!powered)
        {
            return;
        }

        StaticPowerSource staticPowerSource = null;
        if (devicesPowerSource != null)
        {
            var staticSource = devicesPowerSource as StaticPowerSource;
            if (staticSource != null)
            {
                staticPowerSource = staticSource;
            }
        }

        // Turning on over a static source with any unfixed broken wire blows that source's fuse
        // and leaves the cord and its light off.
        if (state) // the playes is toggleing from off to on
        {
            if (staticPowerSource != null) // if the connected source is Inverter
            {
                foreach (var brokenWire in staticPowerSource.brokenWires) // all wires finding power
                {
                    if (!brokenWire.isFixed) // check if any of the wires are broken and not fixed
                    {
                        // dont turn on the cord, tell the source to blow the fuse
                        staticPowerSource.linkedFuse.BlowFuse();
                        return;
                    }
                }
            }

            diode.ToggleDiodeState(state);
            PowerDevicesOnPowerStateChange(state);
        }
        else //the player is toggling it from on t off, no need to check for power as other devices are the sorce of power for this cord in this case
        {
            diode.ToggleDiodeState(state);
            PowerDevicesOnPowerStateChange(state);
        }
    }

    /// <summary>
    /// Same broken-wire check as ToggleDevice, but run when supply power changes; it leaves
    /// turnedOn alone.
    /// </summary>
    public override void ToggleDeviceOnPowerStateChange(bool state)
    {
        StaticPowerSource staticPowerSource = null;
        if (devicesPowerSource != null)
        {
            var staticSource = devicesPowerSource as StaticPowerSource;
            if (staticSource != null)
            {
                staticPowerSource = staticSource;
            }
        }

        if (state) // power is switching from off to on
        {
            if (staticPowerSource != null) // if the connected source is Inverter
            {
                foreach (var brokenWire in staticPowerSource.brokenWires) // all wires finding power
                {
                    if (!brokenWire.isFixed) // check if any of the wires are broken and not fixed
                    {
                        // dont turn on the cord, tell the source to blow the fuse
                        staticPowerSource.linkedFuse.BlowFuse();
                        return;
                    }
                }
            }

            diode.ToggleDiodeState(state);
            PowerDevicesOnPowerStateChange(state);
        }
        else // power is switching from on to off, no need to check for broken wires
        {
            diode.ToggleDiodeState(state);
            PowerDevicesOnPowerStateChange(state);
        }
    }
}
