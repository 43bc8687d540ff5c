// Stand-in for UnityEngine.RenderTexture: its size is held; nothing is rendered into it.
namespace UnityEngine
{
    public partial class RenderTexture
    {
        public int width { get; set; }
        public int height { get; set; }

        /// <summary>Frees the texture's GPU memory; the stand-in allocates none.</summary>
        public void Release() { }
    }
}
