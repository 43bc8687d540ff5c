/*
 * Plays electric-shock feedback: a sound, a camera shake and a vignette that fades in and then
 * out. New triggers are ignored until the whole sequence has finished.
 */
using DG.Tweening;
using UnityEngine;

public class DamageManager : Singleton<DamageManager>
{
    [SerializeField] private CameraShake playerCameraShake;

    [Header("Bloody vignette settings")]
    [SerializeField] private CanvasGroup damageCanvasOpacity;
    [SerializeField] private float fadeInDuration = 2.5f;
    [SerializeField] private float fadeOutDuration = 5.0f;

    private bool routineAvalible = true;

    public void TriggerDamage()
    {
        if (!routineAvalible)
        {
            return;
        }

        DamageRoutine();
    }

    private void DamageRoutine()
    {
        DependencyManager.audioManager.PlaySound(Sound.ElectricShock);
        routineAvalible = false;
        var sequence = DOTween.Sequence();
        sequence.AppendCallback(() =>
        {
            playerCameraShake.DoCameraShake();
        });
        sequence.Join(damageCanvasOpacity.DOFade(1f, fadeInDuration));
        // Each AppendInterval starts after the preceding fade, so with the defaults the vignette
        // fades in over 0–2.5 s, holds until 5 s, fades out until 10 s, and the flag resets at 15
        // s.
        sequence.AppendInterval(fadeInDuration);
        sequence.Append(damageCanvasOpacity.DOFade(0f, fadeOutDuration));
        sequence.AppendInterval(fadeOutDuration);
        sequence.AppendCallback(() =>
        {
            routineAvalible = true;
        });
    }
}
