/*
 * Exercises the shop: tiles and purchases, trucks that deliver orders, a shop with no quest, and
 * the tutorial-gated shop. Each test builds the player rig, and Kit.Stock sets up a drill, bulbs
 * and 200 money. Kit.Shop builds the shop view, tile and truck prefabs and delivery points, and
 * Rig.Perform("Shop") toggles the view through its input action. Kit.Orders reads the shop
 * manager's private order queue, so tests can see what still waits for a truck. Timed waits
 * bracket each step, for example the truck is absent at 4.9 s and present at 5.1 s after the shop
 * closes.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void QuestShopShowsTilesAndBuyingChargesPlaysQueuesAndCountsTillMoneyIsShort()
    {
        Rig.Build();
        // With the gameplay tutorial passed, the shop opens straight away; the last test covers
        // the other case.
        TutorialManager.gameplayTutorialPassed = true;
        var (drill, bulb) = Kit.Stock();
        Quest quest = Kit.Quest(drill, bulb);
        SceneShopController shop = Kit.Shop();
        // With a quest set, the tools list shows the quest's items rather than the shop manager's.
        Assert.Same(quest.toolsItems, shop.shopItemsListViewTools.collection);
        // Only the purchase sound gets a clip, so the shared source playing can only come from a
        // purchase.
        AudioSource sound = Kit.Sound(Sound.ShopPurchase);
        // Read first, so the check below is the increase of 6 (one drill plus five bulbs) and not
        // an absolute count.
        int purchases = DependencyManager.statsManager.GetItemsPurchased();
        Rig.Perform("Shop");
        ShopItemTile[] tiles = Kit.Tiles(shop);
        // The bulb tile's buy-more label reads "Buy 5" from its purchaseMaxAmount of 5.
        Assert.Equal(new[] { "Drill", "Buy 1", "100", "Buy 5" }, new[] { "itemName", "buyOneLabel", "oneItemPrice" }.Select(f => Kit.Label(tiles[0], f)).Append(Kit.Label(tiles[1], "buyMoreLabel")));
        Assert.Same(drill.icon, EngineHost.Get<Image>(tiles[0], "itemIcon").sprite);
        // activeInHierarchy follows the BuyMore parent that Kit.Shop adds, so only the bulb tile,
        // which sells by five, shows the label.
        Assert.Equal(new[] { false, true }, tiles.Select(t => EngineHost.Get<TMP_Text>(t, "buyMoreLabel").gameObject.activeInHierarchy));

        tiles[0].BuyOne();
        Assert.True(sound.isPlaying);
        tiles[1].BuyMore();
        tiles[0].BuyOne();
        // 200 less 100 for the drill and 50 for five bulbs at 10 leaves 50, so the second drill at
        // 100 is refused and adds no order.
        Assert.Equal(50, Kit.Money);
        Assert.Equal(new[] { (drill, 1), (bulb, 5) }, Kit.Orders.Select(o => (o.item, o.count)));
        Assert.Equal(purchases + 6, DependencyManager.statsManager.GetItemsPurchased());
        Assert.Equal(new[] { "1", "5" }, tiles.Select(t => Kit.Label(t, "boughtCount")));
    }

    [Fact]
    public void ClosingTheShopSendsATruckWithAPickupAndABoxThatHornsAndLeavesOnceEmptied()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        // A using unit of 3 shows as the delivered drill's using value, and defaultUsingZero gives
        // the bulbs' box a using value of 0.
        var (drill, bulb) = Kit.Stock();
        (drill.usingUnit, bulb.defaultUsingZero) = (3, true);
        SceneShopController shop = Kit.Shop();
        AudioSource horn = Kit.Sound(Sound.CarHorn);
        Rig.Perform("Shop");
        Kit.Tiles(shop)[0].BuyOne();
        Kit.Tiles(shop)[1].BuyMore();
        // The second toggle closes the shop, which starts the delivery.
        Rig.Perform("Shop");
        EngineHost.RunSeconds(4.9f);
        Assert.Null(Object.FindObjectOfType<DeliveryTruck>());

        // The truck appears between 4.9 and 5.1 s after closing.
        EngineHost.RunSeconds(0.2f);
        DeliveryTruck truck = Object.FindObjectOfType<DeliveryTruck>();
        // The drill comes loose while the five bulbs come packed in one cardboard box.
        ItemObject pickup = truck.GetComponentsInChildren<ItemObject>().Single(o => o is not Cardboard);
        Cardboard box = truck.GetComponentInChildren<Cardboard>();
        Assert.Equal((3f, 5, 0f), (pickup.currentUsingValue, box.itemsCount, box.currentUsingValue));

        EngineHost.RunSeconds(4.1f);
        // After 9.2 s in all, the truck stands at the target point, x = 0, having left the spawn
        // point at x = 30 with a one-second point time.
        Assert.Equal(new Vector3(0, 1, 2.5f), truck.transform.position);
        Assert.True(horn.isPlaying);
        Rig.Interact(pickup);
        Rig.Interact(box);
        // The box's five bulbs land in the second slot as one stack.
        Assert.Equal((drill, bulb, 5), (Rig.Slots[0].CurrentItem, Rig.Slots[1].CurrentItem, Rig.Slots[1].Quantity));
        EngineHost.RunSeconds(7);
        // Unity's bool conversion of a destroyed object is false, so this checks that the truck
        // left and was destroyed once emptied.
        Assert.False(truck);
    }

    [Fact]
    public void ManagerShopSendsATruckForAsManyOrdersAsItHasSlotsAndTheNextForTheRest()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Kit.Stock();
        SceneShopController shop = Kit.Shop();
        // This test sets no quest, so the tools list shows the shop manager's own items.
        Assert.Same(DependencyManager.shopManager.toolsItems, shop.shopItemsListViewTools.collection);
        // 400 is enough for three drills at 100 each.
        DependencyManager.moneyManager.SetMoney(400);
        shop.shopView.Open();
        for (int i = 0; i < 3; i++) Kit.Tiles(shop)[0].BuyOne();
        shop.shopView.Close();
        EngineHost.RunSeconds(9.2f);
        DeliveryTruck first = Object.FindObjectOfType<DeliveryTruck>();
        ItemObject[] load = first.GetComponentsInChildren<ItemObject>();
        // The truck has two item slots, so it carries two of the three orders and one stays
        // queued.
        Assert.Equal(2, load.Length);
        Assert.Single(Kit.Orders);
        load[0].Interact();
        EngineHost.RunSeconds(10);
        // One item is still aboard, so the truck stays.
        Assert.True(first);
        load[1].Interact();
        EngineHost.RunSeconds(11);
        Assert.False(first);
        // Once the first truck is emptied and gone, the next truck brings the remaining order and
        // the queue empties.
        Assert.Single(Object.FindObjectOfType<DeliveryTruck>().GetComponentsInChildren<ItemObject>());
        Assert.Empty(Kit.Orders);
    }

    [Fact]
    public void TutorialShopOpensWithATutorialShownHidesBoughtTilesAndTheKitForcesDelivery()
    {
        Rig.Build();
        var (drill, bulb) = Kit.Stock();
        Kit.Quest(drill, bulb);
        SceneShopController shop = Kit.Shop();
        // No tiles exist before the tutorial shop is opened.
        Assert.Empty(Kit.Tiles(shop));
        TutorialManager tutorials = Kit.Tutorials(Kit.Tutorial<TipTutorial>("Shop_1"), Kit.Tutorial<TipTutorial>("Delivery"), Kit.Tutorial<FullScreenTutorial>("Intro_1"));
        Scenery.Make<GameplayTutorialController>("GameplayTutorial", null, ("tutorialShopItems1Tools", Kit.Items(drill)),
            ("tutorialShopItems1Materials", Kit.Items(bulb)));
        Rig.Perform("Shop");
        // Without the tutorial passed, the first toggle neither opens the view nor allows buying.
        Assert.False(shop.shopView.IsActive);
        Assert.False(DependencyManager.shopManager.BuyItem(drill));
        EngineHost.RunSeconds(2.1f);
        // After 2.1 s the intro is showing; paging past it leaves Shop_1 current.
        tutorials.fullScreenTutorialView.LoadNextPage();
        Assert.True(tutorials.IsCurrentTutorial("Shop_1"));

        Rig.Perform("Shop");
        ShopItemTile[] tiles = Kit.Tiles(shop);
        tiles[0].BuyOne();
        // A bought tutorial tile is hidden while the shop stays open until the last tutorial item
        // is bought.
        Assert.False(tiles[0].gameObject.activeSelf);
        Assert.True(shop.shopView.IsActive);
        tiles[1].BuyOne();
        Assert.False(shop.shopView.IsActive);
        Assert.True(tutorials.IsCurrentTutorial("Delivery"));

        EngineHost.RunSeconds(5.1f);
        // Both tutorial items arrive on one truck without the player closing the shop.
        Assert.Equal(2, Object.FindObjectOfType<DeliveryTruck>().GetComponentsInChildren<ItemObject>().Length);
    }
}

public static partial class Kit
{
    /// <summary>
    /// Reads the shop manager's private orders queue.
    /// </summary>
    public static Queue<ShopOrder> Orders => EngineHost.Get<Queue<ShopOrder>>(DependencyManager.shopManager, "orders");

    /// <summary>Money of 200; the manager sells a drill of 100 and bulbs of 10 by five.</summary>
    public static (Item drill, Item bulb) Stock()
    {
        Item drill = Rig.Item<DrillItem>("Item_Drill"), bulb = Bulb();
        (drill.price, drill.icon, bulb.price, bulb.purchaseMaxAmount) = (100, new Sprite(), 10, 5);
        drill.localDeliveryScale = bulb.localDeliveryScale = Vector3.one;
        (DependencyManager.shopManager.toolsItems, DependencyManager.shopManager.materialsItems) = (Items(drill), Items(bulb));
        DependencyManager.moneyManager.SetMoney(200);
        return (drill, bulb);
    }

    public static Quest Quest(Item tool, Item material)
    {
        // The quest is set as current, which the shop reads for its lists.
        Quest quest = QuestManager.currentQuest = ScriptableObject.CreateInstance<Quest>();
        (quest.toolsItems, quest.materialsItems) = (Items(tool), Items(material));
        return quest;
    }

    public static ShopItems Items(params Item[] items)
    {
        var list = ScriptableObject.CreateInstance<ShopItems>();
        list.elements = items.ToList();
        return list;
    }

    /// <summary>The scene's shop, its delivery points 2.5 m ahead and a two-slot truck.</summary>
    public static SceneShopController Shop()
    {
        ShopItemTile tile = Rig.Prefab<ShopItemTile>("ShopItemTile");
        // A BuyMore button is added under the tile and its label moved beneath it, so hiding the
        // button hides the label as well.
        var buyMore = new GameObject("BuyMore", typeof(RectTransform), typeof(Button)).transform;
        buyMore.SetParent(tile.transform, false);
        EngineHost.Get<TMP_Text>(tile, "buyMoreLabel").transform.SetParent(buyMore, false);
        var view = Scenery.Make<ShopCanvasOverlay>("ShopView", Rig.Prompts.transform.parent, ("toggleActionReference", Rig.Reference("Shop")));
        // The canvas starts disabled, so the shop begins closed.
        EngineHost.Get<Canvas>(view, "canvas").enabled = false;
        var truck = Rig.Prefab<DeliveryTruck>("DeliveryTruck", ("pointReachingTime", 1f), ("cardboardPrefab", Rig.Prefab<Cardboard>("Cardboard")));
        // Two slots cap each truck at two items, which the no-quest shop test relies on.
        EngineHost.Set(truck, "itemSlots", new List<Transform> { Scenery.Make<Transform>("Slot", truck.transform), Scenery.Make<Transform>("Slot", truck.transform) });
        EngineHost.Get<List<Transform>>(truck, "itemSlots")[0].localPosition = Vector3.left;
        EngineHost.Set(DependencyManager.shopManager, "deliveryTruckPrefab", truck);
        var shop = Scenery.Make<SceneShopController>("SceneShop", null, ("shopView", view), ("shopItemsListViewTools", List("Tools")),
            ("shopItemsListViewMaterials", List("Materials")), ("shopItemsListViewDevices", List("Devices")));
        // Spawn, target and departure lie on one line at y 1 and z 2.5, at x 30, 0 and -30.
        foreach (var (point, x) in new[] { ("deliverySpawnPoint", 30f), ("deliveryTargetPoint", 0f), ("deliveryDeparturePoint", -30f) })
            EngineHost.Get<Transform>(shop, point).position = new Vector3(x, 1, 2.5f);
        EngineHost.RunFrames(1);
        return shop;
        // A local function may follow the return; each list uses the tile prefab built above.
        ShopItemsListView List(string name) => Scenery.Make<ShopItemsListView>(name, view.transform, ("viewPrefab", tile));
    }

    /// <summary>
    /// Lists are read as tools, materials, then devices, so with Stock's items index 0 is the drill
    /// and index 1 the bulb.
    /// </summary>
    public static ShopItemTile[] Tiles(SceneShopController shop) => new[] { shop.shopItemsListViewTools, shop.shopItemsListViewMaterials,
        shop.shopItemsListViewDevices }.SelectMany(l => l.GetComponentsInChildren<ShopItemTile>()).ToArray();

    public static string Label(Component view, string field) => EngineHost.Get<TMP_Text>(view, field).text;

    /// <summary>Gives only this sound a clip.</summary>
    public static AudioSource Sound(Sound sound)
    {
        // The sound is registered in the audio manager's clip list; the shared source is returned
        // so callers can check isPlaying.
        EngineHost.Get<List<SoundClip>>(DependencyManager.audioManager, "soundClips").Add(new SoundClip { type = sound, clip = EngineHost.CreateAudioClip("", 1) });
        return EngineHost.Get<AudioSource>(DependencyManager.audioManager, "soundSource");
    }
}
