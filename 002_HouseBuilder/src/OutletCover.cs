/*
 * Holdable outlet cover whose Use does nothing on any target.
 */
using UnityEngine;

public class OutletCover : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        
    }
}
