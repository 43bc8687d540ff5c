using UnityEngine;
using Xunit;
using static Electric;

public class PlacingTests : GameTest
{
    [Fact]
    public void ElectricBoxGoesOnAFreeOuterWallBecomesTheUndergroundCableTargetAndCounts()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Quest(QuestObjectiveType.ElectricBoxInstallation);
        var digging = Digging();
        var box = Prefab("ElectricBox");
        At<UndergroundCableSpot>(box.transform, Vector3.zero, Rig.ToolTarget);
        Rig.Hold<ElectricBoxItem>("Item_ElectricBox", ("electricBoxPrefab", box), ("electricBoxPreviewPrefab", Prefab("BoxPreview", 0.3f, Rig.PlayerIgnore)),
            ("insideCollidersCount", 2));
        Rig.Solid<OuterWallAction>("OuterWall", new Vector3(0, 1.5f, 1.6f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));
        Rig.Solid<BoxCollider>("Pipe", new Vector3(1.1f, 1.5f, 1.45f), 0, Vector3.one * 0.1f);

        UseAt(new Vector3(1, 1.5f, 1.5f));
        Assert.Equal(Color.red, GameObject.Find("BoxPreview(Clone)").GetComponent<MeshRenderer>().sharedMaterial.color);
        Assert.Null(Placed("ElectricBox"));
        Assert.Equal("Press LMB to place the electric box", Rig.PromptText("action"));

