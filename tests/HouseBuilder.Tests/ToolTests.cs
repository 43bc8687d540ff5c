using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest
{
    internal static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

    internal static Item Tool<T>(string id, float usingUnit) where T : UtilityItem
    {
        Item item = Rig.Item<T>(id);
        item.useUsingUnit = true;
        item.usingUnit = usingUnit;
        return item;
    }

    private static JointCompoundBucket BucketPrefab(Item item) => Rig.Prefab<JointCompoundBucket>("JointCompoundBucket", ("item", item),
        ("topPosition", new Vector3(0, 0.4f, 0)), ("lidTargetPosition", new Vector3(0.5f, 0, 0)));

    [Fact]
    public void HeldBucketIsPreviewedOnTheFloorPlacedWithUseAndOpenedAndEmptiedWithTheKnife()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        Rig.Floor.gameObject.AddComponent<Floor>();
        Rig.Floor.gameObject.layer = Rig.ToolTarget;
        Item bucketItem = Tool<JointCompoundBucketItem>("Item_JointCompound", 2);
        bucketItem.pickupItemPrefab = BucketPrefab(bucketItem);
        var held = (JointCompoundBucketItem)Rig.Hold(bucketItem, 2);
        held.bucketPrefab = (JointCompoundBucket)bucketItem.pickupItemPrefab;
        var previewPrefab = Rig.Prefab<MeshRenderer>("Preview");
        previewPrefab.sharedMaterial = EngineHost.CreateMaterial("Preview");
        held.bucketPreviewPrefab = previewPrefab.gameObject;
        held.bucketPreviewPrefab.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
        held.bucketPreviewPrefab.layer = Rig.PlayerIgnore;
        held.localOffset = new Vector3(0, 0.25f, 0);
        EngineHost.Set(held, "insideCollidersCount", 1);

        Rig.Aim(new Vector3(0, 0, 1f));
        EngineHost.RunFrames(1);
        GameObject preview = EngineHost.Get<GameObject>(held, "BucketPreview");
        Assert.True(preview.activeSelf);
        Near(new Vector3(0, 0.25f, 1f), preview.transform.position);
        Assert.Equal(Color.green, preview.GetComponent<MeshRenderer>().material.color);

        EngineHost.PerformAction("Use");
        EngineHost.RunFrames(2);
        var bucket = Object.FindObjectsOfType<JointCompoundBucket>().Single();
        Assert.Equal(2f, bucket.currentUsingValue);
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Same(Rig.Hands, HouseBuilder.Player.ActionController.CurrentItem);

        Rig.Aim(bucket);
        Assert.Equal("Press LMB to open the bucket", Rig.PromptText("action"));
        Rig.Click();
        EngineHost.RunSeconds(0.5f);
        Assert.False(bucket.lid.activeSelf);
        Assert.Equal("No suitable tool in hand", Rig.PromptText("action"));

        var knife = (PuttyKnifeItem)Rig.Hold(Tool<PuttyKnifeItem>("Item_PuttyKnife", 3));
        Assert.Equal("Press LMB to take joint compound", Rig.PromptText("action"));
        Rig.Click();
        Assert.Equal(3f, knife.currentUsingValue);
        Assert.Equal(3f, Rig.Slots[0].usingValue);
        Assert.Equal(1f, bucket.currentUsingValue);
        Near(new Vector3(0, 0.2f, 0), bucket.liquidPlane.transform.localPosition);
        Rig.Click();
        Assert.Equal(1f, bucket.currentUsingValue);

        knife.currentUsingValue = 1;
        Rig.Click();
        Assert.False(bucket.liquidPlane.activeSelf);
        knife.currentUsingValue = 1;
        Rig.Click();
        Assert.Equal(1f, knife.currentUsingValue);

        TutorialManager.gameplayTutorialPassed = false;
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.True(bucket);
        TutorialManager.gameplayTutorialPassed = true;
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.Same(bucketItem, Rig.Slots[1].CurrentItem);
        Assert.False(bucket);
    }
}
