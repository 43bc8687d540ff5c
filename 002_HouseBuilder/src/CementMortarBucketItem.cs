/*
 * Places a cement mortar bucket on the floor. ShowPreview builds a preview copy once, strips its
 * assembling and bulb spots, moves it to the hit point plus localOffset and colours it by an
 * overlap test. SpawnBucket relies on the IsColliding result of that last test, consumes the
 * inventory item and spawns a real bucket carrying the item's fill value.
 */
using DG.Tweening;
using UnityEngine;

public class CementMortarBucketItem : UtilityItem
{
    [Space]
    public CementMortarBucket bucketPrefab;
    public GameObject bucketPreviewPrefab;
    [Space]
    protected GameObject BucketPreview;
    protected bool IsColliding;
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
        if (IsColliding) return;

        HidePreview();
        // The preview is destroyed, not just hidden, so the null check in ShowPreview builds a new
        // one next time.
        Destroy(BucketPreview);

        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingBucketOnFloor);

        if (particleEffect != null)
        {
            // The effect appears at the held item's own transform, not at the bucket.
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
              
        var spawnedBucket = Instantiate(bucketPrefab, position + localOffset, Quaternion.identity);
        // The bucket takes currentUsingValue so its liquid level matches what was left in the held
        // item.
        spawnedBucket.currentUsingValue = currentUsingValue;
        spawnedBucket.UpdateLiquidLevel();
    }   

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {           
        if (toolAction is Floor)
        {
            base.ShowPreview(toolAction, hit);

            if (BucketPreview == null)
            {
                BucketPreview = Instantiate(bucketPreviewPrefab);

                // Removing these means the preview offers none of the real bucket's assembly or
                // bulb spots.
                if (BucketPreview.TryGetComponent<HouseBuilder.Assembling.AssemblingSpot>(out var bucketSpot))
                    Destroy(bucketSpot);

                foreach (var bulbSpot in BucketPreview.GetComponentsInChildren<BulbSingleSpot>())
                    Destroy(bulbSpot.gameObject);
            }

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
        Collider[] hitColliders =
           Physics.OverlapBox(BucketPreview.transform.position,
                              BucketPreview.GetComponent<Collider>().bounds.extents,
                              BucketPreview.transform.rotation);

        // insideCollidersCount is the number of overlaps tolerated. With 2, three overlapping
        // colliders mark the spot as blocked and turn the preview red.
        IsColliding = hitColliders.Length > insideCollidersCount;

        foreach (var mesh in BucketPreview.GetComponentsInChildren<MeshRenderer>())
        {
            // mesh.materials returns per-renderer material instances, so tinting them leaves the
            // shared prefab materials unchanged.
            foreach (var material in mesh.materials)
            {
                material.color = IsColliding ? Color.red : Color.green;
            }
        }
    }
}
