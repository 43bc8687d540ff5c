/*
 * Pattress box that powers the devices wired to it and decides which fitting can be assembled into
 * it. Assigning FuseBoxCable moves the subscription to the source fuse's power events, syncs power
 * with that fuse, and recomputes what may be assembled. No cable disables assembling; one
 * connected device unlocks the single switch, two the double switch, and any other count the
 * socket. Events from the current assembling spot drive the state sprites, and device toggles act
 * only while its part is correctly assembled. Setting powered pushes the new state to the
 * connected devices.
 */
using System;
using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.UI;

public class PattresCablesController : DevicesPowerSource, IShockSource
{
    [SerializeField] private SpotStateData[] stateSpots;

    [Header("Assembling spots"), Space]
    [SerializeField] private ItemDependantAssemblingSpot socketSpot;
    [SerializeField] private AssemblingSpot switchSpot;
    [SerializeField] private AssemblingSpot doubleSwitchSpot;

    [Header("Static connection references")]
    [SerializeField]
    private WireMasterCable fuseBoxCable;

    /// <summary>
    /// Spot whose assembly decides the connector sprites and whether switches toggle devices;
    /// assign it through CurrentSpot so the event subscription moves with it.
    /// </summary>
    [SerializeField] private AssemblingSpot currentSpot;
    [Space]
    [SerializeField] private GameObject availableComponentsHint;

    [SerializeField] private Image singleOutletIcon;
    [SerializeField] private Image singleOutletBackground;
    [SerializeField] private Image doubleOutletIcon;
    [SerializeField] private Image doubleOutletBackground;
    [SerializeField] private Image singleSwitchIcon;
    [SerializeField] private Image singleSwitchBackground;
    [SerializeField] private Image doubleSwitchIcon;
    [SerializeField] private Image doubleSwitchBackground;

    public WireMasterCable FuseBoxCable
    {
        get => fuseBoxCable;
        set
        {
            if (value != null)
            {
                fuseBoxCable = value;
                fuseBoxCable.sourceFuse.PowerStateChanged += SetPowerState;
            }
            else
            {
                // Clearing the cable unsubscribes from the previous fuse before the field is
                // emptied.
                if (fuseBoxCable != null)
                {
                    fuseBoxCable.sourceFuse.PowerStateChanged -= SetPowerState;
                }
                fuseBoxCable = value;
            }

            // Runs after both branches and passes false when no cable is left.
            SetPowerState(FuseBoxCable != null && FuseBoxCable.sourceFuse.IsOn);
            UpdateAssemblingAvailability();
        }
    }

    public AssemblingSpot CurrentSpot
    {
        get => currentSpot;
        set
        {
            // Unsubscribing the old spot first keeps a single spot driving the status sprites.
            if (currentSpot)
            {
                currentSpot.AssemblingSpotEvent -= EstablishCableSpotsStatus;
            }

            currentSpot = value;
            currentSpot.AssemblingSpotEvent += EstablishCableSpotsStatus;
            Debug.Log(currentSpot);
        }
    }

    public override bool powered
    {
        get => _powered;
        set
        {
            _powered = value;
            if (_powered)
            {
                PowerDevicesOnPowerStateChange(true);
            }
            else
            {
                PowerDevicesOnPowerStateChange(false);
            }
        }
    }

    void Start()
    {
        // The final sprites come from EstablishCableSpotsStatus, which runs after
        // DisableAssembling has hidden every spot, so any currentSpot set in the inspector still
        // decides them; then every hint is dimmed.
        DisableAssembling();
        EstablishCableSpotsStatus();
        SetComponentsActivity(false, false, false);
    }

    private void OnDestroy()
    {
        if (currentSpot)
        {
            currentSpot.AssemblingSpotEvent -= EstablishCableSpotsStatus;
        }
    }

    public void AddNewDevice(Device newDevice)
    {
        ConnectedDevices.Add(newDevice);

        // A device added while the fuse is on is powered immediately; otherwise its powered value
        // is left as it was.
        if (FuseBoxCable.sourceFuse.IsOn)
        {
            newDevice.powered = true;
        }

        UpdateAssemblingAvailability();
    }

    private void RemoveDevice(Device deviceToRemove)
    {
        ConnectedDevices.Remove(deviceToRemove);
        // The removed device loses power, and the unlocked fitting is recomputed from the new
        // device count.
        deviceToRemove.powered = false;

        UpdateAssemblingAvailability();
    }

    private void UpdateAssemblingAvailability()
    {
        if (FuseBoxCable == null)
        {
            connected = false;
            DisableAssembling();
            
            // With no cable and the gameplay tutorial passed, the player is pointed to the
            // box-to-lamp cable tutorial.
            if (TutorialManager.gameplayTutorialPassed){
                Singleton<TutorialManager>.Instance.ShowTutorial("BoxToLampCable", null, null);
            }
        }
        else
        {
            connected = true;
            // Example: one device unlocks the single switch and two the double switch; zero, or
            // three and more, fall to the socket.
            switch (ConnectedDevices.Count)
            {
                case 1:
                    UnlockForSwitch();
                    break;
                case 2:
                    UnlockForDoubleSwitch();
                    break;
                default:
                    UnlockForSocket();
                    break;
            }
        }
    }

