// Stand-in for Unity's terrain (Terrain, TerrainData, TerrainLayer, TerrainCollider): a square
// heightmap of values 0..1 scaled by size.y and an alphamap of layer weights, held in flat arrays
// so that Instantiate copies them. The collider collides by these heights.
using System;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
        internal override Shape Geometry() => terrainData == null ? null : new TerrainShape(transform.position, terrainData);
    }

    public sealed class TerrainLayer : Object { }

    public sealed class TerrainData : Object
    {
        private int resolution = 33;
        private float[] heights = new float[33 * 33];
        private int alphaResolution = 16;
        private TerrainLayer[] layers = new TerrainLayer[0];
        private float[] alphas = new float[0];

        public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);

        /// <summary>Rounded as Unity does to 2^n + 1, from 33 to 4097; the heights restart flat.</summary>
        public int heightmapResolution
        {
            get => resolution;
            set
            {
                int r = 32;
                while (r + 1 < value && r < 4096) r *= 2;
                resolution = r + 1;
                heights = new float[resolution * resolution];
            }
        }

        /// <summary>Between 16 and 4096; the weights restart with the first layer everywhere.</summary>
        public int alphamapResolution
        {
            get => alphaResolution;
            set { alphaResolution = Math.Clamp(value, 16, 4096); ResetAlphas(); }
        }

        public int alphamapWidth => alphaResolution;
        public int alphamapHeight => alphaResolution;

        /// <summary>Each layer is one weight of the alphamap.</summary>
        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])layers.Clone();
            set { layers = value == null ? new TerrainLayer[0] : (TerrainLayer[])value.Clone(); ResetAlphas(); }
        }

        private void ResetAlphas()
        {
            int n = layers.Length;
            alphas = new float[alphaResolution * alphaResolution * n];
            if (n > 0) for (int i = 0; i < alphas.Length; i += n) alphas[i] = 1;
        }

        internal float Raw(int x, int y) => heights[y * resolution + x];

        private static void Check(int xBase, int yBase, int width, int height, int res, string what)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > res || yBase + height > res)
                throw new ArgumentException($"Trying to access out-of-bounds terrain {what} information.");
        }

        /// <summary>Heights of the region, indexed [y, x], each 0..1 of size.y.</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            Check(xBase, yBase, width, height, resolution, "height");
            var result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) result[y, x] = heights[(yBase + y) * resolution + xBase + x];
            return result;
        }

        /// <summary>Writes the region [y, x] from the base; values are clamped to 0..1.</summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int height = heights.GetLength(0), width = heights.GetLength(1);
            Check(xBase, yBase, width, height, resolution, "height");
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) this.heights[(yBase + y) * resolution + xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        /// <summary>Layer weights of the region, indexed [y, x, layer].</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            Check(x, y, width, height, alphaResolution, "alphamap");
            int n = layers.Length;
            var result = new float[height, width, n];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < n; l++) result[j, i, l] = alphas[((y + j) * alphaResolution + x + i) * n + l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int height = map.GetLength(0), width = map.GetLength(1), n = layers.Length;
            Check(x, y, width, height, alphaResolution, "alphamap");
            if (map.GetLength(2) != n) throw new ArgumentException("Alphamap layer count does not match the terrain layers.");
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < n; l++) alphas[((y + j) * alphaResolution + x + i) * n + l] = map[j, i, l];
        }
    }
}
