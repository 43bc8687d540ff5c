/*
 * Use does nothing; this item has no action on any target.
 */
using UnityEngine;

public class DoubleOutletCoverItem : UtilityItem
{
    public override void Use(IToolAction action, RaycastHit hit)
    {
        
    }
}
