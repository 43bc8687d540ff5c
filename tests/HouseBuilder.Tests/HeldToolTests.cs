/*
 * Walks a joint compound bucket from the held item to a placed bucket and back into the inventory.
 * The held item shows a preview at the aim point plus its local offset, and Use places a real
 * bucket carrying the held usage before switching to bare hands. After that, the bucket is opened
 * by click, scooped from with a putty knife until empty, and picked up with Interact once the
 * gameplay tutorial has passed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeldToolTests : GameTest
{
    [Fact]
    public void HeldBucketIsPreviewedPlacedOpenedAndEmptied()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        Rig.Floor.gameObject.AddComponent<Floor>();
        Rig.Floor.gameObject.layer = Rig.ToolTarget;
        Item bucketItem = Rig.Tool<JointCompoundBucketItem>("Item_JointCompound", 2);
        bucketItem.pickupItemPrefab = Rig.Prefab<JointCompoundBucket>("Bucket", ("item", bucketItem), ("topPosition", new Vector3(0, 0.4f, 0)));
        var preview = Rig.Prefab<MeshRenderer>("Preview");
        preview.sharedMaterial = EngineHost.CreateMaterial("Preview");
        preview.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
        preview.gameObject.layer = Rig.PlayerIgnore;
        var held = (JointCompoundBucketItem)Rig.Hold(bucketItem, 2);
        held.bucketPrefab = (JointCompoundBucket)bucketItem.pickupItemPrefab;
        held.bucketPreviewPrefab = preview.gameObject;
        held.localOffset = new Vector3(0, 0.25f, 0);
        // The private inside-colliders count is set to 1 before the first frame; with it, the
        // preview is still expected green.
        EngineHost.Set(held, "insideCollidersCount", 1);

        Rig.Aim(new Vector3(0, 0, 1f));
        EngineHost.RunFrames(1);
        GameObject shown = EngineHost.Get<GameObject>(held, "BucketPreview");
        Assert.True(shown.activeSelf);
        // The aim point (0, 0, 1) plus the held local offset (0, 0.25, 0) gives the preview
        // position (0, 0.25, 1).
        Near(new Vector3(0, 0.25f, 1f), shown.transform.position, 0.01f);
        Assert.Equal(Color.green, shown.GetComponent<MeshRenderer>().material.color);

        Rig.Perform("Use");
        var bucket = Object.FindObjectsOfType<JointCompoundBucket>().Single();
        Assert.Equal(2f, bucket.currentUsingValue);
        // After placing, the hands become the current item.
        Assert.Same(Rig.Hands, HouseBuilder.Player.ActionController.CurrentItem);

        Rig.Aim(bucket);
        Assert.Equal("Press LMB to open the bucket", Rig.PromptText("action"));
        Rig.Click();
        // The lid needs time to open; half a second is enough for it to be hidden.
        EngineHost.RunSeconds(0.5f);
        Assert.False(bucket.lid.activeSelf);
        Assert.Equal("No suitable tool in hand", Rig.PromptText("action"));

        var knife = (PuttyKnifeItem)Rig.Hold(Rig.Tool<PuttyKnifeItem>("Item_PuttyKnife", 3));
        Assert.Equal("Press LMB to take joint compound", Rig.PromptText("action"));
        Rig.Click();
        // One scoop moves the bucket from 2 to 1 and fills the knife to 3. The liquid plane drops
        // to y 0.2, half of the 0.4 top position, with half the compound left.
        Assert.Equal((3f, 3f, 1f), (knife.currentUsingValue, Rig.Slots[0].usingValue, bucket.currentUsingValue));
        Near(new Vector3(0, 0.2f, 0), bucket.liquidPlane.transform.localPosition, 0.01f);
        // The knife is already full, so this click leaves the bucket at 1.
        Rig.Click();
        Assert.Equal(1f, bucket.currentUsingValue);
        knife.currentUsingValue = 1;
        Rig.Click();
        // Taking the last unit hides the liquid plane.
        Assert.False(bucket.liquidPlane.activeSelf);
        knife.currentUsingValue = 1;
        Rig.Click();
        // An empty bucket gives nothing: the knife stays at 1.
        Assert.Equal(1f, knife.currentUsingValue);

        TutorialManager.gameplayTutorialPassed = false;
        Rig.Perform("Interact");
        // Before the tutorial has passed, Interact leaves the bucket in the world.
        Assert.True(bucket);
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Perform("Interact");
        Assert.Same(bucketItem, Rig.Slots[1].CurrentItem);
        // Picked up, the bucket item goes to slot 1 and the world object is destroyed.
        Assert.False(bucket);
    }
}
