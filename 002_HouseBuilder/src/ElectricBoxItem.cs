/*
 * Mounts the electric box on an outer wall. Until the gameplay tutorial is passed, only the
 * tutorial preview marker accepts it, and the collision check forces isColliding so free placement
 * stays blocked. Afterwards ShowPreview moves the preview off the wall, turns it and tints it, and
 * Use spawns the box there if it did not overlap anything. Both paths remove the item from the
 * inventory and give the box's underground cable spot to the digging controller. Both also report
 * the installation to any running quest.
 */
using UnityEngine;

public class ElectricBoxItem : UtilityItem
{
    public GameObject electricBoxPrefab;
    public GameObject electricBoxPreviewPrefab;
    [Space]
    protected GameObject electricBoxPreview;
    protected bool isColliding;
    [SerializeField] protected int insideCollidersCount;
    [Space]
    public Vector3 localOffset;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (!TutorialManager.gameplayTutorialPassed)
        {
            // The pattern variable hides the preview field of the same name inside this block;
            // here it refers to the tutorial marker.
            if(toolAction is ElectricBoxTutorialPreview electricBoxPreview)
            {
                SpawnTutorialElectricBox(electricBoxPreview.transform.position, electricBoxPreview.transform.rotation);
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                {
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                }
            }
            else
            {
                if (TutorialManager.gameplayTutorialPassed)
                {
                    Singleton<TutorialManager>.Instance.ShowTutorial("WrongPlacement");
                }
            }
            // Returning here keeps free placement unavailable for the whole tutorial.
            return;
        }

        if (toolAction is OuterWallAction)
        {
            // isColliding comes from the last preview check.
            if (isColliding) return;

            SpawnElectricBox(hit.point, hit.normal);
            Singleton<InventoryController>.Instance.RemoveItem();
        }
    }

    private void SpawnElectricBox(Vector3 position, Vector3 normal)
    {
        if (isColliding) return;

        HidePreview();
        Destroy(electricBoxPreview);

        // The 0.01 lift keeps the box just off the wall, moved by localOffset as the preview is;
        // right = -normal turns the box's back to the wall.
        position = position + normal * 0.01f + new Vector3(normal.x >= 0 ? localOffset.x : -localOffset.x, normal.y >= 0 ? localOffset.y : -localOffset.y, normal.z >= 0 ? localOffset.z : -localOffset.z);
        GameObject spawnedElectricBox = Instantiate(electricBoxPrefab, position, Quaternion.identity);
        spawnedElectricBox.transform.right = -normal;
        // powerTargetPoint is overwritten each time a box is placed, so it points to the newest
        // box.
        Singleton<DiggingController>.Instance.powerTargetPoint = spawnedElectricBox.GetComponentInChildren<UndergroundCableSpot>();
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);

        if (QuestManager.currentQuest != null)
        {
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.ElectricBoxInstallation);
        }
    }

    private void SpawnTutorialElectricBox(Vector3 position, Quaternion rotation)
    {
        GameObject spawnedElectricBox = Instantiate(electricBoxPrefab, position, rotation);
        Singleton<DiggingController>.Instance.powerTargetPoint = spawnedElectricBox.GetComponentInChildren<UndergroundCableSpot>();
        // Placing the tutorial box hides the marker and moves the tutorial on to its digging and
        // cable step.
        Singleton<GameplayTutorialController>.Instance.electricBoxTutorialPreview.SetActive(false);
        Singleton<GameplayTutorialController>.Instance.ShowDiggingAndCablePlacingTutorial_1();
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);

        if (QuestManager.currentQuest != null)
        {
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.ElectricBoxInstallation);
        }
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is OuterWallAction)
        {
            // Each offset component is mirrored where the normal's component is negative. Example:
            // localOffset (0.1,0,0) on a wall with normal (-1,0,0) gives (-0.1,0,0), which with
            // the 0.01 lift moves the point 0.11 outward. On normal (1,0,0) it moves +0.11, again
            // outward.
            Vector3 localOffsetByHitSurface = new Vector3(hit.normal.x >= 0 ? localOffset.x : -localOffset.x,
                                                 hit.normal.y >= 0 ? localOffset.y : -localOffset.y,
                                                 hit.normal.z >= 0 ? localOffset.z : -localOffset.z);

            // RaycastHit is a struct passed by value, so shifting hit.point changes only this
            // copy, which base.ShowPreview then receives.
            hit.point = hit.point + hit.normal * 0.01f + localOffsetByHitSurface;
            base.ShowPreview(toolAction, hit);

            // The preview is created once and reused; SpawnElectricBox destroys it, so the next
            // call builds a new one.
            if (electricBoxPreview == null)
            {
                electricBoxPreview = Instantiate(electricBoxPreviewPrefab);
            }

            electricBoxPreview.transform.position = hit.point;
            electricBoxPreview.transform.right = -hit.normal;
            electricBoxPreview.gameObject.SetActive(true);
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
        if (electricBoxPreview != null)
        {
            electricBoxPreview.gameObject.SetActive(false);            
        }
    }

    private void CheckForCollisions()
    {
        if(!TutorialManager.gameplayTutorialPassed)
        {
            // During the tutorial the preview always counts as blocked and shows red.
            isColliding = true;
        }
        else
        {
            Collider[] hitColliders =
            Physics.OverlapBox(electricBoxPreview.transform.position,
                               electricBoxPreview.GetComponent<Collider>().bounds.extents,
                               electricBoxPreview.transform.rotation);

            // insideCollidersCount overlaps are tolerated; one more marks the spot as blocked.
            isColliding = hitColliders.Length > insideCollidersCount;
        }

        foreach (var mesh in electricBoxPreview.GetComponentsInChildren<MeshRenderer>())
        {
            foreach (var material in mesh.materials)
            {
                material.color = isColliding ? Color.red : Color.green;
            }
        }
    }
}
