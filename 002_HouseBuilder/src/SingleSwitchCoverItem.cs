/*
 * Holdable single switch cover; its Use performs no action.
 */
using UnityEngine;

public class SingleSwitchCoverItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
    }
}
