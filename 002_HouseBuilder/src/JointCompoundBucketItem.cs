/*
 * Places a joint compound bucket on the floor. ShowPreview keeps a ghost bucket at the aimed point
 * and colours it through CheckForCollisions. SpawnBucket later reads the stored IsColliding result
 * to refuse an occupied spot. The placed bucket inherits this item's currentUsingValue, so its
 * fill level carries over from the held item.
 */
using HouseBuilder.Assembling;
using UnityEngine;

public class JointCompoundBucketItem : UtilityItem
{
    [Space]
    public JointCompoundBucket bucketPrefab;
    public GameObject bucketPreviewPrefab;
    [Space]
    protected GameObject BucketPreview;
    protected bool IsColliding;
        
    /// <summary>
    /// Number of colliders the ghost may overlap before it counts as blocked. With 1 here, an
    /// overlap that returns 2 colliders marks the ghost red.
    /// </summary>
    [SerializeField] protected int insideCollidersCount;
    [Space]
    public Vector3 localOffset;
        
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Floor)
        {
            SpawnBucket(hit.point, hit.normal);
        }
    }
        
    public void SpawnBucket(Vector3 position, Vector3 normal)
    {
        // Until the gameplay tutorial is passed, placement works only during the "PlaceItems_1"
        // step.
        if (!TutorialManager.gameplayTutorialPassed && !Singleton<TutorialManager>.Instance.IsCurrentTutorial("PlaceItems_1"))
        {
            return;
        }
        if (IsColliding)
        {
            return;
        }
        // The ghost is removed and the inventory item is consumed before the bucket spawns; the
        // next ShowPreview builds a fresh ghost.
        HidePreview();
        Destroy(BucketPreview);
        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingBucketOnFloor);
        if (particleEffect != null)
        {
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
            
        var jointCompoundBucket = Instantiate(bucketPrefab, position + localOffset, Quaternion.identity);
        // The fill value is copied before UpdateLiquidLevel runs, so the visual matches the held
        // amount.
        jointCompoundBucket.currentUsingValue = currentUsingValue;
        jointCompoundBucket.UpdateLiquidLevel();
    }
        
    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Floor)
        {
            base.ShowPreview(toolAction, hit);
            // Built once. Its AssemblingSpot component and BulbSingleSpot children are removed, so
            // the ghost carries none of them.
            if (BucketPreview == null)
            {
                BucketPreview = Instantiate(bucketPreviewPrefab);
                if (BucketPreview.TryGetComponent(out AssemblingSpot assemblingSpot))
                {
                    Destroy(assemblingSpot);
                }
                foreach (var bulbSpot in BucketPreview.GetComponentsInChildren<BulbSingleSpot>())
                {
                    Destroy(bulbSpot.gameObject);
                }
            }
               
            // Placed at the hit point plus localOffset with no rotation, matching the spawn
            // position used in SpawnBucket.
            BucketPreview.transform.position = hit.point + localOffset;
            BucketPreview.SetActive(true);
            CheckForCollisions();
        }
        else
        {
            HidePreview();
        }
    }
        
    public override void HidePreview()
    {
        base.HidePreview();
        if (BucketPreview != null)
        {
            BucketPreview.SetActive(false);
        }
    }
        
    private void CheckForCollisions()
    {
        // Counts colliders inside an oriented box sized by the world bounds extents of the ghost's
        // collider. More than insideCollidersCount sets IsColliding, and every renderer material
        // is tinted red or green to match.
        var colliders = Physics.OverlapBox(BucketPreview.transform.position, BucketPreview.GetComponent<Collider>().bounds.extents, BucketPreview.transform.rotation);
        IsColliding = colliders.Length > insideCollidersCount;

        var previewRenderers = BucketPreview.GetComponentsInChildren<MeshRenderer>();
        foreach (var previewRenderer in previewRenderers)
        {
            foreach (var mat in previewRenderer.materials)
            {
                mat.color = IsColliding ? Color.red : Color.green;
            } 
        }
    }
}
