/*
 * Using this item does nothing, whatever is hit.
 */
using UnityEngine;

public class SpringTerminalItem : UtilityItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit) { }
}
