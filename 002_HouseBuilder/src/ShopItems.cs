/*
 * An asset type that holds Shop Items and can be created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Shop/Shop Items")]
public class ShopItems : Collection<Item>
{
}
