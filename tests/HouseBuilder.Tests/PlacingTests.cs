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
}
