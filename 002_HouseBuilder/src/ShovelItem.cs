using UnityEngine;

/// <summary>
/// Digs the terrain heightmap and blends a dirt layer into the splatmap around the hit point.
/// </summary>
public class ShovelItem : UtilityItem
{
    public float digRadius = 0.25f; // The radius of digging
    public float digDepth = 0.0005f; // The depth of the dig
    public float maxDepth = 0.5f; // The maximum depth of the dig
    
    private int heightmapWidth; 
    private int heightmapHeight; 

    private void Start()
    {
        // The heightmap is square, so both sizes come from the single heightmapResolution value.
        heightmapWidth = Singleton<DiggingController>.Instance.terrainData.heightmapResolution;
        heightmapHeight = Singleton<DiggingController>.Instance.terrainData.heightmapResolution;
    }

    public override void Use(IToolAction action, RaycastHit hit)
    {
        if (animator != null)
        {
            animator.SetBool("IsUsed", true);
        }
        if (action is TerrainAction)
        {
            // No digging happens while the fuse box can be placed.
            if (Singleton<DiggingController>.Instance.CanPlaceFuseBox) return;

            DigAtPoint(hit.point);
            DependencyManager.audioManager.PlayItemSound(itemSound);
        }
    }

    void DigAtPoint(Vector3 point)
    {
        // Convert the hit point from world space to terrain local space
        Vector3 terrainPoint = point - Singleton<DiggingController>.Instance.terrain.transform.position;

        // Normalize the terrain point relative to the size of the terrain
        float normalizedX = terrainPoint.x / Singleton<DiggingController>.Instance.terrainData.size.x;
        float normalizedZ = terrainPoint.z / Singleton<DiggingController>.Instance.terrainData.size.z;

        // Convert the normalized point to heightmap space
        int heightmapX = (int)(normalizedX * heightmapWidth);
        int heightmapZ = (int)(normalizedZ * heightmapHeight);

        // Determine the radius of the dig in the heightmap space
        int digRadiusInHeightmap = Mathf.RoundToInt(digRadius / Singleton<DiggingController>.Instance.terrainData.size.x * heightmapWidth);

        // Get the current heights around the dig point
        float[,] heights = Singleton<DiggingController>.Instance.terrainData.GetHeights(heightmapX - digRadiusInHeightmap, heightmapZ - digRadiusInHeightmap, digRadiusInHeightmap * 2, digRadiusInHeightmap * 2);

        // Calculate the distance of each point from the center of the dig
        for (int x = 0; x < digRadiusInHeightmap * 2; x++)
        {
            for (int z = 0; z < digRadiusInHeightmap * 2; z++)
            {
                // Distance is normalised so that 1 is the rim; the dig is deepest at the centre
                // and fades to zero at the rim.
                float distance = Vector2.Distance(new Vector2(x, z), new Vector2(digRadiusInHeightmap, digRadiusInHeightmap)) / digRadiusInHeightmap;

                // If the distance is less than 1 (inside the dig radius), lower the height
                if (distance < 1)
                {
                    // Calculate the new height for the point
                    float newHeight = heights[z, x] - digDepth * (1 - distance);

                    // Only apply the change if it stays within maxDepth of the original height
                    if(Singleton<DiggingController>.Instance.originalHeights[heightmapZ - digRadiusInHeightmap + z, heightmapX - digRadiusInHeightmap + x] - newHeight <= maxDepth)
                    {
                        heights[z, x] = newHeight;
                    }
                }
            }
            
        }

        // Apply the changes back to the terrain
        Singleton<DiggingController>.Instance.terrainData.SetHeights(heightmapX - digRadiusInHeightmap, heightmapZ - digRadiusInHeightmap, heights);

        // When we've altered the height, we need to change the splatmap
        // The splatmap width and height
        int splatmapWidth = Singleton<DiggingController>.Instance.terrainData.alphamapWidth;
        int splatmapHeight = Singleton<DiggingController>.Instance.terrainData.alphamapHeight;

        // Convert the normalized point to splatmap space
        int splatmapX = (int)(normalizedX * splatmapWidth);
        int splatmapZ = (int)(normalizedZ * splatmapHeight);

        // Determine the radius of the dig in the splatmap space
        int digRadiusInSplatmap = Mathf.RoundToInt(digRadius / Singleton<DiggingController>.Instance.terrainData.size.x * splatmapWidth);

        // Get the current splatmap values around the dig point
        float[,,] splatmap = Singleton<DiggingController>.Instance.terrainData.GetAlphamaps(splatmapX - digRadiusInSplatmap, splatmapZ - digRadiusInSplatmap, digRadiusInSplatmap * 2, digRadiusInSplatmap * 2);

        // Calculate the distance of each point from the center of the dig
        for (int x = 0; x < digRadiusInSplatmap * 2; x++)
        {
            for (int z = 0; z < digRadiusInSplatmap * 2; z++)
            {
                float distance = Vector2.Distance(new Vector2(x, z), new Vector2(digRadiusInSplatmap, digRadiusInSplatmap)) / digRadiusInSplatmap;

                // If the distance is less than 1 (inside the dig radius), set the appropriate layer weights
                if (distance < 1)
                {
                    // Splatmap layers 1 and 3 are used as grass and dirt. Other layers are
                    // untouched, so the weights can stop summing to 1.
                    float grassWeight = splatmap[z, x, 1];
                    float dirtWeight = splatmap[z, x, 3];
                    splatmap[z, x, 1] = Mathf.Lerp(grassWeight, 0, 1 - distance);
                    splatmap[z, x, 3] = Mathf.Lerp(dirtWeight, 1, 1 - distance);
                }
            }
        }

        // Apply the changes back to the terrain's splatmap
        Singleton<DiggingController>.Instance.terrainData.SetAlphamaps(splatmapX - digRadiusInSplatmap, splatmapZ - digRadiusInSplatmap, splatmap);

        // Update the TerrainCollider to prevent the player from falling
        Singleton<DiggingController>.Instance.terrainCollider.terrainData = Singleton<DiggingController>.Instance.terrainData;

        // Enlarge the DirtStack
        Singleton<DiggingController>.Instance.dirtStack.Enlarge();
    }
}
