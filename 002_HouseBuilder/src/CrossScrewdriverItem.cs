/*
 * Use does nothing; this item has no action on any target.
 */
using UnityEngine;

public class CrossScrewdriverItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {

    }
}
