/*
 * Drives a bulb's visible state by switching the light object and the shade's emission colour, and
 * plays a random flicker that ends by blowing a given fuse. It also tweens the bulb into and out
 * of its socket. Screwing in removes the held inventory item and, once the tween finishes, records
 * the stat and advances the bulb-installation quest objective; unscrewing takes that objective
 * back and returns the bulb item to the inventory. isAnimating stays true from the start of either
 * screw animation until its final callback. blinkSequence keeps the latest flicker so
 * StopLightBlinking can kill it.
 */
using DG.Tweening;
using UnityEngine;

public class Bulb : MonoBehaviour
{
    [SerializeField] private Light light;
    [SerializeField] private Item bulbItem;
    [SerializeField] private MeshRenderer bulbShade;

    /// <summary>
    /// Only the most recent flicker is kept, so a second call to BlinkTheLightAndBlowFuse replaces
    /// the reference and StopLightBlinking can then kill only that newer sequence.
    /// </summary>
    private Sequence blinkSequence;

    [HideInInspector]
    public bool isAnimating = false;

    [Space]
    [SerializeField] private Vector3 screwedPosition;
    [SerializeField] private Vector3 unscrewedPosition;

    /// <summary>
    /// Reads activeInHierarchy, so the bulb also reports off when any parent object is inactive.
    /// </summary>
    public bool IsOn => light.gameObject.activeInHierarchy;

    public void SetLightState(bool state)
    {
        light.gameObject.SetActive(state);

        if (bulbShade != null)
        {
            if (state)
            {
                // The emission keyword has to be enabled for _EmissionColor to glow; turning off
                // only sets the colour to black and leaves the keyword on.
                bulbShade.material.EnableKeyword("_EMISSION");
                bulbShade.material.SetColor("_EmissionColor", Color.yellow);
            }
            else
            {
                bulbShade.material.SetColor("_EmissionColor", Color.black);
            }
        }
    }

    public void BlinkTheLightAndBlowFuse(Fuse fuse)
    {
        // The integer Random.Range excludes its maximum, so there are 3 to 9 flickers. For
        // example, 3 flickers of 0.3 s on and 0.4 s off blow the fuse after 2.1 s.
        int blinkCount = Random.Range(3, 10);
        var sequence = blinkSequence = DOTween.Sequence();

        for (int i = 0; i < blinkCount; i++)
        {
            float onTime = Random.Range(0.1f, 0.5f);
            float offTime = Random.Range(0.1f, 0.7f);

            sequence.AppendCallback(() =>
            {
                light.gameObject.SetActive(true);
                if (bulbShade != null)
                {
                    bulbShade.material.EnableKeyword("_EMISSION");
                    bulbShade.material.SetColor("_EmissionColor", Color.yellow);
                }
            });
            sequence.AppendInterval(onTime);

            sequence.AppendCallback(() => 
            { 
                light.gameObject.SetActive(false);
                if (bulbShade != null)
                {
                    bulbShade.material.SetColor("_EmissionColor", Color.black);
                }
            });
            sequence.AppendInterval(offTime);
        }

        // The fuse blows only after the last off interval; if StopLightBlinking kills the sequence
        // first, this callback never runs and the fuse stays as it was.
        sequence.AppendCallback(() => { fuse.BlowFuse(); });
    }

    public void StopLightBlinking()
    {
        // A sequence that is not currently playing is left alone, but the light is forced off in
        // every case.
        if (blinkSequence != null && blinkSequence.IsPlaying())
        {
            blinkSequence.Kill();
        }
        light.gameObject.SetActive(false);
        if (bulbShade != null)
        {
            bulbShade.material.SetColor("_EmissionColor", Color.black);
        }
    }

    public void AnimateScrewing()
    {
        isAnimating = true;
        // The held item is taken from the inventory before the tween starts, not when it finishes.
        Singleton<InventoryController>.Instance.RemoveItem();
        // Snapping to the unscrewed pose with zero rotation gives the tween a known starting point
        // whatever state the bulb was left in.
        transform.localPosition = unscrewedPosition;
        transform.localEulerAngles = Vector3.zero;

        gameObject.SetActive(true);
        DependencyManager.audioManager.PlaySound(Sound.ScrewingBulb);

        var mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOLocalMove(screwedPosition, 0.5f));
        // The full turn is split into two 180° steps because a single local rotate from 0 to 360
        // takes the shortest path and would show no spin.
        mySequence.Append(transform.DOLocalRotate(new Vector3(0, 180, 0), 0.4f));
        mySequence.Append(transform.DOLocalRotate(new Vector3(0, 360, 0), 0.4f));
        mySequence.AppendCallback(() =>
        {
            // Stats and quest progress are recorded only after the whole screw-in animation has
            // completed.
            DependencyManager.statsManager.AddBulbScrewed();
            // The quest objective is touched only while a quest is active; the stat above counts
            // either way.
            if (QuestManager.currentQuest != null)
            {
                DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.BulbInstallation);
            }
            isAnimating = false;
        });
    }

    public void AnimateUnscrewing()
    {
        isAnimating = true;
        transform.localPosition = screwedPosition;
        transform.localEulerAngles = Vector3.zero;

        gameObject.SetActive(true);
        DependencyManager.audioManager.PlaySound(Sound.ScrewingBulb);

        var mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOLocalRotate(new Vector3(0, 180, 0), 0.4f));
        mySequence.Append(transform.DOLocalRotate(new Vector3(0, 360, 0), 0.4f));
        mySequence.Append(transform.DOLocalMove(unscrewedPosition, 0.5f));
        mySequence.AppendCallback(() =>
        {
            if (QuestManager.currentQuest != null)
            {
                DependencyManager.questManager.DecrementCurrentQuestObjective(QuestObjectiveType.BulbInstallation);
            }

            Singleton<InventoryController>.Instance.AddItemToSlotOrDrop(bulbItem, 0f);
            isAnimating = false;

            // The bulb hides itself after unscrewing; AnimateScrewing reactivates it before its
            // own tween.
            gameObject.SetActive(false);
        });
    }
}
