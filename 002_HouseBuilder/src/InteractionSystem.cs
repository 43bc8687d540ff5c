/*
 * Plays DOTween scale pulses on an InteractiveButton and fires its onInteractionFinished event
 * when the pulse ends; pressing also clears the shared isAnimating flag.
 */
using DG.Tweening;

public class InteractionSystem
{
    public static void AnimateButtonPressing(InteractiveButton button)
    {
        // While time is paused, SetUpdate(true) runs the nested tweens on unscaled time, and the
        // flag clears right after the event without the extra 0.4 s wait.
        if(UnityEngine.Time.timeScale == 0)
        {
            button.transform.DOScale(0.9f, 0.1f).SetUpdate(true).OnComplete(() =>
            {
                button.transform.DOScale(1, 0.1f).SetUpdate(true).OnComplete(() =>
                {
                    button.onInteractionFinished.Invoke();
                    InteractiveButton.isAnimating = false;
                });
            });
            return;
        }

        var sequence = DOTween.Sequence();
        sequence.Append(button.transform.DOScale(0.9f, 0.1f));
        sequence.Append(button.transform.DOScale(1f, 0.1f));
        sequence.AppendCallback(() => button.onInteractionFinished.Invoke());
        sequence.AppendInterval(0.4f);
        sequence.AppendCallback(() => InteractiveButton.isAnimating = false);


    }

    public static void AnimateButtonReleasing(InteractiveButton button)
    {
        button.transform.DOScale(1, 0.1f).OnComplete(() => button.onInteractionFinished.Invoke());
    }
}
