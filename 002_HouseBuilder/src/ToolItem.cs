/*
 * Asset type for tools, created from the Inventory/Tool Item menu; it adds nothing to Item.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Tool Item")]
public class ToolItem : Item
{
}
