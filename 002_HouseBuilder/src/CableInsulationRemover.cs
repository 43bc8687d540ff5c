/*
 * One insulation piece. On interaction it tweens to endPosition in local space over removingTime,
 * then hides itself, plays the peeling sound and notifies its controller.
 */
using UnityEngine;
using HouseBuilder;
using Systems;
using DG.Tweening;

public class CableInsulationRemover : MonoBehaviour, HouseBuilder.Interactions.IInteractable
{
    [SerializeField] float removingTime = 0.4f;
    CableInsulationController _insulationController;
    [SerializeField] Vector3 endPosition;
    /// <summary>
    /// Being inactive is the removed state, so the controller reads it straight from the hierarchy.
    /// </summary>
    public bool InsulationRemoved => !gameObject.activeInHierarchy;

    public void Initialize(CableInsulationController insulationController)
    {
        // Must be called before the removal tween completes, because the completion callback
        // invokes the controller's event.
        _insulationController = insulationController;
    }
    private void RemoveIsolation()
    {
        transform.DOLocalMove(endPosition, removingTime).OnComplete(() =>
        {
            gameObject.SetActive(false);
            DependencyManager.audioManager.PlaySound(Sound.IsolationPeeling);
            // The piece is hidden before the event fires, so the controller's check already counts
            // it as removed.
            _insulationController.onInsulationRemoved.Invoke();
            return;
        });
    }

    public void Interact()
    {
        RemoveIsolation();
    }
    public string GetInteractionPrompt() => string.Empty;
}
