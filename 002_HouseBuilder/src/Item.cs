/*
 * Inventory item definition asset. It holds display data, the prefabs for the dropped and held
 * forms, shop limits, usage-unit settings, and the transforms used when the item is held or
 * delivered.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Item")]
public class Item : ScriptableObject
{
    public string id;
    
    public string name;
    public string description;
    public Sprite icon;
    public ItemObject pickupItemPrefab;
    public UtilityItem holdingItemPrefab;
    [Space]
    public Tutorial tutorial;

    [Space]
    public int price;
    public float weight;
    public int purchaseMaxAmount;
    public bool stackable; 
    [Space]
    public bool useUsingUnit; 
    /// <summary>
    /// Full capacity of a usable item. The paint roller and putty knife refill currentUsingValue to
    /// exactly this value from a bucket.
    /// </summary>
    public float usingUnit; 
    public bool defaultUsingZero = false;
    public bool removeWhenUsed;
    [Space]
    [Header("Holding Transform")]
    public WayOfHolding wayOfHolding;
    public Vector3 localHoldingPosition;
    public Vector3 localHoldingRotation;
    public Vector3 localHoldingScale;
    [Space]
    [Header("Delivery Transform")] 
    public Vector3 localDeliveryPosition;
    public Vector3 localDeliveryRotation;
    public Vector3 localDeliveryScale;
    [Space]
    public bool disablesWallPoints;
}
