/*
 * A shop tile bound to one Item. SetViewData fills the name, icon, price and buy labels and routes
 * onItemBought to the scene shop controller. BuyOne and BuyMore ask the shop manager to buy and,
 * on success, raise a counter that resets whenever the tile is enabled. Only BuyOne notifies the
 * controller and can hide the tile.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopItemTile : View<Item>
{
    [SerializeField]
    private TMP_Text itemName;
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private TMP_Text buyOneLabel;
    [SerializeField]
    private TMP_Text buyMoreLabel;
    [SerializeField]
    private TMP_Text oneItemPrice;

    [Space]
    [SerializeField]
    private TMP_Text boughtCount;
    private int boughtCountValue;

    [Space]
    public UnityEvent<Item> onItemBought = new UnityEvent<Item>();

    private void OnEnable()
    {
        // Resets on every enable, so a reopened or reshown tile starts counting from zero.
        boughtCountValue = 0;
        boughtCount.text = "";
    }

    public override void SetViewData(Item data)
    {
        base.SetViewData(data);

        itemName.text = DependencyManager.translationManager.GetTranslationForKey(data.name);
        itemIcon.sprite = data.icon;
        buyOneLabel.text = DependencyManager.translationManager.GetTranslationForKeyWithParameter("BuyX", "1");
        oneItemPrice.text = data.price.ToString();

        // The buy-more button shows only for stackable items while multi purchases are allowed;
        // the label is still filled for stackable items even while it is hidden.
        buyMoreLabel.transform.parent.gameObject.SetActive(data.stackable && DependencyManager.shopManager.allowMultiPurchases);
        if (data.stackable)
        {
            buyMoreLabel.text = DependencyManager.translationManager.GetTranslationForKeyWithParameter("BuyX", data.purchaseMaxAmount.ToString());
        }

        // Clearing first keeps a reused tile down to a single listener.
        onItemBought.RemoveAllListeners();
        onItemBought.AddListener(SceneShopController.Instance.OnItemBought);
    }

    public void BuyOne()
    {
        if (!DependencyManager.shopManager.BuyItem(Model, 1))
        {
            return;
        }

        if (DependencyManager.shopManager.hideItemAfterPurchasing)
        {
            // Because the tile is deactivated here, the next OnEnable resets its counter to 0.
            gameObject.SetActive(false);
        }

        boughtCountValue++;
        boughtCount.text = boughtCountValue.ToString();

        onItemBought.Invoke(Model);
    }

    public void BuyMore()
    {
        if (DependencyManager.shopManager.BuyItem(Model, Model.purchaseMaxAmount))
        {
            // With a purchaseMaxAmount of 10 and a count of 3, the counter becomes 13; the
            // controller is not told about this purchase.
            boughtCountValue += Model.purchaseMaxAmount;
            boughtCount.text = boughtCountValue.ToString();
        }
    }
}
