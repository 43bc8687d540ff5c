// The host's part for media assets (Unity's asset importer and editor): blank clips and materials,
// as the project's files would provide them.
using UnityEngine.Video;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>A silent clip of the given length in seconds.</summary>
        public static AudioClip CreateAudioClip(string name, float seconds) => new AudioClip(name, seconds);

        /// <summary>A blank video clip of the given length in seconds.</summary>
        public static VideoClip CreateVideoClip(string name, double seconds) => new VideoClip(name, seconds);

        /// <summary>A material asset, white unless a colour is given.</summary>
        public static Material CreateMaterial(string name, Color? color = null) => new Material { name = name, color = color ?? Color.white };
    }
}
