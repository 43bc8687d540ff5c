// Stand-in for Unity's renderers and materials (Renderer, MeshRenderer, SpriteRenderer, Material):
// nothing is drawn; a renderer holds its materials and hands out a per-renderer instance copy on
// first access to material(s), as Unity does, so the shared materials stay untouched.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer
    {
        private Material[] shared = new Material[0];
        /// <summary>The instances this renderer made from its shared materials (not copied by Instantiate).</summary>
        [NonSerialized] private List<Material> instances = new List<Material>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => shared = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material material
        {
            get => shared.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) Instance(i);
                return (Material[])shared.Clone();
            }
            set => sharedMaterials = value;
        }

        private Material Instance(int slot)
        {
            Material source = shared[slot];
            if (source == null || instances.Any(m => ReferenceEquals(m, source))) return source;
            var copy = new Material(source) { name = source.name + " (Instance)" };
            instances.Add(copy);
            return shared[slot] = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public partial class Material
    {
        /// <summary>
        /// Fixed to _Color here, and a new material starts with it white; Unity's color goes
        /// through the shader's main colour property, which need not be _Color.
        /// </summary>
        private const string MainColor = "_Color";
        private readonly List<(string name, Color value)> colors = new List<(string, Color)> { (MainColor, Color.white) };
        private readonly List<string> keywords = new List<string>();

        internal Material() { }

        public Material(Material source)
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            name = source.name;
            colors = new List<(string, Color)>(source.colors);
            keywords = new List<string>(source.keywords);
        }

        /// <summary>The main colour ("_Color"); DOTween's fades go through it.</summary>
        public Color color
        {
            get => GetColor(MainColor);
            set => SetColor(MainColor, value);
        }

        public Color GetColor(string name)
        {
            int i = colors.FindIndex(c => c.name == name);
            return i < 0 ? default : colors[i].value;
        }

        public void SetColor(string name, Color value)
        {
            int i = colors.FindIndex(c => c.name == name);
            if (i < 0) colors.Add((name, value)); else colors[i] = (name, value);
        }

        /// <summary>
        /// Only records the keyword; in Unity it selects a shader variant, and no drawing here ever
        /// reads it.
        /// </summary>
        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
    }
}
