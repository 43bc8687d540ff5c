// Stand-in for Unity's UI canvas types in UnityEngine: RectTransform (the Transform of a UI object),
// Canvas and CanvasGroup. Nothing is drawn or laid out: positions and group settings are held.
namespace UnityEngine
{
    public partial class RectTransform
    {
        /// <summary>The pivot's position from the anchors; with the default centred anchors and
        /// pivots that is the local position's x and y, which it reads and writes.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>Unity lays out and redraws dirty canvases here; the stand-in has no layout to compute.</summary>
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Fades and blocks its children: a group that is not interactable disables the
    /// Selectables under it, one that does not block raycasts lets pointer events pass through.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
