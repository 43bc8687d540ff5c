/*
 * Item asset subtype for materials, created from its own menu entry; it adds no fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Material Item")]
public class MaterialItem : Item
{

}
