using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    [Fact]
    public void ShopActionOpensTheTilesAndBuyingChargesPlaysQueuesAndCounts()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        var (drill, bulb) = Kit.Stock();
        SceneShopController shop = Kit.Shop();
        AudioSource sound = Kit.Sound(Sound.ShopPurchase);
        DependencyManager.moneyManager.SetMoney(1000);
        int purchases = DependencyManager.statsManager.GetItemsPurchased();

        EngineHost.PerformAction("Shop");
        EngineHost.RunFrames(1);
        Assert.True(shop.shopView.IsActive);
        Assert.False(Rig.Inventory.IsActive);
        ShopItemTile drillTile = Kit.Tile(shop.shopItemsListViewTools), bulbTile = Kit.Tile(shop.shopItemsListViewMaterials);
        Assert.Equal(new[] { "Drill", "Buy 1", "100" }, new[] { "itemName", "buyOneLabel", "oneItemPrice" }.Select(f => Kit.Label(drillTile, f)));
        Assert.Same(drill.icon, EngineHost.Get<Image>(drillTile, "itemIcon").sprite);
        Assert.False(EngineHost.Get<TMP_Text>(drillTile, "buyMoreLabel").gameObject.activeInHierarchy);
        Assert.True(EngineHost.Get<TMP_Text>(bulbTile, "buyMoreLabel").gameObject.activeInHierarchy);
        Assert.Equal("Buy 5", Kit.Label(bulbTile, "buyMoreLabel"));

        drillTile.BuyOne();
        Assert.True(sound.isPlaying);
        bulbTile.BuyMore();
        Assert.Equal(850, DependencyManager.moneyManager.Money);
        Assert.Equal(new[] { (drill, 1), (bulb, 5) }, Kit.Orders.Select(o => (o.item, o.count)));
        Assert.Equal(purchases + 6, DependencyManager.statsManager.GetItemsPurchased());
        Assert.Equal(("1", "5"), (Kit.Label(drillTile, "boughtCount"), Kit.Label(bulbTile, "boughtCount")));
    }

    [Fact]
    public void ClosingTheShopSendsATruckFiveSecondsLaterWithAPickupAndABoxThatHornsAndLeavesOnceEmptied()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        var (drill, bulb) = Kit.Stock();
        (drill.usingUnit, bulb.defaultUsingZero) = (3, true);
        SceneShopController shop = Kit.Shop();
        DependencyManager.moneyManager.SetMoney(1000);
        AudioSource horn = Kit.Sound(Sound.CarHorn);
        EngineHost.PerformAction("Shop");
        EngineHost.RunFrames(2);
        Kit.Tile(shop.shopItemsListViewTools).BuyOne();
        Kit.Tile(shop.shopItemsListViewMaterials).BuyMore();
        EngineHost.PerformAction("Shop");
        EngineHost.RunSeconds(4.9f);
        Assert.Null(Object.FindObjectOfType<DeliveryTruck>());

        EngineHost.RunSeconds(0.2f);
        DeliveryTruck truck = Object.FindObjectOfType<DeliveryTruck>();
        Assert.InRange(truck.transform.position.x, 20f, 30f);
        ItemObject pickup = truck.GetComponentsInChildren<ItemObject>().Single(o => o is not Cardboard);
        Cardboard box = truck.GetComponentInChildren<Cardboard>();
        Assert.Equal(3f, pickup.currentUsingValue);
        Assert.Equal((5, 0f), (box.itemsCount, box.currentUsingValue));
        Assert.Empty(Kit.Orders);

        EngineHost.RunSeconds(4.1f);
        Assert.Equal(new Vector3(0, 1, 2.5f), truck.transform.position);
        Assert.True(horn.isPlaying);
        Kit.Interact(pickup);
        Kit.Interact(box);
        Assert.Equal((drill, bulb, 5), (Rig.Slots[0].CurrentItem, Rig.Slots[1].CurrentItem, Rig.Slots[1].Quantity));
        EngineHost.RunSeconds(7);
        Assert.False(truck);
    }

    [Fact]
    public void ShopOpensInTheTutorialOnlyWithATutorialCurrentAndBuyingIsRefusedWhenClosedOrShort()
    {
        Rig.Build();
        var (drill, _) = Kit.Stock();
        SceneShopController shop = Kit.Shop();
        DependencyManager.moneyManager.SetMoney(150);
        EngineHost.PerformAction("Shop");
        EngineHost.RunFrames(2);
        Assert.False(shop.shopView.IsActive);
        Assert.False(DependencyManager.shopManager.BuyItem(drill));

        TutorialManager.currentTutorial = Kit.Tutorial<TipTutorial>("Shop_1");
        EngineHost.PerformAction("Shop");
        EngineHost.RunFrames(2);
        Assert.True(shop.shopView.IsActive);
        Kit.Tile(shop.shopItemsListViewTools).BuyOne();
        Kit.Tile(shop.shopItemsListViewTools).BuyOne();
        Assert.Equal(50, DependencyManager.moneyManager.Money);
        Assert.Single(Kit.Orders);
        Assert.Equal("1", Kit.Label(Kit.Tile(shop.shopItemsListViewTools), "boughtCount"));
    }

    [Fact]
    public void ListsFillFromTheQuestOnceTheTutorialIsPassedAndFromTheShopManagerOutsideAQuest()
    {
        Rig.Build();
        var (drill, bulb) = Kit.Stock();
        Quest quest = QuestManager.currentQuest = ScriptableObject.CreateInstance<Quest>();
        (quest.toolsItems, quest.materialsItems, quest.devicesItems) = (Kit.Items(bulb), Kit.Items(), Kit.Items(drill));
        foreach (bool passed in new[] { false, true })
        {
            TutorialManager.gameplayTutorialPassed = passed;
            SceneShopController shop = Kit.Shop();
            Assert.Equal(passed ? quest.toolsItems : null, shop.shopItemsListViewTools.collection);
            Assert.Equal(passed ? new[] { bulb, drill } : new Item[0], Kit.Tiles(shop).Select(t => t.Model));
            Object.Destroy(shop.gameObject);
        }
        QuestManager.currentQuest = null;
        Assert.Equal(new[] { drill, bulb }, Kit.Tiles(Kit.Shop()).Select(t => t.Model));
    }

    [Fact]
    public void TheTruckTakesAsManyOrdersAsItHasSlotsTheNextComesForTheRestAndASceneLoadDropsThem()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        var (drill, _) = Kit.Stock();
        SceneShopController shop = Kit.Shop();
        DependencyManager.moneyManager.SetMoney(1000);
        shop.shopView.Open();
        for (int i = 0; i < 3; i++) Kit.Tile(shop.shopItemsListViewTools).BuyOne();
        shop.shopView.Close();
        EngineHost.RunSeconds(9.2f);
        DeliveryTruck first = Object.FindObjectOfType<DeliveryTruck>();
        Assert.Equal(2, first.GetComponentsInChildren<ItemObject>().Length);
        Assert.Single(Kit.Orders);
        first.GetComponentsInChildren<ItemObject>()[0].Interact();
        EngineHost.RunSeconds(10);
        Assert.True(first);
        first.GetComponentsInChildren<ItemObject>()[0].Interact();
        EngineHost.RunSeconds(11);
        Assert.False(first);
        Assert.Single(Object.FindObjectOfType<DeliveryTruck>().GetComponentsInChildren<ItemObject>());
        Assert.Empty(Kit.Orders);

        shop.shopView.Open();
        Kit.Tile(shop.shopItemsListViewTools).BuyOne();
        shop.shopView.Close();
        DependencyManager.sceneLoader.LoadScene(Scene.TestHouse, false);
        EngineHost.RunSeconds(6);
        Assert.Null(Object.FindObjectOfType<DeliveryTruck>());
        Assert.Empty(Kit.Orders);
    }

    [Fact]
    public void InTheTutorialKitABoughtTileHidesAndTheWholeKitClosesTheShopAndForcesTheDelivery()
    {
        Rig.Build();
        var (drill, bulb) = Kit.Stock();
        SceneShopController shop = Kit.Shop();
        DependencyManager.moneyManager.SetMoney(1000);
        TutorialManager tutorials = Kit.Tutorials(Kit.Tutorial<FullScreenTutorial>("Intro_1"), Kit.Tutorial<TipTutorial>("Shop_1"),
            Kit.Tutorial<TipTutorial>("Delivery"), Kit.Tutorial<TipTutorial>("EletricBoxTutorial"));
        var tutorial = Scenery.Make<GameplayTutorialController>("GameplayTutorial", null, ("tutorialShopItems1Tools", Kit.Items(drill)),
            ("tutorialShopItems1Materials", Kit.Items(bulb)));
        EngineHost.RunSeconds(2.1f);
        tutorials.fullScreenTutorialView.LoadNextPage();
        Assert.True(tutorials.IsCurrentTutorial("Shop_1"));

        EngineHost.PerformAction("Shop");
        EngineHost.RunFrames(2);
        List<ShopItemTile> tiles = Kit.Tiles(shop).ToList();
        Assert.All(tiles, t => Assert.False(EngineHost.Get<TMP_Text>(t, "buyMoreLabel").gameObject.activeInHierarchy));
        tiles[0].BuyOne();
        Assert.False(tiles[0].gameObject.activeSelf);
        Assert.True(shop.shopView.IsActive);
        tiles[1].BuyOne();
        Assert.False(shop.shopView.IsActive);
        Assert.True(tutorials.IsCurrentTutorial("Delivery"));

        EngineHost.RunSeconds(9.2f);
        foreach (ItemObject pickup in Object.FindObjectOfType<DeliveryTruck>().GetComponentsInChildren<ItemObject>()) Kit.Interact(pickup);
        EngineHost.RunSeconds(6);
        Assert.Null(Object.FindObjectOfType<DeliveryTruck>());
        Assert.True(tutorials.IsCurrentTutorial("EletricBoxTutorial"));
        Assert.True(tutorial.electricBoxTutorialPreview.activeSelf);
    }
}

