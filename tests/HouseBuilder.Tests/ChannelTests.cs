/*
 * Checks how channel holes are finished with tools. Start sets up a ChannelsController with the
 * meshes and materials it swaps in, and returns a quest whose objectives 0, 1 and 2 are joint
 * compound, paint and cement mortar. Channel places a small hole tagged with its place and the
 * tool that made it, and Use holds a tool with a charge, aims and clicks once. The tests then read
 * each channel's type, mesh and material names, the tool's remaining charge and the objective
 * counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChannelTests : GameTest
{
    private static Quest Start()
    {
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        // Meshes and materials are named, so the tests can check which one a channel uses by its
        // name.
        Scenery.Make<ChannelsController>("Channels", null, ("channelJointCompoundMesh", new Mesh { name = "JointCompound" }),
            ("channelPaintMesh", new Mesh { name = "Paint" }), ("transparentMaterial", EngineHost.CreateMaterial("Transparent")),
            ("jointCompoundMaterial", EngineHost.CreateMaterial("JointCompound")), ("paintMaterial", EngineHost.CreateMaterial("Paint")),
            ("paintLayerPrefab", Rig.Prefab<MeshRenderer>("PaintLayer").gameObject), ("jointCompoundLayerPrefab", Rig.Prefab<MeshRenderer>("CompoundLayer").gameObject),
            ("brushMaterials", new List<Material> { EngineHost.CreateMaterial("Brush") }));
        return Rig.Quest(QuestObjectiveType.JointCompountUsing, QuestObjectiveType.PaintUsing, QuestObjectiveType.CementMortarUsing);
    }

    private static ChannelElement Channel(float x, float y, float z, ChannelPlace place, UsedTool tool = UsedTool.Drill)
    {
        // Each channel is a 0.1 cube on the tool target layer; it starts with the transparent
        // material, and a MeshFilter for the controller to replace.
        var channel = Rig.Solid<ChannelElement>("Channel", new Vector3(x, y, z), Rig.ToolTarget, new Vector3(0.1f, 0.1f, 0.1f));
        channel.channelPlace = place;
        channel.madeWith = tool;
        channel.gameObject.AddComponent<MeshFilter>();
        channel.gameObject.AddComponent<MeshRenderer>().sharedMaterial = EngineHost.CreateMaterial("Transparent");
        return channel;
    }

    /// <summary>
    /// Holds a fresh tool with the given charge, aims at the target and clicks once; the tool is
    /// returned so its charge can be checked.
    /// </summary>
    private static UtilityItem Use<T>(string id, float value, Component target) where T : UtilityItem
    {
        UtilityItem tool = Rig.Hold(Rig.Tool<T>(id, 3), value);
        Rig.Aim(target);
        Rig.Click();
        return tool;
    }

    [Fact]
    public void WallChannelsAreFilledPaintedAndDryAway()
    {
        Quest quest = Start();
        ChannelElement aimed = Channel(0, 1.6f, 1, ChannelPlace.Wall), near = Channel(0.25f, 1.6f, 1, ChannelPlace.Wall), far = Channel(-0.6f, 1.6f, 1, ChannelPlace.Wall);
        var knife = Use<PuttyKnifeItem>("Item_PuttyKnife", 3, aimed);
        // One putty knife click fills the aimed channel and the one 0.25 away, but not the channel
        // 0.6 away.
        Assert.Equal(new[] { ChannelType.JointCompound, ChannelType.JointCompound, ChannelType.Hole }, new[] { aimed, near, far }.Select(c => c.ChannelType));
        Assert.Equal(("JointCompound", "JointCompound"), (aimed.meshFilter.mesh.name, near.meshRenderer.sharedMaterial.name));
        // The knife loses one unit for the click, while the compound objective counts both filled
        // channels.
        Assert.Equal((2f, 2), (knife.currentUsingValue, quest.objectives[0].currentAmount));

        Use<PaintRollerItem>("Item_PaintRoller", 3, near);
        Assert.Equal((ChannelType.Paint, "Paint"), (aimed.ChannelType, near.meshFilter.mesh.name));
        Assert.Equal(2, quest.objectives[1].currentAmount);
        // After just over ten seconds the painted channels are removed and the untouched hole
        // stays.
        EngineHost.RunSeconds(10.1f);
        Assert.False(aimed || near);
        Assert.True(far);
    }

    [Fact]
    public void MaterialsGoOnlyOnTheirPlaceAndStage()
    {
        Quest quest = Start();
        ChannelElement floor = Channel(0, 0.05f, 1, ChannelPlace.Floor, UsedTool.Grinder), side = Channel(0.2f, 0.05f, 1, ChannelPlace.Floor, UsedTool.Grinder);
        ChannelElement wall = Channel(0, 0.2f, 1.1f, ChannelPlace.Wall, UsedTool.Grinder);
        EngineHost.RunFrames(1);
        // After a frame the required amounts match the channels: one wall channel for compound and
        // paint, two floor channels for mortar.
        Assert.Equal(new[] { 1, 1, 2 }, quest.objectives.Select(o => o.requiredAmount));

        // Compound is refused on a floor channel and the knife keeps all 3 units; paint is refused
        // on a wall channel that is still a hole.
        Assert.Equal(3f, Use<PuttyKnifeItem>("Item_PuttyKnife", 3, floor).currentUsingValue);
        Use<PaintRollerItem>("Item_PaintRoller", 3, wall);
        // A trowel with no charge leaves the floor channel a hole, while the next click with 3
        // units fills both floor channels but not the wall.
        var trowel = Use<TrowelItem>("Item_Trowel", 0, floor);
        Assert.Equal(new[] { ChannelType.Hole, ChannelType.Hole }, new[] { floor, wall }.Select(c => c.ChannelType));
        trowel.currentUsingValue = 3;
        Rig.Click();
        Assert.Equal(new[] { ChannelType.CementMortar, ChannelType.CementMortar, ChannelType.Hole }, new[] { floor, side, wall }.Select(c => c.ChannelType));
        Assert.Equal(2, quest.objectives[2].currentAmount);

        // Resetting a channel to its default state takes it out of drying: it outlasts the ten
        // seconds and returns to the transparent material.
        side.SetDefaultState();
        EngineHost.RunSeconds(10.1f);
        Assert.False(floor);
        Assert.True(side);
        Assert.StartsWith("Transparent", side.meshRenderer.sharedMaterial.name);
    }
}
