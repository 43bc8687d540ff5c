/*
 * Tests placing held items by aiming at a surface in a house built through the static Rig helpers
 * and then using the item. The items are an electric box, a fuse box, lamps, a work light, an
 * inverter, energy storage and an outlet. The tests cover previews blocked by overlapping
 * colliders, and tutorial and quest markers that accept a placement only at their spot. They also
 * check power preconditions, rotation in angle steps, and that the held item leaves the slot.
 */
using HouseBuilder.Assembling;
using UnityEngine;
using Xunit;
using static Electric;
using static Rig;

public class PlacingTests : GameTest
{
    [Fact]
    public void ElectricBoxGoesOnAFreeOuterWallAsTheUndergroundCableTarget()
    {
        House();
        Quest(QuestObjectiveType.ElectricBoxInstallation);
        var digging = Digging();
        var box = Prefab("ElectricBox");
        // A cable spot is placed inside the box prefab so that the placed copy's spot can later be
        // checked against digging.powerTargetPoint.
        At<UndergroundCableSpot>(box.transform, Vector3.zero, ToolTarget);
        // The 0.1 upward localOffset shows in the expected heights: aimed at y 1.5, the box lands
        // at 1.6.
        Hold<ElectricBoxItem>("Item_ElectricBox", ("electricBoxPrefab", box), ("electricBoxPreviewPrefab", Prefab("BoxPreview", PlayerIgnore)),
            ("insideCollidersCount", 2), ("localOffset", Vector3.up * 0.1f));
        Wall<OuterWallAction>();
        // This pipe sits 0.1 from the first aim point, so the preview there overlaps it.
        Solid<BoxCollider>("Pipe", new Vector3(1.1f, 1.5f, 1.45f), 0, Vector3.one * 0.1f);

        UseAt(new Vector3(1, 1.5f, 1.5f));
        // A blocked preview turns red and nothing is placed.
        Assert.Equal(Color.red, Placed("BoxPreview").GetComponent<MeshRenderer>().sharedMaterial.color);
        Assert.Null(Placed("ElectricBox"));
        // x = -1 is clear of the pipe, so this use places the box a hair off the wall, at z 1.49.
        UseAt(new Vector3(-1, 1.5f, 1.5f));
        Near(new Vector3(-1, 1.6f, 1.49f), Placed("ElectricBox").position);
        Near(Vector3.forward, Placed("ElectricBox").right);
        // Placing the box makes its cable spot the digging target.
        Assert.Same(Placed("ElectricBox").GetComponentInChildren<UndergroundCableSpot>(), digging.powerTargetPoint);
        AllCounted(1);
        // The placed item is taken from the only slot.
        Assert.Null(Slots[0].CurrentItem);
    }

    [Fact]
    public void FuseBoxGoesOnAWallOnceThePowerSourceIsConnected()
    {
        // Without a connected power source, using the fuse box shows the power tip and creates no
        // fuse box.
        House("PowerSourceNotConnectedTutorial");
        Quest(QuestObjectiveType.FuseBoxInstallation);
        var digging = Digging();
        Hold<FuseBoxItem>("Item_FuseBox", ("fuseBoxPrefab", FuseBox(Prefabs, 2)), ("insideCollidersCount", 2), ("localOffset", Vector3.up * 0.1f));
        Wall<Wall>();
        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        Assert.Equal("PowerSourceNotConnectedTutorial", Tip);
        Assert.Empty(Object.FindObjectsOfType<FuseBox>());

        ConnectPower(digging);
        // Using again while still aimed now succeeds; the position shows the same 0.1 lift as the
        // electric box.
        Perform();
        Transform box = Object.FindObjectOfType<FuseBox>().transform;
        Near(new Vector3(0.5f, 1.6f, 1.49f), box.position);
        Near(Vector3.back, box.forward);
        AllCounted(1);
    }

