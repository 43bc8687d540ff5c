using UnityEngine;

/// <summary>
/// Represents a master cable in the cable management system.
/// Contains references to the fuse, device, or cable spot that it originates from,
/// allowing outer classes to retrieve and manage this information.
/// </summary>
public class WireMasterCable : MasterCable
{
    public enum CableOrigins
    {
        /// <summary>
        /// None means no valid origin was recognised when the cable was created.
        /// </summary>
        None,      // When the origins havent been set yet
        Fusebox,   // Cable was built from fusebox
        Device,    // Cable was built from electronic device connector
        Pattres,   // Cable was built from pattres box connector
        Inverter,  // Cable was built from inverter connector
        FuseboxOut // Cable was built from FuseboxOut object, like inverter pattres box
    } 
    
    [Header("Fuse cable references")]
    public Fuse sourceFuse;
    
    [Space]
    [Header("Cable spot references")]
    public CableSpot startingSpot;
    public CableSpot endingSpot;
    /// <summary>
    /// EndCable reads this value to decide which resources to release.
    /// </summary>
    public CableOrigins cableOrigins = CableOrigins.None;
}
