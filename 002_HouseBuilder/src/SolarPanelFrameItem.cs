/*
 * Places a solar panel frame on a roof once the gameplay tutorial is passed. A preview follows the
 * aimed point plus localOffset, turns by a fixed step on an input action, and is tinted red or
 * green by an overlap test. Use relies on ShowPreview having run, since that sets isColliding; on
 * a free spot it spawns the frame with the chosen rotation, takes the item, plays sounds and
 * advances the frame installation objective. Hiding destroys the preview, which is rebuilt with
 * the kept rotation the next time it is shown.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SolarPanelFrameItem : UtilityItem
{
    public SolarPanelFrame solarPanelFramePrefab;
    public GameObject solarPanelFramePreviewPrefab;
    [Space]
    protected GameObject solarPanelFramePreview;
    protected bool isColliding;
    /// <summary>
    /// Hits allowed before colliding; OverlapBox gets no layer mask, so the preview's own collider
    /// counts among them.
    /// </summary>
    [SerializeField]
    protected int insideCollidersCount;


    [Space]
    [SerializeField]
    protected RotateAxis rotationAxis;
    [SerializeField]
    protected float rotationAngleStep;
    /// <summary>
    /// Kept while the preview is destroyed and rebuilt, and reset to identity after each placement.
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
            // Checked before spawning, so a blocked spot keeps the item and plays nothing.
            if (isColliding)
            {
                return;
            }

            SpawnSolarPanelFrame(hit.point);
            Singleton<InventoryController>.Instance.RemoveItem();
            // Two sounds play on each placement: this item sound and the one in
            // SpawnSolarPanelFrame.
            DependencyManager.audioManager.PlayItemSound(itemSound);

            if (particleEffect != null)
            {
                Instantiate(particleEffect, transform.position, Quaternion.identity);
            }
        }
    }

    private void SpawnSolarPanelFrame(Vector3 position)
    {
        if (isColliding)
        {
            return;
        }

        HidePreview();
        
        Destroy(solarPanelFramePreview);
        // The frame is placed with localOffset, where the preview sits.
        Instantiate(solarPanelFramePrefab, position + localOffset, FinalRotation);
        // The next frame starts again from identity rotation.
        FinalRotation = Quaternion.identity;

        DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);

        // The objective is counted only while a quest is active.
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarPanelFrameInstallation);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        // Before the tutorial is passed no preview is made, so isColliding keeps its last value.
        if (!TutorialManager.gameplayTutorialPassed)
            return;

        if (toolAction is Roof)
        {
            base.ShowPreview(toolAction, hit);

            if (solarPanelFramePreview == null)
            {
                solarPanelFramePreview = Instantiate(solarPanelFramePreviewPrefab);
                // A re-created preview keeps the rotation picked so far, which the frame is placed with.
                solarPanelFramePreview.transform.rotation = FinalRotation;
            }

            solarPanelFramePreview.transform.position = hit.point + localOffset;

            if (rotatingActionReference.action.WasPressedThisFrame())
            {
                RotatePreview();
            }
            solarPanelFramePreview.SetActive(true);
            CheckForCollisions();
        }
        else
        {
            // HidePreview destroys the preview, so it is rebuilt the next time a roof is aimed at.
            HidePreview();
        }
    }

    public override void HidePreview()
    {
        base.HidePreview();

        if (solarPanelFramePreview != null)
        {
            // The preview is destroyed rather than hidden, so the next frame re-creates it and the
            // collision check runs on a fresh object; its tinted material instances go with it.
            foreach (MeshRenderer meshRenderer in solarPanelFramePreview.GetComponentsInChildren<MeshRenderer>())
                foreach (Material material in meshRenderer.materials)
                    Destroy(material);
            Destroy(solarPanelFramePreview);
            solarPanelFramePreview = null;
        }
    }

    private void CheckForCollisions()
    {
        Collider[] collidersInside = Physics.OverlapBox(
            solarPanelFramePreview.transform.position,
            solarPanelFramePreview.GetComponent<Collider>().bounds.extents,
            solarPanelFramePreview.transform.rotation);

        // For example, with 1 allowed, the preview's own hit alone is fine, and a second hit marks
        // the spot as blocked.
        isColliding = collidersInside.Length > insideCollidersCount;

        MeshRenderer[] meshRenderers = solarPanelFramePreview.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            // renderer.materials gives per-renderer instances, and HidePreview destroys these
            // together with the preview.
            foreach (Material material in meshRenderer.materials)
            {
                if (isColliding)
                    material.color = Color.red;
                else
                    material.color = Color.green;
            }
        }
    }

    protected void RotatePreview()
    {
        // Right multiplication turns about the preview's local axis; with Y and a step of 45, two
        // presses from identity give 90.
        FinalRotation = solarPanelFramePreview.transform.rotation;
        Debug.Log("Odczytuje rotacje: " + FinalRotation.eulerAngles);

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
        solarPanelFramePreview.transform.rotation = FinalRotation;

        Debug.Log("Przypisuje rotacje: " + FinalRotation.eulerAngles);
    }
}