    [Fact]
    public void FuseBoxTakesTheQuestMarkerOrTheTutorialMarkerWithoutPower()
    {
        House("WrongPlacement", "PowerSourceNotConnectedTutorial", "FuseBox_2");
        // With predefined fuse boxes, only the quest marker accepts the box: elsewhere the
        // WrongPlacement tip appears, and at the marker the power tip still applies until power is
        // connected.
        Quest(QuestObjectiveType.FuseBoxInstallation).usePredefinedFuseBox = true;
        var digging = Digging();
        var item = Item<FuseBoxItem>("Item_FuseBox", ("fuseBoxPrefab", FuseBox(Prefabs, 2)));
        Hold(item);
        Wall<Wall>();
        var marker = Marker<FuseBoxQuestPreview>(-0.5f);
        marker.transform.rotation = Quaternion.Euler(0, 180, 0);
        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        Assert.Equal("WrongPlacement", Tip);
        UseAt(marker.transform.position);
        Assert.Equal("PowerSourceNotConnectedTutorial", Tip);
        ConnectPower(digging);
        Perform();
        // The box snaps to the marker position, and the marker is hidden.
        Assert.Equal(marker.transform.position, Object.FindObjectOfType<FuseBox>().transform.position);
        Assert.False(marker.gameObject.activeSelf);
        AllCounted(1);

        // Second phase: the tutorial is not passed and the power target is cleared, yet the
        // tutorial marker still takes a second fuse box, and the tip moves on to FuseBox_2.
        TutorialManager.gameplayTutorialPassed = false;
        digging.powerTargetPoint = null;
        var tutorial = Marker<FuseBoxTutorialPreview>(0.5f);
        Guide(("fuseBoxTutorialPreview", tutorial.gameObject));
        Hold(item);
        UseAt(tutorial.transform.position);
        Assert.Equal(2, Object.FindObjectsOfType<FuseBox>().Length);
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.Equal("FuseBox_2", Tip);
    }

    [Fact]
    public void LampsGoOnTheirSurfacesWherePreviewsAreFreeTurnedByRotate()
    {
        House();
        Quest(QuestObjectiveType.WallSingleLampInstallation, QuestObjectiveType.CeilingTripleLampInstallation, QuestObjectiveType.FloorSingleLampInstallation);
        Wall<Wall>();
        Ceiling();
        Tiles();
        // This pipe blocks the wall lamp aimed 0.1 away at x -0.5.
        Solid<BoxCollider>("Pipe", new Vector3(-0.6f, 1.5f, 1.45f), 0, Vector3.one * 0.1f);
        Lamp<WallSingleLampItem>("WallLamp");
        UseAt(new Vector3(-0.5f, 1.5f, 1.5f));
        Assert.Null(Placed("WallLamp"));
        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        Near(new Vector3(0.5f, 1.5f, 1.49f), Placed("WallLamp").position);
        Near(Vector3.forward, Placed("WallLamp").right);

        // Lift -0.1 brings the ceiling lamp from the 2.9 aim point down to 2.8, and one Rotate
        // with a 45 degree step gives a yaw of 45.
        Lamp<CeilingLamp3BulbsItem>("CeilingLamp", -0.1f);
        Aim(new Vector3(0, 2.9f, 1));
        Perform("Rotate");
        Perform();
        Near(new Vector3(0, 2.8f, 1), Placed("CeilingLamp").position);
        Assert.Equal(45, Placed("CeilingLamp").eulerAngles.y, 2);

        Lamp<FloorSingleLampItem>("FloorLamp", 0.1f);
        // A second copy is put into the slot so the lamp is still held after the first placement.
        Inventory.SpawnedItem.item.stackable = true;
        Inventory.AddItemToSlot(Inventory.SpawnedItem.item);
        Aim(new Vector3(0, 0.1f, 1.2f));
        Perform("Rotate");
        Perform("Rotate");
        Perform();
        Near(new Vector3(0, 0.2f, 1.2f), Placed("FloorLamp").position);
        // Two 45 degree steps give 90, and the 0.1 lift takes the lamp from 0.1 to 0.2.
        Assert.Equal(90, Placed("FloorLamp").eulerAngles.y, 2);
        AllCounted(1);
        // Renaming the first lamp lets Placed find the next one, whose yaw of 0 shows rotation
        // starts over for each placement.
        Placed("FloorLamp").name = "TurnedLamp";
        UseAt(new Vector3(0.6f, 0.1f, 1.2f));
        Assert.Equal(0, Placed("FloorLamp").eulerAngles.y, 2);
        Lamp<FloorSingleLampItem>("TiltedLamp", 0.3f, RotateAxis.X);
        Aim(new Vector3(-0.6f, 0.1f, 1.2f));
        // Four 45 degree steps about X make a half turn; Unity's quaternion == allows for
        // rounding.
        for (int i = 0; i < 4; i++) Perform("Rotate");
        Perform();
        Assert.True(Quaternion.Euler(180, 0, 0) == Placed("TiltedLamp").rotation);
    }

