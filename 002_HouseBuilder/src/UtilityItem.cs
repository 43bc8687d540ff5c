/*
 * Abstract base for held tools. Subclasses must implement Use against the aimed target and hit,
 * and may override the empty preview hooks. They inherit Release and CancelUsage, which both clear
 * the animator's IsUsed flag when an animator is assigned.
 */
using UnityEngine;

public abstract class UtilityItem : MonoBehaviour
{
    public Item item;
    [Space]
    public float maxRange = 2f;
    public bool draggingUsage;
    public float currentUsingValue;
    public float useInterval;

    [Space]
    public AudioClip itemSound;
    public GameObject particleEffect;
    public Animator animator;

    public abstract void Use(IToolAction action, RaycastHit hit);
    public virtual void Release()
    {
        if (animator != null)
            animator.SetBool("IsUsed", false);
    }
    public virtual void ShowPreview(IToolAction toolAction, RaycastHit hit) { }
    public virtual void HidePreview() { }
    public virtual void CancelUsage()
    {
        if (animator != null)
            animator.SetBool("IsUsed", false);
    }
}
