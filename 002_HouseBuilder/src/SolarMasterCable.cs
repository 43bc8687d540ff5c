/*
 * Master cable that records the spots where it starts and ends, and what kind of object it started
 * from.
 */
using UnityEngine;

public class SolarMasterCable : MasterCable
{
    [Space]
    [Header("Cable spot references")]

    public SolarCableSpot startingSpot;
    public SolarCableSpot endingSpot;

    public SolarCableOrigins cableOrigins;

    public enum SolarCableOrigins
    {
        None,
        Panel,
        Splitter,
        Conjuction,
        Energy,
        Inverter,

    }
}
