/// <summary>
/// A list view that shows ShopItems, with one ShopItemTile per Item.
/// </summary>
public class ShopItemsListView : ListView<ShopItemTile, Item, ShopItems>
{
}
