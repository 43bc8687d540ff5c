/*
 * Unscrews a bulb while use is held on a BulbSingleSpot. Each Use call adds useInterval to a
 * progress counter shown as a fraction on the progress bar, and any other target releases the
 * action and resets the counter.
 */
using UnityEngine;

public class Hands : UtilityItem
{
    /// <summary>
    /// Seconds of accumulated use needed; with a useInterval of 0.1, twenty calls reach it.
    /// </summary>
    float _bulbUnscrewingTime = 2f;

    float _bulbUnscrewingProgress;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        BulbSingleSpot bulbSingleSpot = toolAction as BulbSingleSpot;
        if (bulbSingleSpot != null)
        {
            BulbHandAction(bulbSingleSpot);
        }
        else
        {
            Release();
        }
    }

    public override void Release()
    {
        base.Release();
        _bulbUnscrewingProgress = 0;
        DependencyManager.actionProgressManager.SetProgress(_bulbUnscrewingProgress);
        DependencyManager.audioManager.StopItemSound();
    }

    private void BulbHandAction(BulbSingleSpot bulbSingleSpot)
    {
        // A spot without an inserted bulb neither advances nor resets the progress.
        if (bulbSingleSpot.BulbInserted)
        {
            _bulbUnscrewingProgress += useInterval;

            DependencyManager.actionProgressManager.SetProgress(_bulbUnscrewingProgress / _bulbUnscrewingTime);
            DependencyManager.audioManager.PlayItemSound(itemSound);
            if (particleEffect != null)
                Instantiate(particleEffect, transform.position, Quaternion.identity);
            if (_bulbUnscrewingProgress >= _bulbUnscrewingTime)
            {
                // Release runs first so the bar and sound are reset before the bulb is toggled.
                Release();
                bulbSingleSpot.ToggleBulb();
            }
        }
    }
}
