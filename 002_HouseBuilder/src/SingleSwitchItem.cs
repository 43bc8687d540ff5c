/*
 * Holdable single switch; its Use performs no action on any target.
 */
using UnityEngine;

public class SingleSwitchItem : UtilityItem
{
 
    public override void Use(IToolAction action, RaycastHit hit)
    {
    }
}