    [Fact]
    public void LampsTakeTheTutorialAndQuestMarkersWithNoPreviewInTheTutorial()
    {
        House("WrongPlacement", "HoleSaw_1");
        // In the gameplay tutorial, the ceiling and floor lamps show no preview when aimed, and
        // the wall lamp is accepted only at its tutorial marker.
        TutorialManager.gameplayTutorialPassed = false;
        Wall<Wall>();
        Ceiling();
        Tiles();
        var marker = Marker<WallSingleLampTutorialPreview>(0.5f);
        Guide(("wallSingleLampTutorialPreview", marker.gameObject));
        Lamp<CeilingLamp3BulbsItem>("CeilingLamp");
        Aim(new Vector3(0, 2.9f, 1));
        Lamp<FloorSingleLampItem>("FloorLamp");
        Aim(new Vector3(0, 0.1f, 1.2f));
        Assert.Null(Placed("CeilingLampPreview") ?? Placed("FloorLampPreview"));
        Lamp<WallSingleLampItem>("WallLamp");
        UseAt(new Vector3(-0.5f, 1.5f, 1.5f));
        Assert.Null(Placed("WallLamp"));
        UseAt(marker.transform.position);
        Assert.Equal(marker.transform.position, Placed("WallLamp").position);
        Assert.False(marker.gameObject.activeSelf);
        Assert.Equal("HoleSaw_1", Tip);

        TutorialManager.gameplayTutorialPassed = true;
        // Once the tutorial is passed, a quest with predefined lamps limits each lamp to its own
        // quest marker.
        var quest = Quest(QuestObjectiveType.WallSingleLampInstallation, QuestObjectiveType.CeilingTripleLampInstallation);
        (quest.usePredefinedLamps, quest.usePredefinedFuseBox) = (true, true);
        var wallMarker = Marker<WallSingleLampQuestPreview>(-0.5f);
        var ceilingMarker = Marker<Ceiling3BulbLampQuestPreview>(0.5f, 2.85f, 1);
        Lamp<WallSingleLampItem>("QuestWallLamp");
        UseAt(new Vector3(0.5f, 1.2f, 1.5f));
        Assert.Equal("WrongPlacement", Tip);
        UseAt(wallMarker.transform.position);
        Assert.Equal(wallMarker.transform.position, Placed("QuestWallLamp").position);
        Assert.False(wallMarker.gameObject.activeSelf);
        Lamp<CeilingLamp3BulbsItem>("QuestCeilingLamp");
        // Off its marker the ceiling lamp is simply not placed.
        UseAt(new Vector3(-0.5f, 2.9f, 1));
        Assert.Null(Placed("QuestCeilingLamp"));
        UseAt(ceilingMarker.transform.position);
        Assert.Equal(ceilingMarker.transform.position, Placed("QuestCeilingLamp").position);
        AllCounted(1);
    }

    [Fact]
    public void AWorkLightGoesOnTheFloorTurnedByRotate()
    {
        House();
        Tiles();
        // The same prefab serves as both light and preview, and one 90 degree step turns the
        // placed light to a yaw of 90.
        var light = Prefab("WorkLight", PlayerIgnore);
        Item item = Hold<WorkLight>("Item_WorkLight", ("lightPrefab", light), ("lightPreviewPrefab", light), ("insideCollidersCount", 2), ("localOffset", Vector3.up * 0.1f),
            ("rotationAxis", RotateAxis.Y), ("rotationAngleStep", 90f), ("rotatingActionReference", Reference("Rotate"))).item;
        Aim(new Vector3(0, 0.1f, 1.2f));
        Perform("Rotate");
        Perform();
        Near(new Vector3(0, 0.2f, 1.2f), Placed("WorkLight").position);
        Assert.Equal(90, Placed("WorkLight").eulerAngles.y, 2);
        Assert.Null(Slots[0].CurrentItem);
        Placed("WorkLight").name = "TurnedLight";
        // The prefab now starts at yaw 90, and its axis is switched to X, so one step gives
        // Euler(90, 90, 0): the step is added about X while the prefab's yaw is kept.
        light.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineHost.Set(item.holdingItemPrefab, "rotationAxis", RotateAxis.X);
        Hold(item);
        Aim(new Vector3(0.6f, 0.1f, 1.2f));
        Perform("Rotate");
        Perform();
        Assert.True(Quaternion.Euler(90, 90, 0) == Placed("WorkLight").rotation);
    }

