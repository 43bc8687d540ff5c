/*
 * Lets the player place an energy storage unit on a wall. While the current quest uses predefined
 * solar elements, it goes only onto an EnergyStorageQuestPreview marker; otherwise it can go
 * anywhere on a wall. ShowPreview keeps one reused copy of the prefab on the aimed wall and runs
 * CheckForCollisions, whose isColliding flag Use and the wall spawn read later, so a free
 * placement depends on the preview check from an earlier frame. Both spawn paths instantiate the
 * prefab, play the placing sound and bump the EnergyStoragePlacing objective when a quest is
 * active. Use then takes the item out of the inventory.
 */
using UnityEngine;

public class EnergyStorageItem : UtilityItem
{
    public EnergyStorage energyStoragePrefab;
    [Space]
    protected GameObject energyStoragePreview;
    protected bool isColliding;
    /// <summary>
    /// Number of overlapping colliders tolerated before a spot counts as blocked; with 2, a third
    /// overlap turns the preview red.
    /// </summary>
    [SerializeField] protected int insideCollidersCount = 0;
    [Space]
    public Vector3 localOffset;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        // In predefined mode only the quest marker is a valid target, and the unit takes the
        // marker's exact pose; any other target only shows the WrongPlacement hint, and only once
        // the gameplay tutorial is passed.
        if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedSolarElements)
        {
            EnergyStorageQuestPreview energyStorageQuestPreview = toolAction as EnergyStorageQuestPreview;
            if (energyStorageQuestPreview != null)
            {
                SpawnEnergyStorage(energyStorageQuestPreview.transform.position, energyStorageQuestPreview.transform.rotation);
                // Hides the used marker after the unit has been spawned at its pose.
                energyStorageQuestPreview.gameObject.SetActive(false);
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
            }
            else
            {
                if (TutorialManager.gameplayTutorialPassed)
                {
                    Singleton<TutorialManager>.Instance.ShowTutorial("WrongPlacement");
                }
            }
        }
        else
        {
            Wall wall = toolAction as Wall;
            if (wall != null)
            {
                // Blocked when the last preview check found too many overlaps; nothing is spawned
                // and the item stays in the inventory.
                if (isColliding)
                    return;

                SpawnEnergyStorage(hit.point, hit.normal);
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// The wall path aligns the unit's forward axis with the surface normal and pushes it 0.01
    /// units off the wall, moved by localOffset as the preview is.
    /// </summary>
    private void SpawnEnergyStorage(Vector3 position, Vector3 normal)
    {
        if (isColliding)
            return;

        // The preview copy is destroyed rather than hidden, so the next ShowPreview builds a fresh
        // one.
        HidePreview();
        Destroy(energyStoragePreview);
        // Each offset component is mirrored when the matching normal component is negative, with
        // zero counting as positive: localOffset (0.05, 0, 0.02) on a wall with normal (-1, 0, 0)
        // gives a shift of (-0.01, 0, 0) + (-0.05, 0, 0.02) = (-0.06, 0, 0.02).
        position += normal * 0.01f + new Vector3(normal.x >= 0 ? localOffset.x : -localOffset.x, normal.y >= 0 ? localOffset.y : -localOffset.y, normal.z >= 0 ? localOffset.z : -localOffset.z); // odsunięcie z racji, że model fix boxa był mniejszy o rozmiar muru
        EnergyStorage spawnedBox = Instantiate(energyStoragePrefab, position, Quaternion.identity);
        spawnedBox.transform.forward = normal;
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.EnergyStoragePlacing);
    }

    /// <summary>
    /// Quest path: the pose comes from the marker, so no offset, collision check or preview cleanup
    /// is applied here.
    /// </summary>
    private void SpawnEnergyStorage(Vector3 position, Quaternion rotation)
    {
        EnergyStorage spawnedBox = Instantiate(energyStoragePrefab, position, rotation);
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.EnergyStoragePlacing);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        Wall wall = toolAction as Wall;
        if (wall != null)
        {
            Vector3 adjustedLocalOffset = new Vector3(
                hit.normal.x >= 0 ? localOffset.x : -localOffset.x,
                hit.normal.y >= 0 ? localOffset.y : -localOffset.y,
                hit.normal.z >= 0 ? localOffset.z : -localOffset.z);
            // Same shift as the wall spawn path, so the preview sits where the unit will be
            // created; base.ShowPreview also receives the shifted hit.
            hit.point = hit.point + hit.normal * 0.01f + adjustedLocalOffset;             // odsunięcie z racji, że model fix boxa był mniejszy o rozmiar muru
            base.ShowPreview(toolAction, hit);

            if (energyStoragePreview == null)
            {
                // Built once and reused across frames; the copy loses its FuseBox and
                // TransformInteractionObject components, and Unity's Destroy takes effect at the
                // end of the frame.
                energyStoragePreview = Instantiate(energyStoragePrefab.gameObject);
                Destroy(energyStoragePreview.GetComponent<FuseBox>());
                Destroy(energyStoragePreview.GetComponentInChildren<TransformInteractionObject>());
            }

            energyStoragePreview.transform.position = hit.point;
            energyStoragePreview.transform.forward = hit.normal;
            energyStoragePreview.gameObject.SetActive(true);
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
        if (energyStoragePreview != null)
            energyStoragePreview.gameObject.SetActive(false);
    }

    private void CheckForCollisions()
    {
        // In predefined mode the free preview is always marked colliding, so it shows red and the
        // wall path in Use stays blocked.
        if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedSolarElements)
        {
            isColliding = true;
        }
        else
        {
            // Half-extents come from the preview collider's world-space bounds, and the box is
            // turned by the preview's rotation.
            Collider[] colliders = Physics.OverlapBox(energyStoragePreview.transform.position,
                               energyStoragePreview.GetComponent<Collider>().bounds.extents,
                               energyStoragePreview.transform.rotation);
            isColliding = colliders.Length > insideCollidersCount;
        }


        var previewRenderers = energyStoragePreview.GetComponentsInChildren<MeshRenderer>();
        foreach (var rend in previewRenderers)
        {
            // Renderer.materials hands out per-renderer material instances, so the tint does not
            // reach the prefab's shared materials.
            foreach (var mat in rend.materials)
            {
                mat.color = isColliding ? Color.red : Color.green;
            }
        }
    }
}
