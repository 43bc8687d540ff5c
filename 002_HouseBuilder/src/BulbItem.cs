/*
 * Toggles a BulbSingleSpot after repeated Use calls add up enough time, and shows that progress on
 * the shared progress bar. Release resets the progress.
 */
using UnityEngine;

public class BulbItem : UtilityItem
{
    public LayerMask bulbSlotLayer;

    private float bulbInsertingProgress;
    private float bulbInsertingTime = 2f;
    
    public override void Use(IToolAction toolItem, RaycastHit hit)
    {
        if (toolItem is BulbSingleSpot spot)
        {
            // Before the gameplay tutorial is passed, this works only while the Bulb tutorial is
            // current.
            if(TutorialManager.gameplayTutorialPassed == false)
                if(Singleton<TutorialManager>.Instance.IsCurrentTutorial("Bulb") == false)
                    return;

            // Each call adds useInterval. If it were 0.5, the fourth call would reach the 2-second
            // threshold and the progress ratio would read 1.
            bulbInsertingProgress += useInterval;

            DependencyManager.actionProgressManager.SetProgress(bulbInsertingProgress / bulbInsertingTime);
            DependencyManager.audioManager.PlayItemSound(itemSound);

            if (particleEffect != null)
            {
                Instantiate(particleEffect, transform.position, Quaternion.identity);
            }

            if (bulbInsertingProgress >= bulbInsertingTime)
            {
                Release();
                spot.ToggleBulb();
            }
        }
        else
        {
            Release();
        }
    }

    public override void Release()
    {
        base.Release();
        
        bulbInsertingProgress = 0f;
        DependencyManager.actionProgressManager.SetProgress(bulbInsertingProgress);
        DependencyManager.audioManager.StopItemSound();
    }
}
