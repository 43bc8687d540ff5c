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
        Part<UndergroundCableSpot>(box.transform);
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
}
