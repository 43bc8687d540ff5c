/*
 * Paint bucket item with a lid and a liquid plane whose height follows the remaining paint. Start
 * positions the plane and treats a bucket already below one full unit as opened; otherwise a mouse
 * click removes the lid with a half-second tween. UsePaint takes usageAmount per call and never
 * goes below zero. The plane is placed between bottomPosition and topPosition by the fraction
 * currentUsingValue / item.usingUnit. The tool prompt offers taking paint only when the lid is
 * off, a paint roller is held and paint remains.
 */
using DG.Tweening;
using UnityEngine;

public class PaintBucket : ItemObject, IToolAction
{
    public GameObject lid;
    public GameObject liquidPlane;

    public Vector3 topPosition;
    public Vector3 bottomPosition;

    private bool isLidRemoved = false;

    public float usageAmount = 1;

    [SerializeField, Space]
    private Vector3 lidTargetPosition;
    
    void Start()
    {
        UpdateLiquidLevel();

        // A bucket with less than item.usingUnit left counts as already opened, so its lid is
        // hidden at once.
        if (currentUsingValue < item.usingUnit)
        {
            lid.SetActive(false);
            isLidRemoved = true;
        } 
    }

    void OnMouseDown()
    {
        if (!isLidRemoved)
        {
            RemoveLid();
        }
    }

    void RemoveLid()
    {
        if (lid != null)
        {
            var moveLid = DOTween.Sequence();
            // The lid slides to lidTargetPosition over 0.5 s, and the sequence's callback hides it
            // when the move ends.
            moveLid.Append(lid.transform.DOLocalMove(lidTargetPosition, 0.5f));
            moveLid.AppendCallback(() => { lid.SetActive(false); });

            // The flag is set at once rather than when the tween ends, so clicks during the
            // animation can't start another sequence.
            isLidRemoved = true;
            
            DependencyManager.audioManager.PlaySound(Sound.PowerStripButton);
            
            // During the PlaceItems_2 tutorial, opening the bucket moves the player on to the
            // wall-painting tutorial step.
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("PlaceItems_2"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowPaintWallTutorial_1();
            }
        }
    }
    
    public bool UsePaint()
    {
        // An empty bucket returns false so the caller can tell no paint was taken.
        if (currentUsingValue <= 0)
        {
            return false;
        }
        
        // Example: 0.5 left with usageAmount 1 gives Mathf.Max(0, -0.5) = 0, so the last use
        // succeeds with a partial amount.
        currentUsingValue = Mathf.Max(0f, currentUsingValue - usageAmount);

        // The level stops at zero, so the plane hides once the bucket is empty.
        if (currentUsingValue == 0)
        {
            liquidPlane.SetActive(false);
        }
        
        UpdateLiquidLevel();
        return true;
    }

    public void UpdateLiquidLevel()
    {
        if (liquidPlane != null)
        {
            // Example: usingUnit 10 with 4 left puts the plane 40% of the way from bottomPosition
            // to topPosition; Vector3.Lerp clamps the fraction to 0..1.
            float lerpPercent = currentUsingValue / item.usingUnit;
            liquidPlane.transform.localPosition = Vector3.Lerp(bottomPosition, topPosition, lerpPercent);
        }
    }

    public override void Interact()
    {
        // Picking the bucket up is blocked until the gameplay tutorial has been passed.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            return;
        }
        
        base.Interact();
    }

    public string GetToolPrompt()
    {        
        if (isLidRemoved)
        {
            // The colour turns red when the lid is off but no paint roller is held or the bucket
            // is empty.
            if (Singleton<InventoryController>.Instance.SpawnedItem is PaintRollerItem && currentUsingValue > 0)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToTakePaint", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
            }
            else
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
            }
        }
        else
        {
            ActionPrompt.actionColor = Color.white;
            return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToOpenBucket", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
        }
    }

    public override string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToPickUp", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact"));
    }
}
