using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest
{
    [Fact]
    public void HoldingUseTwoSecondsUnscrewsABulbWithTheHandsAndScrewsItBackWithTheBulb()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Item bulbItem = Rig.Item<BulbItem>("Item_Bulb", ("draggingUsage", true), ("useInterval", 0.1f));
        var spot = Kit.Target<BulbSingleSpot>(new Vector3(0, 2.2f, 1), 0.2f);
        var light = new GameObject("Light", typeof(Light));
        light.SetActive(false);
        spot.bulb = Scenery.Make<Bulb>("Bulb", spot.transform, ("light", light.GetComponent<Light>()), ("bulbItem", bulbItem));
        spot.BulbInserted = true;
        var circle = EngineHost.Get<UnityEngine.UI.Image>(DependencyManager.actionProgressManager, "progressCircle");

        Rig.Aim(spot);
        Assert.Equal("Hold LMB to unscrew the bulb", Rig.PromptText("action"));
        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(1.2f);
        Assert.InRange(circle.fillAmount, 0.4f, 0.6f);
        Assert.True(spot.BulbInserted);
        EngineHost.RunSeconds(1.2f);
        Assert.False(spot.BulbInserted);
        Assert.Equal(0, circle.fillAmount);
        EngineHost.ReleaseAction("Use");
        EngineHost.RunSeconds(1.4f);
        Assert.Same(bulbItem, Rig.Slots[0].CurrentItem);

        Rig.Hold(bulbItem);
        Kit.Use(2.4f);
        Assert.True(spot.BulbInserted);
        Assert.Null(Rig.Slots[0].CurrentItem);
    }

    [Fact]
    public void DrillCutsAChannelFacingTheWallCeilingOrFloorItHitsAndHoldingTKeepsTheLine()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Kit.Target<Wall>(new Vector3(0, 1.6f, 1.6f), 0.4f);
        Kit.Target<Ceiling>(new Vector3(0, 3, 0.5f), 0.4f);
        Rig.Floor.gameObject.AddComponent<Floor>();
        Rig.Hold<DrillItem>("Item_Drill", ("channelElementPrefab", Kit.Channel().gameObject));
        var cases = new[] { (new Vector3(0, 1.6f, 1.4f), ChannelPlace.Wall, Vector3.back), (new Vector3(0, 2.8f, 0.5f), ChannelPlace.Ceiling, Vector3.down),
            (new Vector3(0, 0, 1), ChannelPlace.Floor, Vector3.up) };
        foreach (var (point, place, normal) in cases)
        {
            Rig.Aim(point);
            Kit.Use();
            ChannelElement channel = Object.FindObjectsOfType<ChannelElement>().Last();
            Assert.Equal(place, channel.channelPlace);
            Kit.Near(normal, channel.transform.forward);
            Kit.Near(point + normal * 0.01f, channel.transform.position);
        }
        EngineHost.HoldKey(KeyCode.T);
        foreach (var point in new[] { new Vector3(0.3f, 0, 1), new Vector3(0.6f, 0, 1.3f) })
        {
            Rig.Aim(point);
            Kit.Use();
        }
        Kit.Near(new Vector3(0.6f, 0.01f, 1), Object.FindObjectsOfType<ChannelElement>().Last().transform.position);
    }

    [Fact]
    public void BeforeTheTutorialIsPassedTheDrillCutsOnlyAtTheTutorialPreviews()
    {
        Rig.Build();
        var wall = Kit.Target<Wall>(new Vector3(0, 1.6f, 1.6f), 0.4f);
        var preview = Kit.Target<ChannelTutorialPreview>(new Vector3(0.5f, 1.6f, 1.3f), 0.2f);
        var tutorial = Scenery.Make<GameplayTutorialController>("GameplayTutorial", null, ("channelTutorialPreviews", new System.Collections.Generic.List<ChannelTutorialPreview> { preview }));
        Rig.Hold<DrillItem>("Item_Drill", ("channelElementPrefab", Kit.Channel().gameObject));
        Rig.Aim(wall);
        Kit.Use();
        Assert.Empty(Object.FindObjectsOfType<ChannelElement>());
        Rig.Aim(preview);
        Kit.Use();
        Assert.False(preview.gameObject.activeSelf);
        Assert.Equal(preview.transform.position + new Vector3(0.001f, 0, 0), Assert.Single(tutorial.channelTutorialElements).transform.position);
    }

    [Fact]
    public void HoleSawHeldThreeSecondsOnAWallCutsAHoleFacingOut()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Kit.Target<Wall>(new Vector3(0, 1.6f, 1.6f), 0.4f);
        Rig.Hold<HoleSawItem>("Item_HoleSaw", ("holeElementPrefab", Rig.Prefab<Transform>("Hole").gameObject), ("draggingUsage", true), ("useInterval", 0.1f));
        Rig.Aim(new Vector3(0, 1.6f, 1.4f));
        Kit.Use(2.5f);
        Assert.Null(GameObject.Find("Hole(Clone)"));
        Kit.Use(3.8f);
        Transform hole = GameObject.Find("Hole(Clone)").transform;
        Kit.Near(new Vector3(0, 1.6f, 1.39f), hole.position);
        Kit.Near(Vector3.back, hole.forward);
    }

    [Fact]
    public void HammerKnocksOffAnAluminiumConnectionButACableOnlyThroughItsChannel()
    {
        Rig.Build();
        Quest quest = QuestManager.currentQuest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = new() { new QuestObjective { objectiveType = QuestObjectiveType.AluminumElementsRemoving, requiredAmount = 0 } };
        Scenery.Make<QuestProgressBar>("QuestProgressBar", Rig.Prompts.transform.parent, ("objectiveEntryPrefab", Rig.Prefab<QuestObjectiveEntry>("ObjectiveEntry")));
        var aluminium = Scenery.Make<AluminumCablesController>("AluminumCables", null, ("cableRemovingParticleEffect", Rig.Prefab<Transform>("Sparks").gameObject));
        bool allGone = false;
        aluminium.onAllCablesDestroyed.AddListener(() => allGone = true);
        var outlet = Kit.Target<AluminumElementAction>(new Vector3(0, 1.6f, 1.2f), 0.2f);
        outlet.elementType = AluminumElementType.Outlet;
        var cable = Kit.Target<AluminumElementAction>(new Vector3(0.5f, 1.6f, 1.2f), 0.2f);
        Rig.Hold<HammerItem>("Item_Hammer");
        Assert.Equal(2, quest.objectives[0].requiredAmount);

        Rig.Aim(cable);
        Kit.Use();
        Rig.Aim(outlet);
        Kit.Use();
        Assert.True(cable);
        Assert.False(outlet);
        Assert.Equal(1, quest.objectives[0].currentAmount);
        Assert.NotNull(GameObject.Find("AluminumElementAction(Clone)").GetComponent<Rigidbody>());
        Kit.Target<ChannelElement>(new Vector3(0.5f, 1.6f, 1.05f), 0.1f);
        Rig.Aim(cable);
        Kit.Use();
        Assert.False(cable);
        Assert.True(allGone);
    }

    [Fact]
    public void ShovelDigsTheTerrainUnderTheAimAndGrowsTheDirtStack()
    {
        Rig.Build();
        Rig.Floor.enabled = false;
        var data = new TerrainData { heightmapResolution = 65, alphamapResolution = 64, size = new Vector3(20, 10, 20),
            terrainLayers = Enumerable.Range(0, 4).Select(_ => new TerrainLayer()).ToArray() };
        var flat = new float[65, 65];
        foreach (int k in Enumerable.Range(0, 65 * 65)) flat[k / 65, k % 65] = 0.1f;
        data.SetHeights(0, 0, flat);
        var ground = Rig.Solid<TerrainAction>("Terrain", new Vector3(-10, -1, -10), Rig.ToolTarget);
        ground.GetComponent<BoxCollider>().enabled = false;
        ground.gameObject.AddComponent<TerrainCollider>().terrainData = data;
        var dirt = Scenery.Make<DirtStack>("DirtStack");
        dirt.gameObject.SetActive(false);
        var digging = Scenery.Make<DiggingController>("Digging", null, ("terrain", ground.gameObject.AddComponent<Terrain>()), ("originalTerrainData", data),
            ("terrainCollider", ground.GetComponent<TerrainCollider>()), ("dirtStack", dirt));
        Rig.Hold<ShovelItem>("Item_Shovel", ("draggingUsage", true), ("useInterval", 0.1f));

        Rig.Aim(new Vector3(0, 0, 1.2f));
        Assert.Equal("Press LMB to dig", Rig.PromptText("action"));
        Kit.Use(1);
        Assert.InRange(digging.terrainData.GetHeights(32, 36, 1, 1)[0, 0], 0.09f, 0.0999f);
        Assert.Equal(0.1f, data.GetHeights(32, 36, 1, 1)[0, 0]);
        Assert.True(dirt.gameObject.activeSelf);
        Assert.True(dirt.transform.localScale.x > 0.1f);
    }

    [Fact]
    public void BucketItemsPlaceTheirBucketWithItsFillOnTheFloorOnlyWhereThePreviewIsFree()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Floor.gameObject.AddComponent<Floor>();
        Rig.Solid<BoxCollider>("Crate", new Vector3(0.2f, 0.2f, 1.1f), 0, Vector3.one * 0.2f);
        Place<JointCompoundBucketItem, JointCompoundBucket>(-0.5f);
        Place<PaintBucketItem, PaintBucket>(0);
        Place<CementMortarBucketItem, CementMortarBucket>(0.5f);

        void Place<TItem, TBucket>(float x) where TItem : UtilityItem where TBucket : ItemObject
        {
            var preview = Rig.Prefab<BoxCollider>("Preview");
            (preview.size, preview.gameObject.layer) = (Vector3.one * 0.3f, Rig.PlayerIgnore);
            UtilityItem held = Rig.Hold(Rig.Item<TItem>(typeof(TBucket).Name, ("bucketPrefab", Kit.Bucket<TBucket>(4)), ("bucketPreviewPrefab", preview.gameObject),
                ("insideCollidersCount", 1), ("localOffset", new Vector3(0, 0.2f, 0))), 3);
            Rig.Aim(new Vector3(0, 0, 1.1f));
            Kit.Use();
            Assert.True(held);
            Rig.Aim(new Vector3(x, 0, 0.8f));
            Kit.Use();
            TBucket placed = Object.FindObjectOfType<TBucket>();
            Kit.Near(new Vector3(x, 0.2f, 0.8f), placed.transform.position);
            Assert.Equal(3f, placed.currentUsingValue);
            Assert.Null(Rig.Slots[0].CurrentItem);
        }
    }

    [Fact]
    public void KnifeRollerAndTrowelTakeFromTheirBucketAndCoverAChannel()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        var layer = Rig.Prefab<MeshRenderer>("Layer").gameObject;
        Material material = EngineHost.CreateMaterial("Plaster");
        Scenery.Make<ChannelsController>("Channels", null, ("jointCompoundLayerPrefab", layer), ("paintLayerPrefab", layer), ("brushMaterials", new System.Collections.Generic.List<Material> { material }),
            ("transparentMaterial", material), ("jointCompoundMaterial", material), ("paintMaterial", material));
        ChannelElement wall = Kit.Target<ChannelElement>(new Vector3(-0.4f, 1.6f, 1.2f), 0.1f), floor = Kit.Target<ChannelElement>(new Vector3(0.4f, 0.05f, 1), 0.1f);
        floor.SetChannelPlace(ChannelPlace.Floor);
        foreach (ChannelElement channel in new[] { wall, floor })
        {
            channel.gameObject.AddComponent<MeshFilter>();
            channel.gameObject.AddComponent<MeshRenderer>();
        }
        Cover<PuttyKnifeItem, JointCompoundBucket>(wall, ChannelType.JointCompound, "joint compound");
        Cover<PaintRollerItem, PaintBucket>(wall, ChannelType.Paint, "paint");
        Cover<TrowelItem, CementMortarBucket>(floor, ChannelType.CementMortar, "cement mortar");

        void Cover<TTool, TBucket>(ChannelElement channel, ChannelType covered, string material) where TTool : UtilityItem where TBucket : ItemObject
        {
            TBucket bucket = Object.Instantiate(Kit.Bucket<TBucket>(3), new Vector3(0, 0.15f, 0.9f), Quaternion.identity);
            bucket.transform.SetParent(null);
            Item tool = Rig.Item<TTool>(typeof(TTool).Name);
            (tool.useUsingUnit, tool.usingUnit) = (true, 2);
            Rig.Hold(tool);
            Rig.Aim(bucket);
            Assert.Equal("Press LMB to take " + material, Rig.PromptText("action"));
            Kit.Use();
            Assert.Equal((2f, 2f), (bucket.currentUsingValue, Rig.Slots[0].usingValue));
            Rig.Aim(channel);
            Kit.Use();
            Assert.Equal(covered, channel.ChannelType);
            Assert.Equal(1f, Rig.Inventory.SpawnedItem.currentUsingValue);
            Object.Destroy(bucket.gameObject);
            Rig.Inventory.ClearInventory();
        }
    }
}

