/*
 * Utility item whose Use ignores the target; all other behaviour comes from UtilityItem.
 */
using UnityEngine;

public class WireCutterItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {

    }
}
