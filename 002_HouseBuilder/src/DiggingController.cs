/*
 * Works on a runtime copy of the terrain so that digging never alters the original terrain asset,
 * and keeps the original heights to tell dug ground from untouched ground. Cable placement asks
 * whether a point lies below the original surface and inside a dug area. Filling the hole swaps
 * the terrain and its collider back to the original data, counts toward the quest and hides the
 * dirt stack.
 */
using UnityEngine;

public class DiggingController : Singleton<DiggingController>
{
    public Terrain terrain;
    public TerrainData originalTerrainData;
    [HideInInspector]
    public TerrainData terrainData;
    public TerrainCollider terrainCollider;

    [Space]
    public DirtStack dirtStack;
    [Space]
    public HoleFillingConfirmation holeFillingConfirmation;

    /// <summary>
    /// Heights of the copy as captured in Start, indexed [z, x] and scaled from 0 to 1 of the
    /// terrain height.
    /// </summary>
    [HideInInspector]
    public float[,] originalHeights;
    [HideInInspector]
    public UndergroundCableSpot powerTargetPoint;
    float[,,] originalAlphamaps;
    float[,,] currentAlphamaps;

    public bool CanStartUndergroundCable => powerTargetPoint != null;
    /// <summary>
    /// Filling the hole is allowed only after a power target exists and another connector has taken
    /// it.
    /// </summary>
    public bool CanPlaceFuseBox => powerTargetPoint != null && powerTargetPoint.takenByAnotherConnector;

    private void Start()
    {
        // Digging writes into this copy, and the asset in originalTerrainData stays as it was.
        terrainData = Instantiate(originalTerrainData);
        terrain.terrainData = terrainData;

        // Store the original heights and alpha maps
        originalHeights = terrainData.GetHeights(0, 0, terrainData.heightmapResolution, terrainData.heightmapResolution);

        originalAlphamaps = terrainData.GetAlphamaps(0, 0, terrainData.alphamapWidth, terrainData.alphamapHeight);
        currentAlphamaps = terrainData.GetAlphamaps(0, 0, terrainData.alphamapWidth, terrainData.alphamapHeight);
    }

    public void RestoreOriginalTerrain()
    {
        // Pointing both the terrain and its collider at the original data drops every dug change
        // in one step.
        terrain.terrainData = originalTerrainData;
        terrainCollider.terrainData = originalTerrainData;
        terrainData.SetAlphamaps(0, 0, originalAlphamaps);

        if (CanPlaceFuseBox && QuestManager.currentQuest != null)
        {
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.DugHoleFilling);
        }

        if (!TutorialManager.gameplayTutorialPassed)
        {
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("FillingHoleTutorial"))
                Singleton<GameplayTutorialController>.Instance.ShowShopTutorial_2();
        }

        dirtStack.Hide();
    }

    public void ShowHoleFillingConfirmation()
    {
        if (CanPlaceFuseBox)
        {
            holeFillingConfirmation.Show();
        }
        else
        {
            // If the hole cannot be filled yet, a hint is shown only once the gameplay tutorial
            // has been passed. During the tutorial nothing happens.
            if(TutorialManager.gameplayTutorialPassed)
            {
                Singleton<TutorialManager>.Instance.ShowTutorial("DigHoleFilling");
                return;
            }
        }
    }

    public bool IsCablePointUnderGround(Vector3 cablePoint)
    {
        Vector3 normalizedPoint = cablePoint - terrain.transform.position;

        // Maps the world point to a 0–1 fraction of the terrain. Example: with the terrain at the
        // origin, 100 wide, and a heightmap resolution of 513, a point at X 50 gives 0.5 and index
        // 256 after truncation.
        float normalizedX = normalizedPoint.x / terrain.terrainData.size.x;
        float normalizedZ = normalizedPoint.z / terrain.terrainData.size.z;

        int heightmapX = (int)(normalizedX * originalTerrainData.heightmapResolution);
        int heightmapZ = (int)(normalizedZ * originalTerrainData.heightmapResolution);

        // Reads the original data, so the result ignores any digging: the point is underground
        // when it lies below the untouched surface.
        float groundYPos = originalTerrainData.GetHeights(heightmapX, heightmapZ, 1, 1)[0, 0] * originalTerrainData.size.y;

        return cablePoint.y < groundYPos;
    }

    public bool IsPointInDugHole(Vector3 point)
    {
        Vector3 normalizedPoint = point - terrain.transform.position;

        float normalizedX = normalizedPoint.x / terrain.terrainData.size.x;
        float normalizedZ = normalizedPoint.z / terrain.terrainData.size.z;

        int heightmapX = (int)(normalizedX * terrain.terrainData.heightmapResolution);
        int heightmapZ = (int)(normalizedZ * terrain.terrainData.heightmapResolution);

        float groundYPos = terrain.terrainData.GetHeights(heightmapX, heightmapZ, 1, 1)[0, 0] * terrain.terrainData.size.y;
        // originalHeights is indexed [row, column], so Z comes first here, while GetHeights takes
        // X first.
        float baseGroundYPos = originalHeights[heightmapZ, heightmapX] * originalTerrainData.size.y;

        // Compare current height to original height
        var heightDifference = Mathf.Abs(groundYPos - baseGroundYPos);
        Debug.Log($"Current Height: {groundYPos}, Base Height: {baseGroundYPos}, Difference: {heightDifference}");
        // The comparison is exact, so any height change, however small, counts as dug.
        return heightDifference != 0f;
    }

    public bool IsCablePointUnderGroundAndInDugHole(Vector3 cablePoint)
    {
        return IsCablePointUnderGround(cablePoint) && IsPointInDugHole(cablePoint);
    }
}