        UseAt(new Vector3(-1, 1.5f, 1.5f));
        GameObject placed = Placed("ElectricBox");
        Near(new Vector3(-1, 1.5f, 1.49f), placed.transform.position);
        Near(Vector3.forward, placed.transform.right);
        Assert.Same(placed.GetComponentInChildren<UndergroundCableSpot>(), digging.powerTargetPoint);
        Assert.Equal(1, Count(QuestObjectiveType.ElectricBoxInstallation));
        Assert.Null(Rig.Slots[0].CurrentItem);
    }

    [Fact]
    public void FuseBoxGoesOnAWallOnlyOnceThePowerSourceIsConnected()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tutorials("PowerSourceNotConnectedTutorial");
        Quest(QuestObjectiveType.FuseBoxInstallation);
        var digging = Digging();
        Rig.Hold<FuseBoxItem>("Item_FuseBox", ("fuseBoxPrefab", FuseBox(Rig.Prefabs, 2)), ("insideCollidersCount", 2));
        Rig.Solid<Wall>("Wall", new Vector3(0, 1.5f, 1.6f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));

        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        Assert.Equal("PowerSourceNotConnectedTutorial", Tip);
        Assert.Empty(Object.FindObjectsOfType<FuseBox>());

        ConnectPower(digging);
        Press();
        FuseBox box = Object.FindObjectOfType<FuseBox>();
        Near(new Vector3(0.5f, 1.5f, 1.49f), box.transform.position);
        Near(Vector3.back, box.transform.forward);
        Assert.Equal(1, Count(QuestObjectiveType.FuseBoxInstallation));
        Assert.Null(Rig.Slots[0].CurrentItem);
    }

    [Fact]
    public void FuseBoxTakesTheQuestMarkerWhenPredefinedAndTheTutorialMarkerWithoutPower()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tutorials("WrongPlacement", "PowerSourceNotConnectedTutorial", "FuseBox_2");
        Quest(QuestObjectiveType.FuseBoxInstallation).usePredefinedFuseBox = true;
        var digging = Digging();
        FuseBox prefab = FuseBox(Rig.Prefabs, 2);
        var item = Rig.Item<FuseBoxItem>("Item_FuseBox", ("fuseBoxPrefab", prefab));
        Rig.Hold(item);
        Rig.Solid<Wall>("Wall", new Vector3(0, 1.5f, 1.6f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));
        var marker = Rig.Solid<FuseBoxQuestPreview>("QuestMarker", new Vector3(-0.5f, 1.5f, 1.45f), Rig.ToolTarget, new Vector3(0.4f, 0.4f, 0.1f));
        marker.transform.rotation = Quaternion.Euler(0, 180, 0);

        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        Assert.Equal("WrongPlacement", Tip);
        UseAt(marker.transform.position);
        Assert.Equal("PowerSourceNotConnectedTutorial", Tip);
        ConnectPower(digging);
        Press();
        Assert.Equal(marker.transform.position, Object.FindObjectOfType<FuseBox>().transform.position);
        Assert.False(marker.gameObject.activeSelf);
        Assert.Equal(1, Count(QuestObjectiveType.FuseBoxInstallation));

        TutorialManager.gameplayTutorialPassed = false;
        digging.powerTargetPoint = null;
        var tutorialMarker = Rig.Solid<FuseBoxTutorialPreview>("TutorialMarker", new Vector3(0.5f, 1.5f, 1.45f), Rig.ToolTarget, new Vector3(0.4f, 0.4f, 0.1f));
        Guide(("fuseBoxTutorialPreview", tutorialMarker.gameObject));
        Rig.Hold(item);
        UseAt(tutorialMarker.transform.position);
        Assert.Equal(2, Object.FindObjectsOfType<FuseBox>().Length);
        Assert.False(tutorialMarker.gameObject.activeSelf);
        Assert.Equal("FuseBox_2", Tip);
    }

    [Fact]
    public void LampsGoOnTheirSurfacesWhereTheirPreviewIsFreeTurnedByRotateAndCounted()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Quest(QuestObjectiveType.WallSingleLampInstallation, QuestObjectiveType.CeilingTripleLampInstallation, QuestObjectiveType.FloorSingleLampInstallation);
        Rig.Solid<Wall>("Wall", new Vector3(0, 1.5f, 1.6f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));
        Rig.Solid<Ceiling>("Ceiling", new Vector3(0, 3, 1), Rig.ToolTarget, new Vector3(6, 0.2f, 6));
        Rig.Solid<Floor>("Tiles", new Vector3(0, 0.05f, 1.7f), Rig.ToolTarget, new Vector3(2, 0.1f, 2));
        Rig.Solid<BoxCollider>("Pipe", new Vector3(-0.6f, 1.5f, 1.45f), 0, Vector3.one * 0.1f);

        Lamp<WallSingleLampItem>("WallLamp", Vector3.zero);
        UseAt(new Vector3(-0.5f, 1.5f, 1.5f));
        Assert.Null(Placed("WallLamp"));
        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        Near(new Vector3(0.5f, 1.5f, 1.49f), Placed("WallLamp").transform.position);
        Near(Vector3.forward, Placed("WallLamp").transform.right);

        Lamp<CeilingLamp3BulbsItem>("CeilingLamp", new Vector3(0, -0.1f, 0));
        Rig.Aim(new Vector3(0, 2.9f, 1));
        Press("Rotate");
        Assert.Empty(Placed("CeilingLampPreview").GetComponentsInChildren<BulbSingleSpot>());
        Press();
        Near(new Vector3(0, 2.8f, 1), Placed("CeilingLamp").transform.position);
        Assert.Equal(45, Placed("CeilingLamp").transform.eulerAngles.y, 2);

        Lamp<FloorSingleLampItem>("FloorLamp", new Vector3(0, 0.1f, 0));
        Rig.Aim(new Vector3(0, 0.1f, 1.2f));
        Press("Rotate");
        Press("Rotate");
        Press();
        Near(new Vector3(0, 0.2f, 1.2f), Placed("FloorLamp").transform.position);
        Assert.Equal(90, Placed("FloorLamp").transform.eulerAngles.y, 2);
        Assert.All(QuestManager.currentQuest.objectives, o => Assert.Equal(1, o.currentAmount));
    }

    [Fact]
    public void LampsTakeTheTutorialAndQuestMarkersAndShowNoPreviewDuringTheTutorial()
    {
        Rig.Build();
        Tutorials("WrongPlacement", "HoleSaw_1");
        Rig.Solid<Wall>("Wall", new Vector3(0, 1.5f, 1.6f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));
        Rig.Solid<Ceiling>("Ceiling", new Vector3(0, 3, 1), Rig.ToolTarget, new Vector3(6, 0.2f, 6));
        Rig.Solid<Floor>("Tiles", new Vector3(0, 0.05f, 1.7f), Rig.ToolTarget, new Vector3(2, 0.1f, 2));
        var marker = Rig.Solid<WallSingleLampTutorialPreview>("TutorialMarker", new Vector3(0.5f, 1.5f, 1.45f), Rig.ToolTarget, new Vector3(0.3f, 0.3f, 0.1f));
        Guide(("wallSingleLampTutorialPreview", marker.gameObject));

        Lamp<CeilingLamp3BulbsItem>("CeilingLamp", Vector3.zero);
        Rig.Aim(new Vector3(0, 2.9f, 1));
        Lamp<FloorSingleLampItem>("FloorLamp", Vector3.zero);
        Rig.Aim(new Vector3(0, 0.1f, 1.2f));
        Assert.Null(Placed("CeilingLampPreview") ?? Placed("FloorLampPreview"));
        Lamp<WallSingleLampItem>("WallLamp", Vector3.zero);
        UseAt(new Vector3(-0.5f, 1.5f, 1.5f));
        Assert.Null(Placed("WallLamp"));
        UseAt(marker.transform.position);
        Assert.Equal(marker.transform.position, Placed("WallLamp").transform.position);
        Assert.False(marker.gameObject.activeSelf);
        Assert.Equal("HoleSaw_1", Tip);

        TutorialManager.gameplayTutorialPassed = true;
        var quest = Quest(QuestObjectiveType.WallSingleLampInstallation, QuestObjectiveType.CeilingTripleLampInstallation);
        (quest.usePredefinedLamps, quest.usePredefinedFuseBox) = (true, true);
        var wallMarker = Rig.Solid<WallSingleLampQuestPreview>("WallMarker", new Vector3(-0.5f, 1.5f, 1.45f), Rig.ToolTarget, new Vector3(0.3f, 0.3f, 0.1f));
        var ceilingMarker = Rig.Solid<Ceiling3BulbLampQuestPreview>("CeilingMarker", new Vector3(0.5f, 2.85f, 1), Rig.ToolTarget, new Vector3(0.3f, 0.1f, 0.3f));
        Lamp<WallSingleLampItem>("QuestWallLamp", Vector3.zero);
        UseAt(new Vector3(0.5f, 1.2f, 1.5f));
        Assert.Equal("WrongPlacement", Tip);
        UseAt(wallMarker.transform.position);
        Assert.Equal(wallMarker.transform.position, Placed("QuestWallLamp").transform.position);
        Assert.False(wallMarker.gameObject.activeSelf);
        Lamp<CeilingLamp3BulbsItem>("QuestCeilingLamp", Vector3.zero);
        UseAt(new Vector3(-0.5f, 2.9f, 1));
        Assert.Null(Placed("QuestCeilingLamp"));
        UseAt(ceilingMarker.transform.position);
        Assert.Equal(ceilingMarker.transform.position, Placed("QuestCeilingLamp").transform.position);
        Assert.All(quest.objectives, o => Assert.Equal(1, o.currentAmount));
    }

    [Fact]
    public void AWorkLightGoesOnTheFloorTurnedByRotate()
    {
        Rig.Build();
        Rig.Solid<Floor>("Tiles", new Vector3(0, 0.05f, 1.7f), Rig.ToolTarget, new Vector3(2, 0.1f, 2));
        var light = Prefab("WorkLight", 0.3f, Rig.PlayerIgnore);
        Rig.Hold<WorkLight>("Item_WorkLight", ("lightPrefab", light), ("lightPreviewPrefab", light), ("insideCollidersCount", 2), ("localOffset", Vector3.up * 0.1f),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Rig.Reference("Rotate")));
        Rig.Aim(new Vector3(0, 0.1f, 1.2f));
        Press("Rotate");
        Press();
        Near(new Vector3(0, 0.2f, 1.2f), Placed("WorkLight").transform.position);
        Assert.Equal(90, Placed("WorkLight").transform.eulerAngles.y, 2);
        Assert.Null(Rig.Slots[0].CurrentItem);
    }

    [Fact]
    public void TheInverterGoesOnAWallAndTheStorageOnItsQuestMarkerEachCounted()
    {
        Rig.Build();
        TutorialManager.gameplayTutorialPassed = true;
        Tutorials("WrongPlacement");
        var quest = Quest(QuestObjectiveType.SolarInverterPlacing, QuestObjectiveType.EnergyStoragePlacing);
        Rig.Solid<Wall>("Wall", new Vector3(0, 1.5f, 1.6f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));
        var prefab = Rig.Prefab<Inverter>("Inverter");
        EngineHost.Set(prefab, "inverterCablesAssembling", Part<HouseBuilder.Assembling.AssemblingSpot>(prefab));
        Rig.Hold<InverterItem>("Item_Inverter", ("inverterPrefab", prefab), ("inverterPreviewPrefab", Prefab("InverterPreview", 0.3f, Rig.PlayerIgnore)),
            ("insideCollidersCount", 2));
        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        var inverter = Placed("Inverter").transform;
        Near(new Vector3(0.5f, 1.5f, 1.49f), inverter.position);
        Near(Vector3.back, inverter.forward);
        Near(Vector3.down, inverter.up);

        quest.usePredefinedSolarElements = true;
        var marker = Rig.Solid<EnergyStorageQuestPreview>("StorageMarker", new Vector3(-0.5f, 1.5f, 1.45f), Rig.ToolTarget, new Vector3(0.3f, 0.3f, 0.1f));
        Rig.Hold<EnergyStorageItem>("Item_EnergyStorage", ("energyStoragePrefab", Rig.Prefab<EnergyStorage>("Storage")));
        UseAt(new Vector3(0.5f, 1.2f, 1.5f));
        Assert.Equal("WrongPlacement", Tip);
        UseAt(marker.transform.position);
        Assert.Equal(marker.transform.position, Placed("Storage").transform.position);
        Assert.False(marker.gameObject.activeSelf);
        Assert.All(quest.objectives, o => Assert.Equal(1, o.currentAmount));
    }

    [Fact]
    public void AHeldOutletDoesNothingOnUseAndIsFittedAtTheSpotThatNeedsIt()
    {
        Rig.Build();
        Item outlet = Rig.Item<OutletItem>("Item_Outlet");
        var data = ScriptableObject.CreateInstance<HouseBuilder.Assembling.AssemblingData>();
        data.assemblingObject = Rig.Prefab<HouseBuilder.Assembling.Assemblable>("Outlet");
        var spot = Rig.Solid<HouseBuilder.Assembling.AssemblingSpot>("SocketSpot", new Vector3(0, 1.5f, 1.5f), Rig.Interactable, Vector3.one * 0.2f);
        (spot.simpleAssemble, spot.assemblingItem, spot.data) = (true, outlet, data);
        EngineHost.Set(spot, "assemblingCollider", spot.GetComponent<Collider>());
        Rig.Solid<Wall>("Wall", new Vector3(0, 1.5f, 1.7f), Rig.ToolTarget, new Vector3(6, 3, 0.2f));
        Rig.Hold(outlet);
        UseAt(spot.transform.position);
        Assert.Same(outlet, Rig.Slots[0].CurrentItem);
        Press("Interact");
        Assert.Null(Rig.Slots[0].CurrentItem);
        Assert.Same(spot, spot.GetComponentInChildren<HouseBuilder.Assembling.Assemblable>().AssembledOn);
    }

    /// <summary>Holds a lamp item placing the prefab (its preview the prefab itself, stripped of its bulb spot).</summary>
    private static LampItem Lamp<T>(string name, Vector3 offset) where T : LampItem
    {
        var lamp = Prefab(name);
        Part<BulbSingleSpot>(lamp.transform);
        var preview = Prefab(name + "Preview");
        Part<BulbSingleSpot>(preview.transform);
        return Rig.Hold<T>("Item_" + name, ("lampPrefab", lamp), ("lampPreviewPrefab", preview), ("insideCollidersCount", 2), ("localOffset", offset),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 45f), ("rotatingActionReference", Rig.Reference("Rotate")));
    }
}