    private void EstablishCableSpotsStatus()
    {
        ConnectorState state;

        // No spot or no linked part gives NotConnected; a linked part gives Working only when it
        // is correctly assembled.
        if (currentSpot != null && currentSpot.LinkedAssemblable != null)
        {
            if (currentSpot.LinkedAssemblable.CorrectlyAssembled)
            {
                state = ConnectorState.Working;
            }
            else
            {
                state = ConnectorState.NotWorking;
            }
        }
        else
        {
            state = ConnectorState.NotConnected;
        }

        SetConnectorSpotStatus(state);
    }

    private void SetConnectorSpotStatus(ConnectorState state)
    {
        foreach (SpotStateData currentSpot in stateSpots)
        {
            currentSpot.SetSpriteByState(state);
        }
    }

    public void ToggleAllDevices()
    {
        // Toggling waits for a correctly assembled part; each device flips its own turnedOn, so
        // devices already out of step stay that way.
        if (!CurrentSpot.LinkedAssemblable.CorrectlyAssembled)
        {
            return;
        }

        foreach (Device currentDevice in ConnectedDevices)
        {
            currentDevice.turnedOn = !currentDevice.turnedOn;
        }
    }

    public void ToggleSingleDeviceById(int deviceId)
    {
        if (!CurrentSpot.LinkedAssemblable.CorrectlyAssembled)
        {
            return;
        }
        
        // deviceId is an index into ConnectedDevices, so it must lie within 0..Count-1.
        ConnectedDevices[deviceId].turnedOn = !ConnectedDevices[deviceId].turnedOn;
    }

    public void UnlockForSocket()
    {
        ToggleAssemblingSpots(false, false, true);
        SetComponentsActivity(true, false, false);
    }

    public void UnlockForSwitch()
    {
        ToggleAssemblingSpots(true, false, false);
        SetComponentsActivity(false, true, false);

        if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("Cable_2"))
        {
            Singleton<GameplayTutorialController>.Instance.ShowSwitchConnectionTutorial_1();
        }
    }

    public void UnlockForDoubleSwitch()
    {
        ToggleAssemblingSpots(false, true, false);
        SetComponentsActivity(false, false, true);
    }

    private void DisableAssembling()
    {
        ToggleAssemblingSpots(false, false, false);
        SetConnectorSpotStatus(ConnectorState.NotConnected);
        // The field is cleared directly, so the setter's unsubscribe, power update and
        // availability check don't run here.
        fuseBoxCable = null;
    }

    private void ToggleAssemblingSpots(bool switchState, bool doubleSwitchState, bool socketState)
    {
        switchSpot.gameObject.SetActive(switchState);
        doubleSwitchSpot.gameObject.SetActive(doubleSwitchState);
        socketSpot.gameObject.SetActive(socketState);
        
        // The socket spot isn't made CurrentSpot here; ItemDependantAssemblingSpot sets it when
        // the player holds a matching item.
        if (switchState)
        {
            CurrentSpot = switchSpot;
        }

        if (doubleSwitchState)
        {
            CurrentSpot = doubleSwitchSpot;
        }

        if (socketState)
        {
            Debug.Log(socketSpot.name);
        }
    }

    public bool PassesVoltageToDevice(Device device)
    {
        if (ConnectedDevices.Contains(device))
        {
            // With a SwitchController anywhere under this box, voltage reaches a device only while
            // it is powered and turned on; without one, every connected device receives it.
            if (this.GetComponentInChildren<SwitchController>())
            {
                if (device.powered && device.turnedOn)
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
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    public bool SendsPower()
    {
        // The box reports power only while a cable exists and that cable's fuse is on.
        if (FuseBoxCable)
        {
            return FuseBoxCable.sourceFuse.IsOn;
        }
        else
        {
            Debug.LogWarning("Fusebox cable for " + gameObject.name + " is null, so no power detected");
            return false;
        }
    }

    public void SetComponentsActivity(bool outlets, bool singleSwitch, bool doubleSwitch)
    {
        // Unlocked fittings get a white icon on a green background; locked ones use white at 30%
        // opacity for both the icon and the background.
        singleOutletIcon.color = outlets ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        singleOutletBackground.color = outlets ? new Color(0.3f, 1f, 0.3f) : new Color(1f, 1f, 1f, 0.3f);
        doubleOutletIcon.color = outlets ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        doubleOutletBackground.color = outlets ? new Color(0.3f, 1f, 0.3f) : new Color(1f, 1f, 1f, 0.3f);
        singleSwitchIcon.color = singleSwitch ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        singleSwitchBackground.color = singleSwitch ? new Color(0.3f, 1f, 0.3f) : new Color(1f, 1f, 1f, 0.3f);
        doubleSwitchIcon.color = doubleSwitch ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        doubleSwitchBackground.color = doubleSwitch ? new Color(0.3f, 1f, 0.3f) : new Color(1f, 1f, 1f, 0.3f);
    }
}
