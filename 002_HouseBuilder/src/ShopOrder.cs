/// <summary>
/// A single purchase: the item and how many units it covers.
/// </summary>
public class ShopOrder
{
    public Item item;
    public int count;

    public ShopOrder(Item item, int count)
    {
        this.item = item;
        this.count = count;
    }
}
