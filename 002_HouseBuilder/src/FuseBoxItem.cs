/*
 * Places a fuse box in one of three modes, tested in order. Before the gameplay tutorial is
 * passed, it goes only onto the tutorial marker. While the current quest uses a predefined fuse
 * box, it goes only onto the quest marker. Otherwise it can go anywhere on a wall that the preview
 * shows as free. Outside the tutorial, placement also requires DiggingController to report
 * CanPlaceFuseBox, and shows a power-source hint instead when it does not. ShowPreview keeps one
 * reused wall preview whose overlap test sets isColliding, which Use reads for free placement.
 */
using UnityEngine;

public class FuseBoxItem : UtilityItem
{
    public FuseBox fuseBoxPrefab;
    [Space]
    protected GameObject fuseBoxPreview;
    protected bool isColliding;
    /// <summary>
    /// Overlaps allowed before a spot counts as blocked; with 2, a third collider blocks it.
    /// </summary>
    [SerializeField] protected int insideCollidersCount = 0;
    [Space]
    public Vector3 localOffset;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        // Tutorial mode accepts only the tutorial marker, silently ignores any other target and
        // skips the power check.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            FuseBoxTutorialPreview fuseBoxTutorialPreview = toolAction as FuseBoxTutorialPreview;
            if (fuseBoxTutorialPreview != null)
            {
                SpawnTutorialFuseBox(fuseBoxTutorialPreview.transform.position, fuseBoxTutorialPreview.transform.rotation);
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
            }
        }
        else if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedFuseBox)
        {
            FuseBoxQuestPreview fuseBoxQuestPreview = toolAction as FuseBoxQuestPreview;
            if (fuseBoxQuestPreview != null)
            {
                // Checked before anything is spawned or consumed, so without power the item stays
                // in the inventory.
                if (!Singleton<DiggingController>.Instance.CanPlaceFuseBox)
                {
                    if (TutorialManager.gameplayTutorialPassed)
                        Singleton<TutorialManager>.Instance.ShowTutorial("PowerSourceNotConnectedTutorial");
                    return;
                }
                // The box takes the marker's exact pose, and the marker is hidden afterwards.
                SpawnFuseBox(fuseBoxQuestPreview.transform.position, fuseBoxQuestPreview.transform.rotation);
                fuseBoxQuestPreview.gameObject.SetActive(false);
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
                // Uses the flag from the last preview check; the power check comes second, so a
                // blocked spot gives no hint.
                if (isColliding)
                    return;

                if (!Singleton<DiggingController>.Instance.CanPlaceFuseBox)
                {
                    if (TutorialManager.gameplayTutorialPassed)
                        Singleton<TutorialManager>.Instance.ShowTutorial("PowerSourceNotConnectedTutorial");
                    return;
                }

                SpawnFuseBox(hit.point, hit.normal);
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
            }
        }
    }

    private void SpawnFuseBox(Vector3 position, Vector3 normal)
    {
        // Repeats the collision check for any other caller; the box faces out along the wall
        // normal, 0.01 units off the surface and moved by localOffset as the preview is.
        if (isColliding)
            return;

        // The preview is destroyed rather than hidden, so the next ShowPreview builds a fresh
        // copy.
        HidePreview();
        Destroy(fuseBoxPreview);
        // Example: localOffset (0.1, 0.05, 0) on a wall with normal (0, 0, -1); the normal's x and
        // y are zero, which counts as positive, so the offset keeps its sign and the total shift
        // is (0.1, 0.05, -0.01).
        position += normal * 0.01f + new Vector3(normal.x >= 0 ? localOffset.x : -localOffset.x, normal.y >= 0 ? localOffset.y : -localOffset.y, normal.z >= 0 ? localOffset.z : -localOffset.z); // odsunięcie z racji, że model fix boxa był mniejszy o rozmiar muru
        FuseBox spawnedBox = Instantiate(fuseBoxPrefab, position, Quaternion.identity);
        spawnedBox.transform.forward = normal;
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
    }

    /// <summary>
    /// Quest-marker path: no offset, no collision check and no preview cleanup.
    /// </summary>
    private void SpawnFuseBox(Vector3 position, Quaternion rotation)
    {
        FuseBox spawnedBox = Instantiate(fuseBoxPrefab, position, rotation);
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
    }

    /// <summary>
    /// Also hides the tutorial marker and advances the tutorial to its next fuse box step; the
    /// quest objective still counts if a quest is active.
    /// </summary>
    private void SpawnTutorialFuseBox(Vector3 position, Quaternion rotation)
    {
        FuseBox spawnedBox = Instantiate(fuseBoxPrefab, position, rotation);
        Singleton<GameplayTutorialController>.Instance.fuseBoxTutorialPreview.SetActive(false);
        Singleton<GameplayTutorialController>.Instance.ShowFuseBoxTutorial_2();
        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FuseBoxInstallation);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (!TutorialManager.gameplayTutorialPassed)
            return;

        Wall wall = toolAction as Wall;
        if (wall != null)
        {
            Vector3 adjustedLocalOffset = new Vector3(
                hit.normal.x >= 0 ? localOffset.x : -localOffset.x,
                hit.normal.y >= 0 ? localOffset.y : -localOffset.y,
                hit.normal.z >= 0 ? localOffset.z : -localOffset.z);
            // Shifted the same way as in SpawnFuseBox so the preview and the box line up;
            // base.ShowPreview receives the shifted hit.
            hit.point = hit.point + hit.normal * 0.01f + adjustedLocalOffset; // odsunięcie z racji, że model fix boxa był mniejszy o rozmiar muru

            base.ShowPreview(toolAction, hit);

            if (fuseBoxPreview == null)
            {
                // Built once and reused; the copy loses its FuseBox and TransformInteractionObject
                // components, and Unity's Destroy acts at the end of the frame.
                fuseBoxPreview = Instantiate(fuseBoxPrefab.gameObject);
                Destroy(fuseBoxPreview.GetComponent<FuseBox>());
                Destroy(fuseBoxPreview.GetComponentInChildren<TransformInteractionObject>());
            }

            fuseBoxPreview.transform.position = hit.point;
            fuseBoxPreview.transform.forward = hit.normal;
            fuseBoxPreview.gameObject.SetActive(true);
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
        if (fuseBoxPreview != null)
            fuseBoxPreview.gameObject.SetActive(false);
    }

    private void CheckForCollisions()
    {
        // In predefined mode the free preview is forced red and blocked, so placement must go
        // through the quest marker.
        if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedFuseBox)
        {
            isColliding = true;
        }
        else
        {
            // Half-extents come from the preview collider's world-space bounds, and the box is
            // turned by the preview's rotation.
            Collider[] colliders = Physics.OverlapBox(fuseBoxPreview.transform.position,
                               fuseBoxPreview.GetComponent<Collider>().bounds.extents,
                               fuseBoxPreview.transform.rotation);
            isColliding = colliders.Length > insideCollidersCount;
        }

        var previewRenderers = fuseBoxPreview.GetComponentsInChildren<MeshRenderer>();
        foreach (var rend in previewRenderers)
        {
            // materials returns per-renderer instances, so the prefab's shared materials keep
            // their colour.
            foreach (var mat in rend.materials)
            {
                mat.color = isColliding ? Color.red : Color.green;
            }
        }
    }
}
