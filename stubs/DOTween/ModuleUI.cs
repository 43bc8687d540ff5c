// Stand-in for DOTween's UI module (DOTweenModuleUI), its TextMesh Pro shortcuts and its Material
// shortcut: fades through the alpha of CanvasGroup.alpha, TMP_Text.color and Material.color, and
// RectTransform.anchoredPosition moves.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.Of(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Tweener.Of(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) =>
            Tweener.Of(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue);
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Tweener.Of(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue);
    }
}
