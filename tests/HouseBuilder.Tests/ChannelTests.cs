using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChannelTests : GameTest
{
    private static ChannelsController Controller() => Scenery.Make<ChannelsController>("Channels", null,
        ("channelDefaultMesh", new Mesh { name = "Default" }), ("channelJointCompoundMesh", new Mesh { name = "JointCompound" }),
        ("channelPaintMesh", new Mesh { name = "Paint" }), ("transparentMaterial", EngineHost.CreateMaterial("Transparent")),
        ("jointCompoundMaterial", EngineHost.CreateMaterial("JointCompound")), ("paintMaterial", EngineHost.CreateMaterial("Paint")),
        ("paintLayerPrefab", Rig.Prefab<MeshRenderer>("PaintLayer").gameObject), ("jointCompoundLayerPrefab", Rig.Prefab<MeshRenderer>("CompoundLayer").gameObject),
        ("brushMaterials", new List<Material> { EngineHost.CreateMaterial("Brush") }));

    private static ChannelElement Channel(Vector3 at, ChannelPlace place, UsedTool tool = UsedTool.Drill)
    {
        var channel = Rig.Solid<ChannelElement>("Channel", at, Rig.ToolTarget, new Vector3(0.1f, 0.1f, 0.1f));
        channel.channelPlace = place;
        channel.madeWith = tool;
        channel.gameObject.AddComponent<MeshFilter>();
        channel.gameObject.AddComponent<MeshRenderer>().sharedMaterial = EngineHost.CreateMaterial("Transparent");
        return channel;
    }

    internal static Quest Quest(params QuestObjectiveType[] types)
    {
        var quest = ScriptableObject.CreateInstance<Quest>();
        quest.objectives = types.Select(t => new QuestObjective { objectiveType = t, requiredAmount = 9 }).ToList();
        Scenery.Make<QuestProgressBar>("QuestProgressBar", null, ("objectiveEntryPrefab", Rig.Prefab<QuestObjectiveEntry>("Entry")));
        return QuestManager.currentQuest = quest;
    }

    private static int Amount(QuestObjectiveType type) => QuestManager.currentQuest.objectives.Single(o => o.objectiveType == type).currentAmount;

    [Fact]
    public void KnifeAndRollerFillAndPaintWallChannelsWithNeighboursWhichDryAwayCountingTheQuest()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        Quest(QuestObjectiveType.JointCompountUsing, QuestObjectiveType.PaintUsing, QuestObjectiveType.CementMortarUsing);
        Controller();
        ChannelElement aimed = Channel(new Vector3(0, 1.6f, 1), ChannelPlace.Wall), near = Channel(new Vector3(0.25f, 1.6f, 1), ChannelPlace.Wall);
        ChannelElement far = Channel(new Vector3(-0.6f, 1.6f, 1), ChannelPlace.Wall);
        var knife = Rig.Hold(ToolTests.Tool<PuttyKnifeItem>("Item_PuttyKnife", 3), 3);
        Rig.Aim(aimed);
        Rig.Click();

        Assert.Equal(new[] { ChannelType.JointCompound, ChannelType.JointCompound, ChannelType.Hole }, new[] { aimed, near, far }.Select(c => c.ChannelType));
        Assert.Equal("JointCompound", aimed.meshFilter.mesh.name);
        Assert.Equal("JointCompound", near.meshRenderer.sharedMaterial.name);
        Assert.Equal(2f, knife.currentUsingValue);
        Assert.Equal(2, Amount(QuestObjectiveType.JointCompountUsing));
        Assert.NotNull(aimed.GetComponentsInChildren<MeshRenderer>().FirstOrDefault(r => r.name.StartsWith("CompoundLayer")));

        var roller = Rig.Hold(ToolTests.Tool<PaintRollerItem>("Item_PaintRoller", 3), 3);
        Rig.Aim(near);
        Rig.Click();
        Assert.Equal(ChannelType.Paint, aimed.ChannelType);
        Assert.Equal("Paint", near.meshFilter.mesh.name);
        Assert.Equal(2, Amount(QuestObjectiveType.PaintUsing));
        Assert.Equal(2f, roller.currentUsingValue);
        EngineHost.RunSeconds(10.1f);
        Assert.False(aimed);
        Assert.False(near);
        Assert.True(far);
    }

    [Fact]
    public void EachMaterialGoesOnlyOnItsPlaceAndStageGrinderChannelsSetTheRequiredAmounts()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        Quest quest = Quest(QuestObjectiveType.JointCompountUsing, QuestObjectiveType.PaintUsing, QuestObjectiveType.CementMortarUsing);
        Controller();
        ChannelElement floor = Channel(new Vector3(0, 0.05f, 1), ChannelPlace.Floor, UsedTool.Grinder), side = Channel(new Vector3(0.2f, 0.05f, 1), ChannelPlace.Floor, UsedTool.Grinder);
        ChannelElement wall = Channel(new Vector3(0, 0.2f, 1.1f), ChannelPlace.Wall, UsedTool.Grinder);
        EngineHost.RunFrames(1);
        Assert.Equal(new[] { 1, 1, 2 }, quest.objectives.Select(o => o.requiredAmount));

        var knife = Rig.Hold(ToolTests.Tool<PuttyKnifeItem>("Item_PuttyKnife", 3), 3);
        Rig.Aim(floor);
        Rig.Click();
        Assert.Equal(ChannelType.Hole, floor.ChannelType);
        Assert.Equal(3f, knife.currentUsingValue);
        var roller = Rig.Hold(ToolTests.Tool<PaintRollerItem>("Item_PaintRoller", 3), 3);
        Rig.Aim(wall);
        Rig.Click();
        Assert.Equal(ChannelType.Hole, wall.ChannelType);

        var trowel = Rig.Hold(ToolTests.Tool<TrowelItem>("Item_Trowel", 3), 0);
        Rig.Aim(floor);
        Rig.Click();
        Assert.Equal(ChannelType.Hole, floor.ChannelType);
        trowel.currentUsingValue = 3;
        Rig.Click();
        Assert.Equal(new[] { ChannelType.CementMortar, ChannelType.CementMortar, ChannelType.Hole }, new[] { floor, side, wall }.Select(c => c.ChannelType));
        Assert.Equal(2, Amount(QuestObjectiveType.CementMortarUsing));

        side.SetDefaultState();
        EngineHost.RunSeconds(10.1f);
        Assert.False(floor);
        Assert.True(side);
        Assert.Equal(1f, side.meshRenderer.material.color.a);
        Assert.StartsWith("Transparent", side.meshRenderer.sharedMaterial.name);
    }
}
