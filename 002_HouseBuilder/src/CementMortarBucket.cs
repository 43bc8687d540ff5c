/*
 * Models a mortar bucket whose fill level is currentUsingValue measured against item.usingUnit.
 * The liquid surface is placed between bottomPosition and topPosition in proportion to that ratio.
 * The lid blocks scooping until a click tweens it to lidTargetPosition and hides it, and a bucket
 * that starts below full has no lid at all. UseCementMortar takes usageAmount per scoop and
 * refreshes the surface, while the prompts change with lid state and the equipped tool.
 */
using DG.Tweening;
using HouseBuilder.Player;
using UnityEngine;

public class CementMortarBucket : ItemObject, IToolAction
{
    public GameObject lid;
    public GameObject liquidPlane;
    public Vector3 topPosition;
    public Vector3 bottomPosition;
    public float usageAmount = 1f;
    /// <summary>
    /// Gates both the click handler and the tool prompt; nothing in this class sets it back to
    /// false.
    /// </summary>
    private bool isLidRemoved;
    
    [Space]
    [SerializeField] private Vector3 lidTargetPosition;

    private void Start()
    {
        UpdateLiquidLevel();

        // A bucket that is already partly used starts open: for example, a level of 3 with
        // usingUnit 5 hides the lid at once.
        if (currentUsingValue < item.usingUnit)
        {
            lid.SetActive(false);
            isLidRemoved = true;
        }
    }

    private void OnMouseDown()
    {
        if (!isLidRemoved)
        {
            RemoveLid();
        }
    }

    private void RemoveLid()
    {
        if (lid != null)
        {
            Sequence moveAway = DOTween.Sequence();
            moveAway.Append(lid.transform.DOLocalMove(lidTargetPosition, 0.5f))
                .AppendCallback(() => lid.SetActive(false));
            // Set at once rather than in the tween callback, so a second click during the 0.5
            // second move does not start another sequence.
            isLidRemoved = true;
            DependencyManager.audioManager.PlaySound(Sound.PowerStripButton);
        }
    }
    
    public bool UseCementMortar()
    {
        // An empty bucket yields nothing; a positive level below usageAmount yields its last scoop
        // and stops at zero.
        if (currentUsingValue <= 0)
            return false;

        currentUsingValue = Mathf.Max(0f, currentUsingValue - usageAmount);
        // The surface is hidden once the level reaches zero. With usageAmount 1 and a level of 2.5
        // the level goes 1.5, 0.5, 0 and the surface is hidden.
        if (currentUsingValue == 0) liquidPlane.SetActive(false);
        UpdateLiquidLevel();

        return true;
    }
    
    public void UpdateLiquidLevel()
    {
        if (liquidPlane != null)
        {
            // A level of 2.5 with usingUnit 5 gives 0.5, placing the surface midway between
            // bottomPosition and topPosition. Vector3.Lerp clamps values above 1 to the top.
            float normalizedValue = currentUsingValue / item.usingUnit;
            liquidPlane.transform.localPosition = Vector3.Lerp(bottomPosition, topPosition, normalizedValue);
        }
    }
    
    public override void Interact()
    {
        // Until the gameplay tutorial is passed, the bucket ignores interaction entirely, so it
        // cannot be picked up.
        if(TutorialManager.gameplayTutorialPassed == false) return;
        base.Interact();
    }
    
    public string GetToolPrompt()
    {
        if (isLidRemoved)
        {
            // Scooping needs both the trowel in hand and some mortar left; otherwise the
            // prompt turns red.
            if (InventoryController.Instance.SpawnedItem is TrowelItem && currentUsingValue > 0)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter(
                    "PressXToTakeCementMortar",
                    PlayerInputBindingManager.GetKeyBind("Use"));
            }
            
            ActionPrompt.actionColor = Color.red;
            return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
        }
        ActionPrompt.actionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter(
            "PressXToOpenBucket", PlayerInputBindingManager.GetKeyBind("Use"));
    }
    public override string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter(
            "PressXToPickUp", PlayerInputBindingManager.GetKeyBind("Interact"));
    }
}