    [Fact]
    public void InverterGoesOnAWallAndTheStorageOnItsQuestMarker()
    {
        House("WrongPlacement");
        var quest = Quest(QuestObjectiveType.SolarInverterPlacing, QuestObjectiveType.EnergyStoragePlacing);
        Wall<Wall>();
        var inverter = Prefab<Inverter>("Inverter");
        // The inverter prefab gets a child assembling spot for its cables.
        EngineHost.Set(inverter, "inverterCablesAssembling", Part<AssemblingSpot>(inverter));
        Hold<InverterItem>("Item_Inverter", ("inverterPrefab", inverter), ("inverterPreviewPrefab", Prefab("InverterPreview", PlayerIgnore)), ("insideCollidersCount", 2));
        UseAt(new Vector3(0.5f, 1.5f, 1.5f));
        // With no localOffset, the inverter sits at the aimed height, and its forward faces back
        // out of the wall.
        Near(new Vector3(0.5f, 1.5f, 1.49f), Placed("Inverter").position);
        Near(Vector3.back, Placed("Inverter").forward);

        // With predefined solar elements, the storage is placed only on its quest marker.
        quest.usePredefinedSolarElements = true;
        var marker = Marker<EnergyStorageQuestPreview>(-0.5f);
        Hold<EnergyStorageItem>("Item_EnergyStorage", ("energyStoragePrefab", Prefab<EnergyStorage>("Storage")));
        UseAt(new Vector3(0.5f, 1.2f, 1.5f));
        Assert.Equal("WrongPlacement", Tip);
        UseAt(marker.transform.position);
        Assert.Equal(marker.transform.position, Placed("Storage").position);
        Assert.False(marker.gameObject.activeSelf);
        AllCounted(1);
    }

    [Fact]
    public void HeldOutletDoesNothingOnUseAndIsFittedAtItsSpot()
    {
        House();
        Item outlet = Item<OutletItem>("Item_Outlet");
        var data = ScriptableObject.CreateInstance<AssemblingData>();
        data.assemblingObject = Prefab<Assemblable>("Outlet");
        var spot = Marker<AssemblingSpot>(0);
        spot.gameObject.layer = Interactable;
        (spot.simpleAssemble, spot.assemblingItem, spot.data) = (true, outlet, data);
        EngineHost.Set(spot, "assemblingCollider", spot.GetComponent<Collider>());
        Wall<Wall>();
        Hold(outlet);
        UseAt(spot.transform.position);
        // Using the outlet at the spot does nothing; the item stays held.
        Assert.Same(outlet, Slots[0].CurrentItem);
        // Interact assembles the outlet: the slot empties, and the new Assemblable records the
        // spot it was assembled on.
        Perform("Interact");
        Assert.Null(Slots[0].CurrentItem);
        Assert.Same(spot, spot.GetComponentInChildren<Assemblable>().AssembledOn);
    }

    /// <summary>
    /// The preview prefab is named after the lamp plus "Preview", which the tutorial test checks
    /// for. Every lamp rotates in 45 degree steps on the Rotate action.
    /// </summary>
    private static void Lamp<T>(string name, float lift = 0, RotateAxis axis = RotateAxis.Y) where T : LampItem =>
        Hold<T>("Item_" + name, ("lampPrefab", Prefab(name)), ("lampPreviewPrefab", Prefab(name + "Preview")), ("insideCollidersCount", 2), ("localOffset", Vector3.up * lift),
            ("rotationAxis", axis), ("rotationAngleStep", 45f), ("rotatingActionReference", Reference("Rotate")));
}
