using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DiggingTests : GameTest
{
    private static DiggingController Ground()
    {
        var data = new TerrainData { heightmapResolution = 33, alphamapResolution = 32, size = new Vector3(20, 10, 20) };
        data.terrainLayers = new TerrainLayer[4];
        data.SetHeights(0, 0, new float[33, 33].Fill(0.1f));
        var terrain = Rig.Solid<Terrain>("Terrain", new Vector3(-10, -1, -10), Rig.ToolTarget, Vector3.zero);
        Object.Destroy(terrain.GetComponent<BoxCollider>());
        terrain.gameObject.AddComponent<TerrainAction>();
        var collider = terrain.gameObject.AddComponent<TerrainCollider>();
        collider.terrainData = data;
        var stack = Rig.Solid<DirtStack>("DirtStack", new Vector3(1, 0, 1.5f), Rig.Interactable);
        stack.transform.localScale = Vector3.zero;
        var confirmation = Scenery.Make<HoleFillingConfirmation>("HoleFilling");
        confirmation.GetComponentInChildren<Canvas>().enabled = false;
        confirmation.gameObject.SetActive(false);
        Rig.Floor.enabled = false;
        return Scenery.Make<DiggingController>("Digging", null, ("terrain", terrain), ("originalTerrainData", data), ("terrainCollider", collider),
            ("dirtStack", stack), ("holeFillingConfirmation", confirmation));
    }

    [Fact]
    public void ShovelDigsTheTerrainCopyGrowsTheDirtAndFillingRestoresItOnceTheCableIsIn()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        ChannelTests.Quest(QuestObjectiveType.DugHoleFilling);
        DiggingController digging = Ground();
        var arrow = Rig.Solid<IndicationArrow>("Arrow", new Vector3(1, 2, 1.5f));
        EngineHost.Set(digging.dirtStack, "arrow", arrow);
        var shovel = Rig.Hold<ShovelItem>("Item_Shovel", ("digRadius", 1f), ("draggingUsage", true), ("useInterval", 0.2f));
        shovel.animator = shovel.gameObject.AddComponent<Animator>();
        Rig.Aim(new Vector3(0, 0, 1.2f));
        Assert.Equal("Press LMB to dig", Rig.PromptText("action"));

        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(1f);
        Assert.Equal(4 * 1.5f / 25, digging.dirtStack.transform.localScale.x, 4);
        Assert.True(shovel.animator.GetBool("IsUsed"));
        EngineHost.ReleaseAction("Use");
        EngineHost.RunFrames(1);
        Assert.False(shovel.animator.GetBool("IsUsed"));
        Rig.Click();
        Assert.Equal(5 * 1.5f / 25, digging.dirtStack.transform.localScale.x, 4);
        Assert.NotSame(digging.originalTerrainData, digging.terrain.terrainData);
        Assert.True(digging.terrainData.GetHeights(16, 18, 1, 1)[0, 0] < 0.1f);
        Assert.Equal(0.1f, digging.originalTerrainData.GetHeights(16, 18, 1, 1)[0, 0]);
        Assert.True(digging.IsPointInDugHole(new Vector3(0, 0, 1.2f)));

        Rig.Aim(digging.dirtStack);
        Assert.Equal("Press E to fill the hole", Rig.PromptText("interaction"));
        TutorialManager.gameplayTutorialPassed = false;
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.False(digging.holeFillingConfirmation.gameObject.activeSelf);
        TutorialManager.gameplayTutorialPassed = true;

        digging.powerTargetPoint = Rig.Solid<UndergroundCableSpot>("CableEnd", new Vector3(5, 0, 5));
        digging.powerTargetPoint.takenByAnotherConnector = true;
        Rig.Aim(new Vector3(0, 0, 1.2f));
        Rig.Click();
        Assert.Equal(5 * 1.5f / 25, digging.dirtStack.transform.localScale.x, 4);
        Rig.Aim(digging.dirtStack);
        EngineHost.PerformAction("Interact");
        EngineHost.RunFrames(2);
        Assert.True(digging.holeFillingConfirmation.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(Rig.Movement.IsActive);

        var confirm = Scenery.Make<Button>("Confirm", digging.holeFillingConfirmation.transform);
        confirm.onClick.AddListener(digging.holeFillingConfirmation.RestoreOriginalTerrain);
        EngineHost.Click(confirm);
        EngineHost.RunFrames(1);
        Assert.Same(digging.originalTerrainData, digging.terrain.terrainData);
        Assert.Same(digging.originalTerrainData, digging.terrainCollider.terrainData);
        Assert.Equal(1, QuestManager.currentQuest.objectives[0].currentAmount);
        Assert.False(digging.dirtStack.gameObject.activeSelf);
        Assert.False(arrow.gameObject.activeSelf);
        Assert.False(digging.holeFillingConfirmation.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Rig.Movement.IsActive);
    }
}

internal static class Grid
{
    public static float[,] Fill(this float[,] grid, float value)
    {
        for (int i = 0; i < grid.GetLength(0); i++) for (int j = 0; j < grid.GetLength(1); j++) grid[i, j] = value;
        return grid;
    }
}
