/*
 * Drives each tool through the player rig and checks the scene each use leaves behind. Kit.Target
 * places a solid on the tool-target layer, Kit.Channel builds a channel prefab on that layer, and
 * Kit.Use aims at a point or object and presses or holds the Use action. Tests cover a bulb by
 * hand, the drill in and after the tutorial, the hole saw, the hammer on aluminium elements, the
 * shovel on terrain, and buckets with their tools. Kit.Use always releases Use and runs two
 * frames, so each call leaves input idle for the next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest
{
    [Fact]
    public void HandsUnscrewABulbAndTheBulbScrewsInAfterTwoSecondsHeld()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Item bulbItem = Kit.Bulb();
        var spot = Kit.Target<BulbSingleSpot>(new Vector3(0, 2.2f, 1), 0.2f);
        var light = new GameObject("Light", typeof(Light));
        light.SetActive(false);
        // The light starts inactive and is handed to the bulb.
        spot.bulb = Scenery.Make<Bulb>("Bulb", spot.transform, ("light", light.GetComponent<Light>()), ("bulbItem", bulbItem));
        spot.BulbInserted = true;
        var circle = EngineHost.Get<UnityEngine.UI.Image>(DependencyManager.actionProgressManager, "progressCircle");

        Rig.Aim(spot);
        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(1.2f);
        // After 1.2 s of holding Use with empty hands, the progress circle is about half full.
        Assert.InRange(circle.fillAmount, 0.4f, 0.6f);
        EngineHost.RunSeconds(1.2f);
        // By 2.4 s the bulb is out and the circle has reset to 0.
        Assert.Equal((false, 0f), (spot.BulbInserted, circle.fillAmount));
        EngineHost.ReleaseAction("Use");
        EngineHost.RunSeconds(1.4f);
        Rig.Hold(bulbItem);
        // Holding the bulb item for 2.4 s screws it back in; the slot quantity is checked as 1
        // after that.
        Kit.Use(null, 2.4f);
        Assert.Equal((true, 1), (spot.BulbInserted, Rig.Slots[0].Quantity));
    }

    [Fact]
    public void DrillCutsAtPreviewsInTheTutorialThenChannelsOnWallCeilingAndFloorAndTKeepsTheLine()
    {
        Rig.Build();
        // The wall cube is 0.4 wide at z 1.6, so its near face is at z 1.4, where the channel
        // points below aim.
        var wall = Kit.Target<Wall>(new Vector3(0, 1.6f, 1.6f), 0.4f);
        Kit.Target<Ceiling>(new Vector3(0, 3, 0.5f), 0.4f);
        Rig.Floor.gameObject.AddComponent<Floor>();
        var preview = Kit.Target<ChannelTutorialPreview>(new Vector3(0.5f, 1.6f, 1.3f), 0.2f);
        var tutorial = Scenery.Make<GameplayTutorialController>("GameplayTutorial", null, ("channelTutorialPreviews", new List<ChannelTutorialPreview> { preview }));
        Rig.Hold<DrillItem>("Item_Drill", ("channelElementPrefab", Kit.Channel().gameObject));
        // During the tutorial, drilling the plain wall makes no channel; only the previews take
        // one.
        Kit.Use(wall);
        Assert.Empty(Object.FindObjectsOfType<ChannelElement>());
        Kit.Use(preview);
        Assert.False(preview.gameObject.activeSelf);
        // The tutorial element is placed at the preview, offset 0.001 along x, and the preview is
        // hidden.
        Assert.Equal(preview.transform.position + new Vector3(0.001f, 0, 0), Assert.Single(tutorial.channelTutorialElements).transform.position);

        // Once the tutorial has passed, channels are placed on every surface type.
        TutorialManager.gameplayTutorialPassed = true;
        foreach (var (point, place, normal) in new[] { (new Vector3(0, 1.6f, 1.4f), ChannelPlace.Wall, Vector3.back),
            (new Vector3(0, 2.8f, 0.5f), ChannelPlace.Ceiling, Vector3.down), (new Vector3(0, 0, 1), ChannelPlace.Floor, Vector3.up) })
        {
            Kit.Use(point);
            ChannelElement channel = Object.FindObjectsOfType<ChannelElement>().Last();
            Assert.Equal(place, channel.channelPlace);
            // Each channel sits 0.01 out from the surface along its normal, for example z 1.39 for
            // the wall aimed at z 1.4.
            Near(point + normal * 0.01f, channel.transform.position, 1e-3f);
        }
        EngineHost.HoldKey(KeyCode.T);
        // The floor channel just made is removed so the line below starts fresh.
        Object.Destroy(Object.FindObjectsOfType<ChannelElement>().Last().gameObject);
        Kit.Use(new Vector3(0, 0, 1));
        Kit.Use(new Vector3(0.3f, 0, 1));
        Kit.Use(new Vector3(0.6f, 0, 1.3f));
        // With T held, the third point at z 1.3 is put back on the z = 1 line through the first
        // two, and y is the floor's 0.01 offset.
        Near(new Vector3(0.6f, 0.01f, 1), Object.FindObjectsOfType<ChannelElement>().Last().transform.position, 1e-3f);
    }

    [Fact]
    public void HoleSawHeldThreeSecondsOnAWallCutsAHoleFacingOut()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Kit.Target<Wall>(new Vector3(0, 1.6f, 1.6f), 0.4f);
        Rig.Hold<HoleSawItem>("Item_HoleSaw", ("holeElementPrefab", Rig.Prefab<Transform>("Hole").gameObject), ("draggingUsage", true), ("useInterval", 0.1f));
        // Holding for 3.8 s with drag usage covers the three seconds the hole needs.
        Kit.Use(new Vector3(0, 1.6f, 1.4f), 3.8f);
        Transform hole = GameObject.Find("Hole(Clone)").transform;
        Near(new Vector3(0, 1.6f, 1.39f), hole.position, 1e-3f);
        // The hole sits 0.01 out from the wall face at z 1.4 and faces -z, out of the wall.
        Near(Vector3.back, hole.forward, 1e-3f);
    }

    [Fact]
    public void HammerRemovesAluminiumConnectionsAndCablesOnlyThroughTheirChannel()
    {
        Rig.Build();
        Quest quest = QuestManager.currentQuest = ScriptableObject.CreateInstance<Quest>();
        // The removal objective is counted by the quest; the progress bar and cable controller
        // below are built with their prefabs.
        quest.objectives = new() { new QuestObjective { objectiveType = QuestObjectiveType.AluminumElementsRemoving } };
        Scenery.Make<QuestProgressBar>("QuestProgressBar", null, ("objectiveEntryPrefab", Rig.Prefab<QuestObjectiveEntry>("ObjectiveEntry")));
        Scenery.Make<AluminumCablesController>("AluminumCables", null, ("cableRemovingParticleEffect", Rig.Prefab<Transform>("Sparks").gameObject));
        var outlet = Kit.Target<AluminumElementAction>(new Vector3(0, 1.6f, 1.2f), 0.2f);
        outlet.elementType = AluminumElementType.Outlet;
        var cable = Kit.Target<AluminumElementAction>(new Vector3(0.5f, 1.6f, 1.2f), 0.2f);
        Rig.Hold<HammerItem>("Item_Hammer");
        Kit.Use(cable);
        Kit.Use(outlet);
        // The hammer removes the outlet and counts it, but leaves the cable.
        Assert.Equal((true, false, 1), ((bool)cable, (bool)outlet, quest.objectives[0].currentAmount));
        // A channel at z 1.05 spans z 1.0 to 1.1, right at the cable's near face, and lets the
        // next hit remove the cable.
        Kit.Target<ChannelElement>(new Vector3(0.5f, 1.6f, 1.05f), 0.1f);
        Kit.Use(cable);
        Assert.False(cable);
    }

    [Fact]
    public void ShovelDigsTheTerrainUnderTheAimAndGrowsTheDirtStack()
    {
        Rig.Build();
        // The rig's floor collider is disabled so the aim reaches the terrain.
        Rig.Floor.enabled = false;
        var data = new TerrainData { heightmapResolution = 65, alphamapResolution = 64, size = new Vector3(20, 10, 20),
            terrainLayers = Enumerable.Range(0, 4).Select(_ => new TerrainLayer()).ToArray() };
        var flat = new float[65, 65];
        // k / 65 and k % 65 walk all 65 by 65 cells, setting a flat height of 0.1, or 1 m on the
        // 10 m height.
        foreach (int k in Enumerable.Range(0, 65 * 65)) flat[k / 65, k % 65] = 0.1f;
        data.SetHeights(0, 0, flat);
        var ground = new GameObject("Terrain", typeof(TerrainCollider), typeof(TerrainAction), typeof(Terrain)) { layer = Rig.ToolTarget };
        // Shifting by -1 puts the flat surface at y 0 and the terrain's middle at the origin.
        ground.transform.position = new Vector3(-10, -1, -10);
        ground.GetComponent<TerrainCollider>().terrainData = data;
        var dirt = Scenery.Make<DirtStack>("DirtStack");
        dirt.gameObject.SetActive(false);
        var digging = Scenery.Make<DiggingController>("Digging", null, ("terrain", ground.GetComponent<Terrain>()), ("originalTerrainData", data),
            ("terrainCollider", ground.GetComponent<TerrainCollider>()), ("dirtStack", dirt));
        Rig.Hold<ShovelItem>("Item_Shovel", ("draggingUsage", true), ("useInterval", 0.1f));
        Kit.Use(new Vector3(0, 0, 1.2f), 1);
        // Aiming at (0, 0, 1.2) is terrain-local (10, 11.2), which maps to heightmap (32, 35.84)
        // of 64; cell (32, 36) drops just below 0.1.
        Assert.InRange(digging.terrainData.GetHeights(32, 36, 1, 1)[0, 0], 0.09f, 0.0999f);
        // Digging shows the dirt stack and grows it past 0.1.
        Assert.True(dirt.gameObject.activeSelf && dirt.transform.localScale.x > 0.1f);
    }

    [Fact]
    public void BucketsGoWhereThePreviewIsFreeAndKnifeRollerAndTrowelCoverChannelsFromThem()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Floor.gameObject.AddComponent<Floor>();
        // The crate overlaps where the bucket preview lands at z 1.1, so the first use places
        // nothing.
        Rig.Solid<BoxCollider>("Crate", new Vector3(0.2f, 0.2f, 1.1f), 0, Vector3.one * 0.2f);
        var layer = Rig.Prefab<MeshRenderer>("Layer").gameObject;
        Material plaster = EngineHost.CreateMaterial("Plaster");
        Scenery.Make<ChannelsController>("Channels", null, ("jointCompoundLayerPrefab", layer), ("paintLayerPrefab", layer), ("brushMaterials", new List<Material> { plaster }),
            ("transparentMaterial", plaster), ("jointCompoundMaterial", plaster), ("paintMaterial", plaster));
        // Two channels sit apart: one on the wall for compound and paint, and one marked as floor
        // for mortar.
        ChannelElement wall = Object.Instantiate(Kit.Channel(), new Vector3(-0.4f, 1.6f, 1.2f), Quaternion.identity),
            floor = Object.Instantiate(Kit.Channel(), new Vector3(-0.4f, 0.05f, 1), Quaternion.identity);
        floor.SetChannelPlace(ChannelPlace.Floor);
        Work<JointCompoundBucketItem, JointCompoundBucket, PuttyKnifeItem>(wall, ChannelType.JointCompound, "joint compound");
        Work<PaintBucketItem, PaintBucket, PaintRollerItem>(wall, ChannelType.Paint, "paint");
        Work<CementMortarBucketItem, CementMortarBucket, TrowelItem>(floor, ChannelType.CementMortar, "cement mortar");

        void Work<TItem, TBucket, TTool>(ChannelElement channel, ChannelType covered, string material) where TItem : UtilityItem where TBucket : ItemObject where TTool : UtilityItem
        {
            var preview = Rig.Prefab<BoxCollider>("Preview");
            (preview.size, preview.gameObject.layer) = (Vector3.one * 0.3f, Rig.PlayerIgnore);
            var bucketPrefab = Rig.Prefab<TBucket>(typeof(TBucket).Name, ("item", ScriptableObject.CreateInstance<Item>()));
            (EngineHost.Get<Item>(bucketPrefab, "item").usingUnit, bucketPrefab.GetComponent<BoxCollider>().size) = (4, Vector3.one * 0.3f);
            UtilityItem held = Rig.Hold(Rig.Item<TItem>(typeof(TItem).Name, ("bucketPrefab", bucketPrefab), ("bucketPreviewPrefab", preview.gameObject),
                ("insideCollidersCount", 1), ("localOffset", new Vector3(0, 0.2f, 0))), 3);
            Kit.Use(new Vector3(0, 0, 1.1f));
            // The held bucket item is still there because the blocked preview placed nothing.
            Assert.True(held);
            Kit.Use(new Vector3(0, 0, 0.8f));
            TBucket bucket = Object.FindObjectOfType<TBucket>();
            // The bucket goes to the aimed point raised by the item's localOffset of 0.2, and the
            // hand slot empties.
            Near(new Vector3(0, 0.2f, 0.8f), bucket.transform.position, 1e-3f);
            Assert.Equal((3f, null), (bucket.currentUsingValue, Rig.Slots[0].CurrentItem));

            Rig.Hold(Rig.Tool<TTool>(typeof(TTool).Name, 2));
            Rig.Aim(bucket);
            Assert.Equal("Press LMB to take " + material, Rig.PromptText("action"));
            Kit.Use();
            // Taking material lowers the bucket from 3 to 2.
            Assert.Equal((2f, 2f), (bucket.currentUsingValue, Rig.Slots[0].usingValue));
            Kit.Use(channel);
            // Covering the channel sets its type and uses one unit from the tool.
            Assert.Equal((covered, 1f), (channel.ChannelType, Rig.Inventory.SpawnedItem.currentUsingValue));
            Object.Destroy(bucket.gameObject);
            // The bucket and inventory are cleared so the next round finds only its own bucket and
            // slots.
            Rig.Inventory.ClearInventory();
        }
    }
}

public static partial class Kit
{
    /// <summary>
    /// The target is a cube of the given size, named after its type, on the tool-target layer.
    /// </summary>
    public static T Target<T>(Vector3 position, float size) where T : Component => Rig.Solid<T>(typeof(T).Name, position, Rig.ToolTarget, Vector3.one * size);

    public static ChannelElement Channel()
    {
        ChannelElement channel = Rig.Prefab<ChannelElement>("ChannelElement");
        channel.gameObject.AddComponent<MeshFilter>();
        channel.gameObject.AddComponent<MeshRenderer>();
        // A thin collider on the tool-target layer lets tools aim at channels made from this
        // prefab.
        channel.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.02f);
        channel.gameObject.layer = Rig.ToolTarget;
        return channel;
    }

    /// <summary>Aims at the target (a point or an object), if any, then clicks Use or holds it that long.</summary>
    public static void Use(object target = null, float seconds = 0)
    {
        // A point or a component is aimed at; with null, the current aim stays.
        if (target is Vector3 point) Rig.Aim(point);
        if (target is Component aimed) Rig.Aim(aimed);
        // Zero seconds is a single press; any other value holds Use for that long before release.
        if (seconds == 0) EngineHost.PerformAction("Use");
        else EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(seconds);
        EngineHost.ReleaseAction("Use");
        // Two frames after release let the use finish before the caller checks.
        EngineHost.RunFrames(2);
    }
}
