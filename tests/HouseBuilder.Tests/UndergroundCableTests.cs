using UnityEngine;
using Xunit;
using static CableKit;

public class UndergroundCableTests : GameTest
{
    [Fact]
    public void CableFromTheStartSpotThroughTheDugHoleReachesThePlacedElectricBox()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tips("CableUnderGroundTutorial");
        QuestObjective connections = Quest(QuestObjectiveType.PowerSourceConnection);
        // Ground at y 0 over a terrain 10 m wide, and a hole 0.2 m deep in front of the player.
        Rig.Floor.enabled = false;
        var data = new TerrainData { heightmapResolution = 33, size = new Vector3(10, 2, 10) };
        float[,] ground = new float[33, 33], hole = new float[5, 7];
        for (int i = 0; i < ground.Length; i++) ground[i / 33, i % 33] = 0.5f;
        for (int i = 0; i < hole.Length; i++) hole[i / 7, i % 7] = 0.4f;
        data.SetHeights(0, 0, ground);
        var terrain = Scenery.Make<TerrainAction>("Terrain");
        terrain.gameObject.layer = Rig.ToolTarget;
        terrain.transform.position = new Vector3(-5, -1, -5);
        var collider = terrain.gameObject.AddComponent<TerrainCollider>();
        collider.terrainData = data;
        var confirmation = Scenery.Make<HoleFillingConfirmation>("HoleFilling");
        EngineHost.Get<Canvas>(confirmation, "canvas").enabled = false;
        var dirt = Rig.Solid<DirtStack>("Dirt", new Vector3(-0.6f, 0.3f, 0.3f), Rig.Interactable, new Vector3(0.4f, 0.3f, 0.2f));
        var digging = Scenery.Make<DiggingController>("Digging", null, ("terrain", terrain.gameObject.AddComponent<Terrain>()), ("originalTerrainData", data),
            ("terrainCollider", collider), ("holeFillingConfirmation", confirmation), ("dirtStack", dirt));
        EngineHost.RunFrames(1);
        digging.terrainData.SetHeights(13, 18, hole);
        collider.terrainData = digging.terrainData;

        // The electric box goes on the outer wall; its cable spot reaches down into the hole.
        var box = Rig.Prefab<Transform>("ElectricBox");
        var boxSpot = Under<UndergroundCableEndingSpot>(box, "BoxSpot", Vector3.zero, ("spotStateData", States(Scenery.Make<SpotStateData>("State", box))));
        boxSpot.transform.localPosition = new Vector3(-0.1f, -0.45f, 0);
        var preview = Rig.Prefab<BoxCollider>("ElectricBoxPreview");
        preview.size = Vector3.one * 0.2f;
        preview.gameObject.layer = 2;
        Rig.Hold<ElectricBoxItem>("Item_ElectricBox", ("electricBoxPrefab", box.gameObject), ("electricBoxPreviewPrefab", preview.gameObject), ("insideCollidersCount", 2));
        Rig.Solid<OuterWallAction>("OuterWall", new Vector3(0.8f, 0.5f, 0.9f), Rig.ToolTarget, new Vector3(0.1f, 1, 1));
        Use(new Vector3(0.75f, 0.3f, 0.9f));
        var target = (UndergroundCableEndingSpot)digging.powerTargetPoint;

        Controller<UndergroundCablesController, WireMasterCable, WireConnectibleCable, WireConnector>(null);
        var roll = Roll<UndergroundCableItem>("Item_UndergroundCable", 10f, ("maxRange", 4f));
        Use(Spot<UndergroundCableStartSpot>("Pole", new Vector3(-0.5f, -0.1f, 0.9f)));
        Use(new Vector3(-0.3f, 0, 0.3f));
        Assert.Equal(10f, roll.currentUsingValue);
        Assert.Equal("CableUnderGroundTutorial", TutorialManager.currentTutorial.tutorialName);
        Use(new Vector3(-0.1f, -0.2f, 0.9f));
        Use(new Vector3(0.3f, -0.2f, 0.9f));
        Use(target);

        Assert.True(target.takenByAnotherConnector && roll.currentUsingValue < 9);
        Assert.Equal("Working", State(target.spotStateData));
        Assert.Equal(1, connections.currentAmount);
        Use(dirt, "Interact");
        Assert.True(confirmation.IsActive);
    }
}