public static partial class Kit
{
    public static Queue<ShopOrder> Orders => EngineHost.Get<Queue<ShopOrder>>(DependencyManager.shopManager, "orders");

    /// <summary>The shop manager's stock: a drill of 100 among the tools, bulbs of 10 sold by five among the materials.</summary>
    public static (Item drill, Item bulb) Stock()
    {
        Item drill = Rig.Item<DrillItem>("Item_Drill"), bulb = Rig.Item<BulbItem>("Item_Bulb");
        (drill.price, drill.icon, bulb.price, bulb.stackable, bulb.purchaseMaxAmount) = (100, new Sprite { name = "DrillIcon" }, 10, true, 5);
        foreach (Item item in new[] { drill, bulb }) item.localDeliveryScale = Vector3.one;
        (DependencyManager.shopManager.toolsItems, DependencyManager.shopManager.materialsItems) = (Items(drill), Items(bulb));
        return (drill, bulb);
    }

    public static ShopItems Items(params Item[] items)
    {
        var list = ScriptableObject.CreateInstance<ShopItems>();
        list.elements = items.ToList();
        return list;
    }

    /// <summary>The house scene's shop: its overlay on the Shop action, three lists of tiles, the delivery
    /// points (the truck stops 3 m in front of the player) and the manager's two-slot truck prefab.</summary>
    public static SceneShopController Shop()
    {
        Transform hud = Rig.Prompts.transform.parent;
        ShopItemTile tile = Rig.Prefab<ShopItemTile>("ShopItemTile");
        var buyMore = new GameObject("BuyMore", typeof(RectTransform), typeof(Button)).transform;
        buyMore.SetParent(tile.transform, false);
        EngineHost.Get<TMP_Text>(tile, "buyMoreLabel").transform.SetParent(buyMore, false);
        var view = Scenery.Make<ShopCanvasOverlay>("ShopView", hud, ("toggleActionReference", Rig.Reference("Shop")));
        EngineHost.Get<Canvas>(view, "canvas").enabled = false;
        ShopItemsListView List(string name) => Scenery.Make<ShopItemsListView>(name, view.transform, ("viewPrefab", tile));

        var truck = Rig.Prefab<DeliveryTruck>("DeliveryTruck", ("pointReachingTime", 1f), ("cardboardPrefab", Rig.Prefab<Cardboard>("Cardboard")));
        Transform Slot(float x) { Transform slot = Scenery.Make<Transform>("Slot", truck.transform); slot.localPosition = new Vector3(x, 0, 0); return slot; }
        EngineHost.Set(truck, "itemSlots", new List<Transform> { Slot(-0.5f), Slot(0.5f) });
        EngineHost.Set(DependencyManager.shopManager, "deliveryTruckPrefab", truck);
        var shop = Scenery.Make<SceneShopController>("SceneShop", null, ("shopItemsListViewTools", List("Tools")),
            ("shopItemsListViewMaterials", List("Materials")), ("shopItemsListViewDevices", List("Devices")), ("shopView", view));
        foreach (var (point, x) in new[] { ("deliverySpawnPoint", 30f), ("deliveryTargetPoint", 0f), ("deliveryDeparturePoint", -30f) })
            EngineHost.Get<Transform>(shop, point).position = new Vector3(x, 1, 2.5f);
        EngineHost.RunFrames(1);
        return shop;
    }

    public static IEnumerable<ShopItemTile> Tiles(SceneShopController shop) => new[] { shop.shopItemsListViewTools, shop.shopItemsListViewMaterials,
        shop.shopItemsListViewDevices }.SelectMany(l => l.GetComponentsInChildren<ShopItemTile>());

    public static ShopItemTile Tile(ShopItemsListView list, int index = 0) => list.GetComponentsInChildren<ShopItemTile>()[index];

    public static string Label(Component view, string field) => EngineHost.Get<TMP_Text>(view, field).text;

    /// <summary>Gives the sound a clip, the only one the audio manager knows; returns the source that plays it.</summary>
    public static AudioSource Sound(Sound sound)
    {
        EngineHost.Get<List<SoundClip>>(DependencyManager.audioManager, "soundClips").Add(new SoundClip { type = sound, clip = EngineHost.CreateAudioClip(sound.ToString(), 1) });
        return EngineHost.Get<AudioSource>(DependencyManager.audioManager, "soundSource");
    }
}
