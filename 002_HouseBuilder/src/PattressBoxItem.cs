/*
 * Holdable pattress box; its Use leaves every target unchanged.
 */
using UnityEngine;

public class PattressBoxItem : UtilityItem
{
    
    
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
       
    }
}
