/*
 * Power source driven by a fuse: it subscribes to the fuse's PowerStateChanged in Start, forwards
 * each state to the base SetPowerState, and unsubscribes on destroy.
 */
using HouseBuilder.Interactions;
using System.Collections.Generic;
using UnityEngine;

public class StaticPowerSource : DevicesPowerSource
{
    [SerializeField] public Fuse linkedFuse;
    [SerializeField] public List<BrokenWire> brokenWires;

    private void Start()
    {
        linkedFuse.PowerStateChanged += SetPowerState;
    }

    private void OnDestroy()
    {
        linkedFuse.PowerStateChanged -= SetPowerState;
    }

    protected override void SetPowerState(bool state)
    {
        base.SetPowerState(state);
    }
}
