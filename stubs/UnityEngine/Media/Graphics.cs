// Stand-in for Unity's graphics settings and animation (QualitySettings, LightmapSettings, Gradient,
// Animator): nothing is rendered or animated; the values set are held (settings until the engine
// is reset, animator parameters per animator).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public static class QualitySettings
    {
        static QualitySettings() => Engine.Resetting += () => shadowResolution = ShadowResolution.Medium;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
    }

    public enum LightmapsMode { NonDirectional, CombinedDirectional }

    public static class LightmapSettings
    {
        static LightmapSettings() => Engine.Resetting += () => lightmapsMode = LightmapsMode.CombinedDirectional;
        public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.CombinedDirectional;
    }

    /// <summary>A colour ramp as an asset holds it; the game only creates one, reading nothing from it.</summary>
    [Serializable]
    public class Gradient { }

    public class Animator : Behaviour
    {
        /// <summary>Parameters start from their defaults in every instance, as Unity's do.</summary>
        [NonSerialized] private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }
}
