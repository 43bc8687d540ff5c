/*
 * Keeps track of whether a bulb sits in this socket and toggles it through Bulb's screw-in and
 * screw-out animations. A lit bulb cannot be removed. The tool prompt depends on whether a bulb
 * item is equipped and on the inserted flag. BulbUpdated is raised after each screw-in or unscrew,
 * but not when removal is refused.
 */
using HouseBuilder.Player;
using UnityEngine;

public class BulbSingleSpot : MonoBehaviour, IToolAction
{
    public Bulb bulb;
    public bool BulbInserted = false;

    public event System.Action BulbUpdated;

    public void ToggleBulb()
    {
        if (BulbInserted)
        {
            // A lit bulb is refused, and the early return also skips BulbUpdated.
            if (bulb.IsOn)
            {
                // The unscrewing hint appears only after the gameplay tutorial has been passed.
                if (TutorialManager.gameplayTutorialPassed)
                {
                    Singleton<TutorialManager>.Instance.ShowTutorial("BulbUnscrewing_1", null, null);
                }
                return;
            }
            else
            {
                bulb.AnimateUnscrewing();
                // The flag flips at once while the animation is still running, so prompts and
                // listeners see the new state before bulb.isAnimating clears; this method does not
                // check isAnimating.
                BulbInserted = false;
            }
        }
        else
        {
            bulb.AnimateScrewing();
            BulbInserted = true;

            // Screwing in a bulb during the "Bulb" tutorial step moves the tutorial on to the fuse
            // step.
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("Bulb"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowFuseTutorial();
            }
        }

        BulbUpdated?.Invoke();
    }

    public string GetToolPrompt()
    {
        if (Singleton<InventoryController>.Instance.SpawnedItem is BulbItem)
        {
            ActionPrompt.actionColor = Color.white;
            if (!BulbInserted)
            {
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("HoldXToInsertBulb", PlayerInputBindingManager.GetKeyBind("Use"));
            }
            else
            {
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("HoldXToRemoveBulb", PlayerInputBindingManager.GetKeyBind("Use"));
            }
        }
        else
        {
            // Without a bulb equipped, removing an inserted bulb is still offered; inserting one
            // shows the red no-tool prompt.
            if (BulbInserted)
            {
                ActionPrompt.actionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("HoldXToRemoveBulb", PlayerInputBindingManager.GetKeyBind("Use"));
            }
            else
            {
                ActionPrompt.actionColor = Color.red;
                return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
            }
        }
    }
}
