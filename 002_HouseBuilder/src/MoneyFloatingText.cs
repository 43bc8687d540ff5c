using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Text of a money change that moves from its start offset to its end position, then fades out
/// and destroys itself.
/// </summary>
public class MoneyFloatingText : MonoBehaviour
{
    [SerializeField] private TMP_Text label;

    /// <summary>
    /// Positions are local to the parent. Runs on unscaled time, like the money counter.
    /// </summary>
    public void Setup(string text, Color color, Vector3 startOffset, Vector3 endPosition, float moveDuration, float fadeDuration)
    {
        label.text = text;
        label.color = color;
        transform.localPosition = startOffset;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalMove(endPosition, moveDuration));
        sequence.Append(label.DOFade(0f, fadeDuration));
        sequence.SetUpdate(true);
        sequence.OnComplete(() => Destroy(gameObject));
    }
}
