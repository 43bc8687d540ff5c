/*
 * Places lamps on walls in one of three modes chosen in Use. Before the gameplay tutorial is
 * passed, only the tutorial marker accepts a lamp; in predefined-lamp quests, only a quest marker
 * does; otherwise, any wall point does. The base SpawnLamp overloads perform the shared cleanup of
 * ghost, inventory, sound and particles, but create no lamp object; only SpawnTutorialLamp
 * instantiates lampPrefab here. ShowPreview builds one reusable ghost and checks it for
 * collisions, and RotateLampPreview turns that ghost in fixed steps, keeping the result in
 * FinalRotation.
 */
using HouseBuilder.Assembling;
using UnityEngine.InputSystem;
using UnityEngine;
 
public class LampItem : UtilityItem
{
    public LampPlacingType lampPlacingType;
    [Space]
    public GameObject lampPrefab;
    public GameObject lampPreviewPrefab;
    [Space]
    protected GameObject LampPreview;
    protected bool IsColliding;
    /// <summary>
    /// Overlap tolerance for the ghost. More colliders than this count as blocked, for example 2
    /// colliders against a value of 1.
    /// </summary>
    [SerializeField] protected int insideCollidersCount;
    /// <summary>
    /// Axis and angle step that RotateLampPreview applies on each call.
    /// </summary>
    [SerializeField] protected RotateAxis rotationAxis;
    [SerializeField] protected float rotationAngleStep;
    /// <summary>
    /// Rotation of the ghost after the last RotateLampPreview call; starts as identity.
    /// </summary>
    protected Quaternion FinalRotation = Quaternion.identity;
    [SerializeField] protected InputActionReference rotatingActionReference;
    [Space]
    public Vector3 localOffset; 

    
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        // Until the gameplay tutorial is passed, the only accepted target is the tutorial marker;
        // every other target returns without effect.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            if (toolAction is WallSingleLampTutorialPreview wallSingleLampTutorialPreview)
            {
                SpawnTutorialLamp(wallSingleLampTutorialPreview.transform.position, wallSingleLampTutorialPreview.transform.rotation);
            }

