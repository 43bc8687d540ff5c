/*
 * A screw that toggles between screwed and unscrewed on each interaction. It tweens its height and
 * Y rotation together over screwingDuration, or snaps when the toggle is instant. Start records
 * the screwed local position, and both states are measured from it. A screw not marked
 * screwedAtRuntime starts out unscrewed.
 */
using HouseBuilder;
using Systems;
using UnityEngine;
using DG.Tweening;

public class Screw : MonoBehaviour, HouseBuilder.Interactions.IInteractable
{
    [SerializeField] bool screwedAtRuntime = true;

    [Header("Screwing specification")]
    [SerializeField] float screwingDuration;
    [SerializeField] float unscrewingDistance;
    [Space]
    [SerializeField] float screwRotation;
    [SerializeField] float unscrewRotation = 180;

    Vector3 _screwedPosition;

    /// <summary>
    /// Starts false, so every screw begins screwed in. ScrewPoint reports this flag as its
    /// emptiness.
    /// </summary>
    public bool Unscrewed { get; private set; }
    private void Start()
    {
        _screwedPosition = transform.localPosition;
        if(!screwedAtRuntime)
            ToggleScrew(true);
    }

    public void Interact()
    {
        ToggleScrew(false);
    }
    public void ToggleScrew(bool instant)
    {
        // Killing any running tween first lets a toggle during an animation take over from the
        // current pose.
        transform.DOKill();
        if (Unscrewed)
        {
            Unscrewed = false;
            if (instant)
            {
                transform.localPosition = _screwedPosition;
                transform.localRotation = Quaternion.Euler(0, screwRotation, 0);
            }
            else
            {
                DependencyManager.audioManager.PlaySound(Sound.ScrewingUnscrewingScrew);
                Sequence s = DOTween.Sequence();
                s.Append(transform.DOLocalMoveY(_screwedPosition.y, screwingDuration))
                    .Join(transform.DOLocalRotate(new Vector3(0, screwRotation, 0), screwingDuration, RotateMode.Fast));
            }
            // Counted for every screw-in, including instant ones. Unscrewing adds nothing, so the
            // unscrewing in Start is not counted.
            DependencyManager.statsManager.AddScrewScrewed();
        }
        else
        {
            Unscrewed = true;
            if (instant)
            {
                // Offset from the stored screwed height, so an interrupted toggle cannot lift the
                // screw further.
                transform.localPosition = new Vector3(transform.localPosition.x, _screwedPosition.y + unscrewingDistance, transform.localPosition.z);
                transform.localRotation = Quaternion.Euler(0, unscrewRotation, 0);
            }
            else
            {
                DependencyManager.audioManager.PlaySound(Sound.ScrewingUnscrewingScrew);
                Sequence s = DOTween.Sequence();
                // Example: a screw at y 0.02 with unscrewingDistance 0.01 rises to 0.03, and
                // screwing returns it to 0.02, whatever height a killed tween had reached.
                s.Append(transform.DOLocalMoveY(_screwedPosition.y + unscrewingDistance, screwingDuration))
                    .Join(transform.DOLocalRotate(new Vector3(0, unscrewRotation, 0), screwingDuration, RotateMode.FastBeyond360));
            }
        }
    }
    public string GetInteractionPrompt() => string.Empty;
}
