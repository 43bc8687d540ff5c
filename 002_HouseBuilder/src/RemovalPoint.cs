/*
 * Removable marker tied to one cable segment, removable by default; Remove calls that segment's
 * RemoveCable.
 */
using UnityEngine;

public abstract class RemovalPoint<TConnector> : MonoBehaviour, IRemovable where TConnector : Connector
{
    public ConnectibleCable<TConnector> cable;

    public virtual bool CanBeRemoved()
    {
        return true;
    }

    public void Remove()
    {
        cable.RemoveCable();
    }
}