            return;
        }
        
        if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedLamps)
        {
            if (toolAction is WallSingleLampQuestPreview wallSingleLampQuestPreview)
            {
                // Only the WallSingleLampItem subtype may fill a quest marker; other lamp items
                // clicking on it do nothing.
                if (this is WallSingleLampItem)
                {
                    SpawnLamp(wallSingleLampQuestPreview.transform.position, wallSingleLampQuestPreview.transform.rotation);
                    wallSingleLampQuestPreview.gameObject.SetActive(false);
                }
    
            }
            else if (TutorialManager.gameplayTutorialPassed)
            {
                // This branch is reached only after the tutorial check above has passed, so the
                // wrong-placement hint always shows for a non-marker target.
                Singleton<TutorialManager>.Instance.ShowTutorial("WrongPlacement");
            }
        }
        else
        {
            // Free mode passes the hit point and normal to the overridable SpawnLamp.
            if (toolAction is Wall)
            {
                SpawnLamp(hit.point, hit.normal);
            }
        }
    }

    /// <summary>
    /// Shared placement bookkeeping: hides and destroys the ghost, removes the held item and plays
    /// feedback. It creates no lamp object itself.
    /// </summary>
    public virtual void SpawnLamp(Vector3 position, Vector3 normal)
    {
        HidePreview();
        Destroy(LampPreview);
        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingLamp);
        if (particleEffect != null)
        {
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Same bookkeeping for a known pose, such as a quest marker's.
    /// </summary>
    public virtual void SpawnLamp(Vector3 position, Quaternion rotation)
    {
        HidePreview();
        Destroy(LampPreview);
        Singleton<InventoryController>.Instance.RemoveItem();
        DependencyManager.audioManager.PlaySound(Sound.PlacingLamp); 
        if (particleEffect != null)
        {
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Tutorial placement: the lamp is created at the marker's pose, the marker is hidden, and the
    /// tutorial moves on to its hole saw step. The quest objective is then counted if a quest is
    /// running.
    /// </summary>
    private void SpawnTutorialLamp(Vector3 position, Quaternion rotation)
    {
        Instantiate(lampPrefab, position, rotation);
        Singleton<InventoryController>.Instance.RemoveItem();
        Singleton<GameplayTutorialController>.Instance.wallSingleLampTutorialPreview.SetActive(false);
        Singleton<GameplayTutorialController>.Instance.ShowHoleSawTutorial_1();
        
        if (QuestManager.currentQuest != null)
        {
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.WallSingleLampInstallation);
        }
        
        DependencyManager.audioManager.PlaySound(Sound.PlacingLamp); 
        if (particleEffect != null)
        {
            Instantiate(particleEffect, transform.position, Quaternion.identity);
        }
    }


    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        // No ghost is shown before the gameplay tutorial is passed.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            return;
        }
        
        base.ShowPreview(toolAction, hit);
        if (LampPreview == null)
        {
            // Falls back to the real lamp prefab when no dedicated preview prefab is set.
            // AssemblingSpot and BulbSingleSpot parts are stripped from the copy.
            LampPreview = Instantiate(lampPreviewPrefab == null ? lampPrefab : lampPreviewPrefab);
            if (LampPreview.TryGetComponent(out AssemblingSpot assemblingSpot))
            {
                Destroy(assemblingSpot);
            }
            foreach (var bulbSpot in LampPreview.GetComponentsInChildren<BulbSingleSpot>())
            {
                Destroy(bulbSpot.gameObject);
            }
            // Sets the layer on the root object only; child objects keep their own layers.
            LampPreview.layer = LayerMask.NameToLayer("PlayerIgnore");
        }
 
        // The collision state and tint are refreshed on every preview call.
        CheckForCollisions();
    }

 
    public override void HidePreview()
    {
        base.HidePreview();
        if (LampPreview != null)
        {
            LampPreview.SetActive(false);
        }
    }
        
    private void CheckForCollisions()
    {
        // In predefined-lamp quests, every lamp except FloorSingleLampItem is forced into the
        // colliding state, so its ghost shows red.
        if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedLamps && this is not FloorSingleLampItem)
        {
            IsColliding = true;
        }
        else
        {
            // Oriented box at the ghost's pose, sized by the world bounds extents of its collider.
            // A collider count above insideCollidersCount marks the ghost as blocked.
            var colliders = Physics.OverlapBox(LampPreview.transform.position, LampPreview.GetComponent<Collider>().bounds.extents, LampPreview.transform.rotation);
            IsColliding = colliders.Length > insideCollidersCount;
        }
      
        var lampRenderers = LampPreview.GetComponentsInChildren<MeshRenderer>(); 
 
        foreach (var lampRenderer in lampRenderers)
        {
            foreach (var mat in lampRenderer.materials)
            {
                mat.color = IsColliding ? Color.red : Color.green;
            } 
        }
    }
    

    /// <summary>
    /// Turns the ghost one step about the chosen axis, on top of its current rotation.
    /// </summary>
    protected void RotateLampPreview()
    {
  
        // Reads the live rotation first, so rotation applied to the ghost elsewhere is kept rather
        // than overwritten by an older FinalRotation.
        FinalRotation = LampPreview.transform.rotation;
        Debug.Log("Odczytuję rotacje: " + FinalRotation.eulerAngles);
        
        // Defaults to identity, so an axis value other than X, Y or Z leaves the rotation
        // unchanged.
        Quaternion newRotation = Quaternion.identity;
        switch (rotationAxis)
        {
            case RotateAxis.X:
                newRotation = Quaternion.Euler(rotationAngleStep, 0, 0);
                break;
            case RotateAxis.Y:
                newRotation = Quaternion.Euler(0, rotationAngleStep, 0);
                break;
            case RotateAxis.Z:
                newRotation = Quaternion.Euler(0, 0, rotationAngleStep);
                break;
        }
        // Multiplying on the right applies the step in the ghost's local frame. With a 90 degree Y
        // step, identity becomes 90 degrees of yaw, and the next call gives 180.
        FinalRotation *= newRotation;
 
        LampPreview.transform.rotation =  FinalRotation;
        Debug.Log("Przypisuję rotacje: " + FinalRotation.eulerAngles);
    }
}
