/*
 * Tool for floor-standing lights. While aimed at a Floor, ShowPreview builds one preview copy,
 * places it at the hit plus localOffset, rotates it on the bound input and tints it red or green
 * by overlap. Use on a Floor then places the real prefab with the stored rotation, unless the last
 * check found a collision. It then removes the inventory item and destroys the preview, so the
 * next preview is rebuilt.
 */
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.InputSystem;

public class WorkLight : UtilityItem
{
    public GameObject lightPrefab;
    public GameObject lightPreviewPrefab;

    [Space]
    protected GameObject lightPreview;
    protected bool IsColliding;

    [SerializeField]
    protected int insideCollidersCount = 0; // ilo�� kolizji podczas przeci�gania obiektu etap podgl�du

    [SerializeField]
    protected RotateAxis rotationAxis;
    [SerializeField]
    protected float rotationAngleStep;
    /// <summary>
    /// Rotation carried from the preview to the spawned light; reset to identity after each
    /// placement.
    /// </summary>
    protected Quaternion FinalRotation = Quaternion.identity;

    [SerializeField]
    protected InputActionReference rotatingActionReference;

    [Space]
    public Vector3 localOffset;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Floor)
            SpawnWorkLight(hit.point, hit.normal);
    }

    public void SpawnWorkLight(Vector3 position, Vector3 normal)
    {
        if (IsColliding)
            return;

        HidePreview();
        Destroy(lightPreview);

        // Placement uses the rotation stored by RotateWorkLightPreview, not the preview's
        // transform.
        Instantiate(lightPrefab, position + localOffset, FinalRotation);
        FinalRotation = Quaternion.identity;
        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingLamp);

        if (particleEffect != null)
            Instantiate(particleEffect, transform.position, Quaternion.identity);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (toolAction is Floor)
        {
            base.ShowPreview(toolAction, hit);
            // Built once and reused, stripped of its AssemblingSpot component and BulbSingleSpot
            // children; only the root object's layer is set to PlayerIgnore.
            if (lightPreview == null)
            {
                lightPreview = Instantiate(lightPreviewPrefab == null ? lightPrefab : lightPreviewPrefab);
                if (lightPreview.TryGetComponent<AssemblingSpot>(out var lightAsSpot))
                    Destroy(lightAsSpot);

                foreach (var spot in lightPreview.GetComponentsInChildren<BulbSingleSpot>())
                    Destroy(spot.gameObject);

                lightPreview.layer = LayerMask.NameToLayer("PlayerIgnore");
            }

            lightPreview.transform.position = hit.point + localOffset;

            if (rotatingActionReference.action.WasPressedThisFrame())
                RotateWorkLightPreview();

            lightPreview.SetActive(true);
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
        if (lightPreview != null)
            lightPreview.SetActive(false);
    }

    private void CheckForCollisions()
    {
        // The box uses the preview's world bounds extents with no layer mask, so the preview's own
        // colliders can be counted too. IsColliding is set only when the hits exceed
        // insideCollidersCount; e.g. a threshold of 1 with 2 hits gives red.
        Collider[] hitColliders = Physics.OverlapBox(lightPreview.transform.position, lightPreview.GetComponent<Collider>().bounds.extents, lightPreview.transform.rotation);
        IsColliding = hitColliders.Length > insideCollidersCount;

        MeshRenderer[] meshRenderers = lightPreview.GetComponentsInChildren<MeshRenderer>();
        foreach (var meshRenderer in meshRenderers)
        {
            // Reading materials yields per-renderer instances, so the tint changes only the
            // preview, not the shared material assets.
            foreach (var material in meshRenderer.materials)
                material.color = IsColliding ? Color.red : Color.green;
        }
    }

    protected void RotateWorkLightPreview()
    {
        FinalRotation = lightPreview.transform.rotation;
        Debug.Log("Odczytuj� rotacje: " + FinalRotation.eulerAngles);

        Quaternion rotateDelta = Quaternion.identity;
        switch (rotationAxis)
        {
            case RotateAxis.X:
                rotateDelta = Quaternion.Euler(rotationAngleStep, 0f, 0f);
                break;
            case RotateAxis.Y:
                rotateDelta = Quaternion.Euler(0f, rotationAngleStep, 0f);
                break;
            case RotateAxis.Z:
                rotateDelta = Quaternion.Euler(0f, 0f, rotationAngleStep);
                break;
        }
        // Right-multiplying turns about the preview's local axis; with a 90-degree Y step, four
        // presses return it to the start.
        FinalRotation *= rotateDelta;
        lightPreview.transform.rotation = FinalRotation;

        Debug.Log("Przypisuj� rotacje: " + FinalRotation.eulerAngles);
    }
}
