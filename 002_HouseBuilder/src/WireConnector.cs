/*
 * A connector that records the wall channel element and cable spot it is attached to.
 */
using UnityEngine;

public class WireConnector : Connector
{
    [Header("Static installation references")]
    public ChannelElement attachedWallPoint;
    public CableSpot connectedCableSpot;
}
