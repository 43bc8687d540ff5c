/*
 * Places an extension cord on a floor with a previewed pose that can be rotated. On each call,
 * ShowPreview moves a single reused preview to the floor hit plus localOffset. It turns the
 * preview by one step when the rotate action was pressed this frame, and refreshes IsColliding
 * from an overlap test. On a floor, Use spawns the real cord with FinalRotation unless that flag
 * is set, then consumes the item. Use ignores other targets, and ShowPreview hides the preview for
 * them.
 */
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.InputSystem;

public class ExtensionCordItem : UtilityItem
{
    public GameObject cordPrefab;
    public GameObject cordPreviewPrefab;
    [Space]
    protected GameObject cordPreview;
    protected bool IsColliding;
    [SerializeField] protected int insideCollidersCount = 0;
    [SerializeField] protected RotateAxis rotationAxis;
    [SerializeField] protected float rotationAngleStep;
    /// <summary>
    /// Rotation the next cord will be spawned with; it changes only in RotateCordPreview and on
    /// spawn.
    /// </summary>
    protected Quaternion FinalRotation = Quaternion.identity;
    [SerializeField] protected InputActionReference rotatingActionReference;
    [Space]
    public Vector3 localOffset;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        Floor floor = toolAction as Floor;
        if (floor != null)
        {
            SpawnExtensionCord(hit.point, hit.normal);
        }
    }

    public void SpawnExtensionCord(Vector3 position, Vector3 normal)
    {
        if (IsColliding)
            return;

        HidePreview();
        Destroy(cordPreview);
        // localOffset is added as is, whatever the hit normal.
        Instantiate(cordPrefab, position + localOffset, FinalRotation);
        // Rotation is reset so the next cord starts unrotated, as its fresh preview does.
        FinalRotation = Quaternion.identity;
        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingLamp);
        if (particleEffect != null)
            Instantiate(particleEffect, transform.position, Quaternion.identity);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        Floor floor = toolAction as Floor;
        if (floor != null)
        {
            base.ShowPreview(toolAction, hit);

            if (cordPreview == null)
            {
                // Falls back to the real prefab when no preview prefab is set, then strips the
                // AssemblingSpot and every BulbSingleSpot child object; only the root object is
                // moved to the PlayerIgnore layer.
                cordPreview = Instantiate(cordPreviewPrefab == null ? cordPrefab : cordPreviewPrefab);
                if (cordPreview.TryGetComponent<AssemblingSpot>(out var spot))
                {
                    Destroy(spot);
                }

                foreach (var single in cordPreview.GetComponentsInChildren<BulbSingleSpot>())
                {
                    Destroy(single.gameObject);
                }

                cordPreview.layer = LayerMask.NameToLayer("PlayerIgnore");
            }

            cordPreview.transform.position = hit.point + localOffset;
            // Read once per ShowPreview call, so one press gives one rotation step.
            if (rotatingActionReference.action.WasPressedThisFrame())
            {
                RotateCordPreview();
            }

            cordPreview.SetActive(true);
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
        if (cordPreview != null)
            cordPreview.SetActive(false);
    }

    private void CheckForCollisions()
    {
        Collider[] colliders = Physics.OverlapBox(cordPreview.transform.position,
                               cordPreview.GetComponent<Collider>().bounds.extents,
                               cordPreview.transform.rotation);
        // With insideCollidersCount 1, a second overlapping collider marks the spot blocked and
        // tints the preview red.
        IsColliding = colliders.Length > insideCollidersCount;

        var previewRenderers = cordPreview.GetComponentsInChildren<MeshRenderer>();
        foreach (var rend in previewRenderers)
        {
            foreach (var mat in rend.materials)
            {
                mat.color = IsColliding ? Color.red : Color.green;
            }
        }
    }

    protected void RotateCordPreview()
    {
        // Starts from the preview's current rotation, so steps accumulate: with a Y step of 45,
        // four presses reach 180 degrees.
        FinalRotation = cordPreview.transform.rotation;
        Debug.Log("Odczytuję rotacje: " + FinalRotation.eulerAngles);
        Quaternion rotationBy45Degrees = Quaternion.identity;
        switch (rotationAxis)
        {
            case RotateAxis.X:
                {
                    rotationBy45Degrees = Quaternion.Euler(rotationAngleStep, 0, 0);
                    break;
                }
            case RotateAxis.Y:
                rotationBy45Degrees = Quaternion.Euler(0, rotationAngleStep, 0);
                break;
            case RotateAxis.Z:
                rotationBy45Degrees = Quaternion.Euler(0, 0, rotationAngleStep);
                break;
        }

        // Right-multiplying applies the step about the preview's own axis rather than the world
        // axis.
        FinalRotation *= rotationBy45Degrees;
        cordPreview.transform.rotation = FinalRotation;
        Debug.Log("Przypisuję rotacje: " + FinalRotation.eulerAngles);
    }
}
