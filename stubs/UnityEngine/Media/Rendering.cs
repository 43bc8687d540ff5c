// Stand-in for Unity's render pipeline objects: UnityEngine.Rendering (Volume, VolumeProfile,
// VolumeComponent) and URP (UnityEngine.Rendering.Universal: Bloom, Vignette, the pipeline asset,
// renderer data and features, the camera's additional data; UnityEngine.Experimental.Rendering.
// Universal: RenderObjects). Nothing is rendered: these hold the settings that the game changes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>The override of exactly type T, if the profile holds one.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.FirstOrDefault(c => c != null && c.GetType() == typeof(T));
            return component != null;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
        [NonSerialized] private VolumeProfile instance;

        /// <summary>On first access, this volume's own copy of the shared profile (its overrides
        /// copied), so that changes stay on this volume, as Unity does.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (instance == null)
                {
                    instance = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                    {
                        instance.name = sharedProfile.name + " (Instance)";
                        instance.components.AddRange(sharedProfile.components.Where(c => c != null).Select(Instantiate));
                    }
                }
                return instance;
            }
            set => instance = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Bloom : VolumeComponent { }

    public class Vignette : VolumeComponent { }

    public class UniversalRenderPipelineAsset : ScriptableObject
    {
        private int cascades = 1;
        private float scale = 1f;

        /// <summary>Clamped to 1..4, as URP does.</summary>
        public int shadowCascadeCount { get => cascades; set => cascades = Mathf.Clamp(value, 1, 4); }
        public bool supportsHDR { get; set; } = true;
        /// <summary>Clamped to 0.1..2, as URP does.</summary>
        public float renderScale { get => scale; set => scale = Mathf.Clamp(value, 0.1f, 2f); }
    }

    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        private bool activeState = true;
        public bool isActive => activeState;
        public void SetActive(bool active) => activeState = active;
    }

    public abstract class ScriptableRendererData : ScriptableObject
    {
        private readonly List<ScriptableRendererFeature> features = new List<ScriptableRendererFeature>();
        public List<ScriptableRendererFeature> rendererFeatures => features;
    }

    public class UniversalRendererData : ScriptableRendererData { }

    public enum AntialiasingMode { None, FastApproximateAntialiasing, SubpixelMorphologicalAntiAliasing, TemporalAntiAliasing }

    [RequireComponent(typeof(Camera))]
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public AntialiasingMode antialiasing { get; set; }
        public bool renderShadows { get; set; } = true;
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    /// <summary>Draws chosen objects with overrides in URP; here it is only a feature that is on or off.</summary>
    public class RenderObjects : UnityEngine.Rendering.Universal.ScriptableRendererFeature { }
}
