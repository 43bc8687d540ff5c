/*
 * Holdable outlet item; using it on any target has no effect.
 */
using UnityEngine;

public class OutletItem : UtilityItem
{
    
    
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        
    }
}
