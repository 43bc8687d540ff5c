/*
 * Inventory item asset, created from the Inventory/Device Item menu, that adds a power value.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Device Item")]
public class DeviceItem : Item
{
    [Space, Header("Power")]
    public float power;
}