public static partial class Kit
{
    /// <summary>A tool target of that size on the ToolTarget layer.</summary>
    public static T Target<T>(Vector3 position, float size) where T : Component => Rig.Solid<T>(typeof(T).Name, position, Rig.ToolTarget, Vector3.one * size);

    /// <summary>A channel prefab as the drill cuts it: mesh, renderer and collider on the ToolTarget layer.</summary>
    public static ChannelElement Channel()
    {
        ChannelElement channel = Rig.Prefab<ChannelElement>("ChannelElement");
        channel.gameObject.AddComponent<MeshFilter>();
        channel.gameObject.AddComponent<MeshRenderer>();
        channel.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.02f);
        channel.gameObject.layer = Rig.ToolTarget;
        return channel;
    }

    /// <summary>A bucket prefab on the Default layer (a pickup and a tool target) holding that much of 4 units.</summary>
    public static T Bucket<T>(float fill) where T : ItemObject
    {
        var item = ScriptableObject.CreateInstance<Item>();
        item.usingUnit = 4;
        T bucket = Rig.Prefab<T>(typeof(T).Name, ("item", item), ("currentUsingValue", fill));
        bucket.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
        return bucket;
    }

    public static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}");

    /// <summary>Clicks the Use action, or holds it for that long and lets go.</summary>
    public static void Use(float seconds = 0)
    {
        if (seconds == 0) EngineHost.PerformAction("Use");
        else EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(seconds);
        EngineHost.ReleaseAction("Use");
        EngineHost.RunFrames(2);
    }
}
