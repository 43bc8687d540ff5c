/*
 * Puts a paint bucket onto the floor from the held item. While the player aims at the floor, a
 * reused ghost copy follows the hit point and is tinted by CheckForCollisions. SpawnBucket then
 * refuses to place when the last check found the spot occupied. The spawned bucket receives this
 * item's currentUsingValue, so paint left in the held bucket stays in the placed one.
 */
using HouseBuilder.Assembling;
using UnityEngine;


public class PaintBucketItem : UtilityItem
{
    [Space]
    public PaintBucket bucketPrefab;
    public GameObject bucketPreviewPrefab;
    [Space]
    protected GameObject bucketPreview;
    protected bool IsColliding;
        
    /// <summary>
    /// Overlap tolerance: IsColliding becomes true only when the box test returns more colliders
    /// than this, for example 3 against a value of 2.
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
        // Before the gameplay tutorial is finished, the only step that allows placing is
        // "PlaceItems_2"; any other click does nothing.
        if (!TutorialManager.gameplayTutorialPassed && !Singleton<TutorialManager>.Instance.IsCurrentTutorial("PlaceItems_2"))
        {
            return;
        }
        if (IsColliding)
        {
            return;
        }
        // Placement order: hide and destroy the ghost, consume the inventory item, play feedback,
        // then create the bucket.
        HidePreview();
        Destroy(bucketPreview);
        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingBucketOnFloor);
        if (particleEffect != null)
        {
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
        
        var paintBucket = Instantiate(bucketPrefab, position + localOffset, Quaternion.identity);
        // The remaining paint is assigned before UpdateLiquidLevel, which renders the level from
        // that value.
        paintBucket.currentUsingValue = currentUsingValue;
        paintBucket.UpdateLiquidLevel();
    }
        
    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Floor)
        {
            base.ShowPreview(toolAction, hit);
            // Created lazily. Placement destroys it, so a new ghost, stripped of any
            // AssemblingSpot and BulbSingleSpot parts, is built on the next floor preview.
            if (bucketPreview == null)
            {
                bucketPreview = Instantiate(bucketPreviewPrefab);
                if (bucketPreview.TryGetComponent(out AssemblingSpot assemblingSpot))
                {
                    Destroy(assemblingSpot);
                }
                foreach (var bulbSpot in bucketPreview.GetComponentsInChildren<BulbSingleSpot>())
                {
                    Destroy(bulbSpot.gameObject);
                }
            }
               
            // Uses the same position as SpawnBucket, hit point plus localOffset, so the ghost
            // shows where the bucket will land.
            bucketPreview.transform.position = hit.point + localOffset;
            bucketPreview.SetActive(true);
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
        if (bucketPreview != null)
        {
            bucketPreview.SetActive(false);
        }
    }
        
    private void CheckForCollisions()
    {
        // Oriented box test sized by the world bounds extents of the ghost's collider. The
        // collider count compared with insideCollidersCount decides IsColliding, and all child
        // materials show red or green to match.
        var colliders = Physics.OverlapBox(bucketPreview.transform.position, bucketPreview.GetComponent<Collider>().bounds.extents, bucketPreview.transform.rotation);
        IsColliding = colliders.Length > insideCollidersCount;

        var previewRenderers = bucketPreview.GetComponentsInChildren<MeshRenderer>();
        foreach (var previewRenderer in previewRenderers)
        {
            foreach (var mat in previewRenderer.materials)
            {
                mat.color = IsColliding ? Color.red : Color.green;
            } 
        }
    }
}
