/*
 * A bucket of joint compound whose fill level, the inherited currentUsingValue measured against
 * item.usingUnit, sets the height of a liquid plane between bottomPosition and topPosition. The
 * lid has to come off with a mouse click before the tool prompt offers taking compound with a
 * putty knife. Each UseJointCompound call drains usageAmount and reports whether any compound was
 * taken. Picking the bucket up does nothing until the gameplay tutorial is passed.
 */
using DG.Tweening;
using UnityEngine;

public class JointCompoundBucket : ItemObject, IToolAction
{
    public GameObject lid;
    public GameObject liquidPlane;
    public Vector3 topPosition;
    public Vector3 bottomPosition;

    public float usageAmount = 1f;

    private bool isLidRemoved;

    [Space]
    [SerializeField] private Vector3 lidTargetPosition;

    private void Start()
    {
        UpdateLiquidLevel();

        // A bucket that starts below a full unit starts with its lid off; for example, with
        // usingUnit 5 and a current value of 4, the lid is hidden.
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
            var lidRemoval = DOTween.Sequence();
            lidRemoval.Append(lid.transform.DOLocalMove(lidTargetPosition, 0.5f));
            lidRemoval.AppendCallback(() =>
            {
                lid.SetActive(false);
            });
            
            // The flag is set immediately rather than after the half-second lid tween, so a second
            // click cannot start the removal again.
            isLidRemoved = true;

            DependencyManager.audioManager.PlaySound(Sound.PowerStripButton);

            // Opening the bucket during the PlaceItems_1 tutorial step moves on to the
            // cover-channels tutorial.
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("PlaceItems_1"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowCoverChannelsTutorial_1();
            }
        }
    }

    public bool UseJointCompound()
    {
        // Refuses only when the level is already at or below zero; the last use stops it at zero.
        if (currentUsingValue <= 0) { return false; }

        // The level is clamped at zero; for example, 0.5 minus a usage of 1 gives 0, not -0.5.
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
            // The level becomes a fraction of one unit; with usingUnit 5 and a level of 2.5, the
            // plane sits halfway. Vector3.Lerp clamps the fraction, so a level above one unit
            // stays at topPosition.
            var percentage = currentUsingValue / item.usingUnit;

            liquidPlane.transform.localPosition = Vector3.Lerp(bottomPosition, topPosition, percentage);
        }
    }

    public override void Interact()
    {
        // Before the gameplay tutorial is passed, interacting does nothing.
        if (!TutorialManager.gameplayTutorialPassed) { return; }

        base.Interact();
    }

    public string GetToolPrompt()
    {
        if (isLidRemoved)
        {
            // An empty bucket shows the red no-tool prompt even when a putty knife is held.
            if (Singleton<InventoryController>.Instance.SpawnedItem is PuttyKnifeItem && currentUsingValue > 0)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToTakeJointCompound", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
            }
            else
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
            }
        }

        // While the lid is on, opening is offered whatever tool is held.
        ActionPrompt.actionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToOpenBucket", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Use"));
    }

    public override string GetInteractionPrompt()
    {
        ActionPrompt.interactionColor = Color.white;
        return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToPickUp", HouseBuilder.Player.PlayerInputBindingManager.GetKeyBind("Interact"));
    }
}
