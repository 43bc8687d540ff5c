/*
 * An inverter that lights its diode, and counts once toward a quest objective, after it is wired,
 * powered and switched on. Power comes from a linked fuse through its PowerStateChanged event, and
 * connected reads the cable assembling spot's assemblable. CheckIfAssemblingPossible first checks
 * the links to energy storage, then swaps the static parts for the assembling spot once every
 * solar and cable spot holds a connector. The switch flips turnedOn, which routes into
 * ToggleDevice.
 */
using System.Collections.Generic;
using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;

public class Inverter : Device
{
    [SerializeField]
    private Fuse linkedFuse;
    [SerializeField]
    private Diode diode;
    [SerializeField]
    private AssemblingSpot inverterCablesAssembling;
    [SerializeField]
    private GameObject staticPartsToDisable;

    private List<SolarCableSpot> solarSpots = new List<SolarCableSpot>();
    private List<CableSpot> cableSpots = new List<CableSpot>();

    /// <summary>
    /// Latches after the first successful turn-on, so both toggle paths increment the quest
    /// objective at most once for this inverter.
    /// </summary>
    private bool onceAssembled;

    private bool _turnedOn;
    public override bool turnedOn
    {
        get => _turnedOn;
        // The value is stored even when ToggleDevice returns early because the inverter is
        // unconnected or unpowered.
        set
        {
            _turnedOn = value;
            ToggleDevice(_turnedOn);
        }
    }
    /// <summary>
    /// False while nothing is linked to the spot or the linked assemblable is not correctly
    /// assembled.
    /// </summary>
    public override bool connected => inverterCablesAssembling.LinkedAssemblable != null && inverterCablesAssembling.LinkedAssemblable.CorrectlyAssembled;

    public Fuse LinkedFuse
    {
        get
        {
            return linkedFuse;
        }
        // Assigning a fuse moves the subscription from the previous fuse to it and takes its current
        // state; assigning null unsubscribes the previous fuse and clears it.
        set
        {
            if (value)
            {
                if (linkedFuse != null) linkedFuse.PowerStateChanged -= SetInverterPowerStatus;
                linkedFuse = value;
                linkedFuse.PowerStateChanged += SetInverterPowerStatus;
                SetInverterPowerStatus(linkedFuse.IsOn);
            }
            else
            {
                if (linkedFuse != null)
                {
                    linkedFuse.PowerStateChanged -= SetInverterPowerStatus;
                    linkedFuse = value;
                }
            }
        }
    }

    private void Start()
    {
        // Hidden until CheckIfAssemblingPossible finds every spot filled.
        inverterCablesAssembling.gameObject.SetActive(false);

        // Passing true includes inactive children, so spots that start disabled are still tracked.
        solarSpots = GetComponentsInChildren<SolarCableSpot>(true).ToList();
        cableSpots = GetComponentsInChildren<CableSpot>(true).ToList();
    }

    private void SetInverterPowerStatus(bool state)
    {
        powered = state;
    }

    public void CheckIfAssemblingPossible()
    {
        // Runs before the early returns, so storage links are checked even while some spots are
        // still empty.
        StorageCableConnectionCheck();
        foreach (SolarCableSpot solarSpot in solarSpots)
        {
            if (solarSpot.SolarConnector == null)
            {
                return;
            }
        }

        foreach (CableSpot cableSpot in cableSpots)
        {
            if (cableSpot.attachedConnector == null)
            {
                return;
            }
        }

        staticPartsToDisable.SetActive(false);
        inverterCablesAssembling.gameObject.SetActive(true);
    }

    private void StorageCableConnectionCheck()
    {
        // Counts solar spots whose master cable has an EnergyStorage at either end, checking the
        // ending spot first; at exactly the second such spot it marks that storage connected. With
        // three such spots the call happens on the second only; with one it never happens.
        int connected = 0;
        foreach (SolarCableSpot solarSpot in solarSpots)
        {
            if (solarSpot.SolarConnector == null)
            {
                continue;
            }

            // The cast expects every solar connector's master cable to be a SolarMasterCable.
            SolarMasterCable masterCable = (SolarMasterCable)solarSpot.SolarConnector.masterCable;

            if (masterCable.endingSpot.GetComponentInParent<EnergyStorage>())
            {
                connected++;
                if (connected == 2)
                {
                    masterCable.endingSpot.GetComponentInParent<EnergyStorage>().SetConnectedStatus();
                }
            }
            else if (masterCable.startingSpot.GetComponentInParent<EnergyStorage>())
            {
                connected++;
                if (connected == 2)
                {
                    masterCable.startingSpot.GetComponentInParent<EnergyStorage>().SetConnectedStatus();
                }
            }
        }
    }

    public override void ToggleDevice(bool state)
    {
        // Needs both wiring and power, so switching off also has no effect on an unpowered or
        // unconnected inverter.
        if (!connected || !powered)
        {
            return;
        }

        diode.ToggleDiodeState(state);

        if (state && !onceAssembled)
        {
            onceAssembled = true;
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarInverterCorrectConnection);
        }
    }

    /// <summary>
    /// Unlike ToggleDevice, it ignores powered, so the incoming state drives the diode directly
    /// once the inverter is wired.
    /// </summary>
    public override void ToggleDeviceOnPowerStateChange(bool state)
    {
        if (!connected)
        {
            return;
        }

        diode.ToggleDiodeState(state);

        if (state && !onceAssembled)
        {
            onceAssembled = true;
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarInverterCorrectConnection);
        }
    }
}
