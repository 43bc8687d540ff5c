/*
 * Places a cable splitter on a roof from a preview that follows the aimed point. The preview turns
 * by a fixed step on an input action and is tinted red when it overlaps more colliders than
 * allowed. ShowPreview must run before Use, since it creates the preview and sets the IsColliding
 * flag and the rotation that SpawnCableSplitter reads. Placement destroys the preview and takes
 * the item from the inventory.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SolarCableSplitterItem : UtilityItem
{
    public GameObject splitterPrefab;
    public GameObject splitterPreviewPrefab;
    [Space]
    protected GameObject splitterPreview;
    protected bool IsColliding;
    /// <summary>
    /// Hits allowed before the preview counts as colliding. OverlapBox gets no layer mask, so the
    /// preview's own collider is among the hits; with 1, one hit is fine and two mean colliding.
    /// </summary>
    [SerializeField]
    protected int insideCollidersCount;

    [SerializeField]
    protected RotateAxis rotationAxis;
    [SerializeField]
    protected float rotationAngleStep;
    /// <summary>
    /// Rotation the splitter is placed with; it is reset to identity after each placement.
    /// </summary>
    protected Quaternion FinalRotation = Quaternion.identity;

    [SerializeField]
    protected InputActionReference rotatingActionReference;
    [Space]
    public Vector3 localOffset;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Roof)
        {
            SpawnCableSplitter(hit.point, hit.normal);
        }
    }

    public void SpawnCableSplitter(Vector3 position, Vector3 normal)
    {
        // A blocked placement leaves the preview and the inventory item untouched.
        if (IsColliding)
        {
            return;
        }

        HidePreview();
        
        // Destroying the preview makes the next ShowPreview build a new one with the prefab's own
        // rotation.
        Destroy(splitterPreview);
        // Uses the same offset as the preview, so the splitter lands where the preview sat.
        Instantiate(splitterPrefab, position + localOffset , FinalRotation);
        FinalRotation = Quaternion.identity;

        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingLamp);

        if (particleEffect != null)
        {
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Roof)
        {
            base.ShowPreview(toolAction, hit);

            if (splitterPreview == null)
            {
                splitterPreview = Instantiate(splitterPreviewPrefab == null ? splitterPrefab : splitterPreviewPrefab);
                splitterPreview.layer = LayerMask.NameToLayer("PlayerIgnore");
            }

            splitterPreview.transform.position = hit.point + localOffset;

            // One rotation step per press, checked on each frame the preview is shown.
            if (rotatingActionReference.action.WasPressedThisFrame())
            {
                RotatePreview();
            }
            splitterPreview.SetActive(true);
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

        if (splitterPreview != null)
            splitterPreview.SetActive(false);
    }

    private void CheckForCollisions()
    {
        // Bounds extents are world-space axis-aligned half-sizes, combined here with the preview's
        // rotation.
        Collider[] collidersInside = Physics.OverlapBox(
            splitterPreview.transform.position,
            splitterPreview.GetComponent<Collider>().bounds.extents,
            splitterPreview.transform.rotation);

        IsColliding = collidersInside.Length > insideCollidersCount;

        MeshRenderer[] meshRenderers = splitterPreview.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            // renderer.materials yields per-renderer material instances, so the tint does not
            // change the shared prefab materials.
            foreach (Material material in meshRenderer.materials)
            {
                if (IsColliding)
                    material.color = Color.red;
                else
                    material.color = Color.green;
            }
        }
    }

    protected void RotatePreview()
    {
        // Starts from the preview's current rotation and multiplies on the right, so it turns
        // about the preview's local axis; for example, Y with a 90 step from identity gives 90,
        // then 180 on the next press.
        FinalRotation = splitterPreview.transform.rotation;
        Debug.Log("Odczytuj� rotacje: " + FinalRotation.eulerAngles);

        Quaternion rotationChange = Quaternion.identity;

        switch (rotationAxis)
        {
            case RotateAxis.X:
                rotationChange = Quaternion.Euler(
                    rotationAngleStep,
                    0,
                    0);
                break;

            case RotateAxis.Y:
                rotationChange = Quaternion.Euler(
                    0,
                    rotationAngleStep,
                    0);
                break;

            case RotateAxis.Z:
                rotationChange = Quaternion.Euler(
                    0,
                    0,
                    rotationAngleStep);
                break;
        }

        FinalRotation *= rotationChange;
        splitterPreview.transform.rotation = FinalRotation;

        Debug.Log("Przypisuj� rotacje: " + FinalRotation.eulerAngles);
    }
}
