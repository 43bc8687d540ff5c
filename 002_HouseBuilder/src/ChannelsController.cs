/*
 * Holds the meshes, materials, prefabs and brush settings that channels switch between. It keeps
 * separate lists of floor and wall-and-ceiling channels, and their counts set the quest's required
 * amounts. Channel elements call into it to convert neighbours within a brush radius and to run
 * the ten-second drying fades that end with the channel destroyed.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ChannelsController : Singleton<ChannelsController>
{
    public Mesh channelDefaultMesh;
    public Mesh channelJointCompoundMesh;
    public Mesh channelPaintMesh;

    [Space, HideInInspector]
    public float paintBrushRadius = 0.3f;
    [HideInInspector]
    public float paintLayerAnimationTime = 0.5f;

    [Space, HideInInspector]
    public float jointCompoundBrushRadius = 0.2f;
    [HideInInspector]
    public float jointCompoundLayerAnimationTime = 0.25f;


    [Space]
    public Material transparentMaterial;
    public Material jointCompoundMaterial;
    public Material paintMaterial;

    public GameObject paintLayerPrefab;
    public GameObject jointCompoundLayerPrefab;

    /// <summary>
    /// Filled only by AddChannel; nothing here removes entries.
    /// </summary>
    public List<ChannelElement> wallAndCeilingChannels = new List<ChannelElement>();
    public List<ChannelElement> floorChannels = new List<ChannelElement>();

    [Space]
    public List<Material> brushMaterials;

    /// <summary>
    /// Example: after three wall channels and two floor channels register, the joint compound and
    /// paint objectives each require 3 and the cement mortar objective requires 2.
    /// </summary>
    public void AddChannel(ChannelElement channel)
    {
        if (channel.channelPlace == ChannelPlace.Floor)
        {
            floorChannels.Add(channel);
        }
        else
        {
            wallAndCeilingChannels.Add(channel);
        }

        if (QuestManager.currentQuest != null)
        {
            AddChannelAsRequiredObjective();
        }
    }

    private void AddChannelAsRequiredObjective()
    {
        foreach (var obj in QuestManager.currentQuest.objectives)
        {
            if (obj.objectiveType == QuestObjectiveType.JointCompountUsing || obj.objectiveType == QuestObjectiveType.PaintUsing)
            {
                obj.requiredAmount = wallAndCeilingChannels.Count;
            }
            else if (obj.objectiveType == QuestObjectiveType.CementMortarUsing)
            {
                obj.requiredAmount = floorChannels.Count;
            }
        }

        Singleton<QuestProgressBar>.Instance.UpdateProgress();
    }

    /// <summary>
    /// Stores the tween on the channel so SetDefaultState can kill it. When the fade ends, the
    /// channel is destroyed only if it is still painted. If its state changed in the meantime, the
    /// alpha snaps back to full instead.
    /// </summary>
    public void AnimatePaintDrying(ChannelElement channel)
    {
        channel.sequence = DOTween.Sequence();
        channel.sequence.Append(channel.meshRenderer.material.DOFade(0f, 10f));
        channel.sequence.AppendCallback(() =>
        {
            if (channel.ChannelType == ChannelType.Paint)
                Destroy(channel.gameObject);
            else
                channel.meshRenderer.material.DOFade(1f, 0f);
        });
    }

    public void ApplyPaintToNearbyChannels(Vector3 position)
    {
        // Finds colliders within paintBrushRadius (0.3 by default) around the stroke. Only those
        // carrying a ChannelElement in the joint compound state are painted, and each conversion
        // counts toward the quest.
        var colliders = Physics.OverlapSphere(position, paintBrushRadius);

        foreach (var collider in colliders)
        {
            var channel = collider.GetComponent<ChannelElement>();
            if (channel != null && channel.ChannelType == ChannelType.JointCompound)
            {
                channel.ApplyPaintBase();
            }
        }
    }

    public void ApplyJointCompoundToNearbyChannels(Vector3 position)
    {
        var colliders = Physics.OverlapSphere(position, jointCompoundBrushRadius);

        foreach (var collider in colliders)
        {
            var channel = collider.GetComponent<ChannelElement>();
            if (channel != null && channel.ChannelType == ChannelType.Hole)
            {
                channel.ApplyJointCompoundBase();
            }
        }
    }

    public void ApplyCementMortarToNearbyChannels(Vector3 position)
    {
        // Uses the joint compound radius. The place check keeps wall and ceiling holes inside the
        // sphere out of the mortar pass.
        var colliders = Physics.OverlapSphere(position, jointCompoundBrushRadius);

        foreach (var collider in colliders)
        {
            var channel = collider.GetComponent<ChannelElement>();
            if (channel != null && channel.ChannelType == ChannelType.Hole && channel.channelPlace == ChannelPlace.Floor)
            {
                channel.ApplyCementMortarBase();
            }
        }
    }

    public void AnimateCementMortarDrying(ChannelElement channel)
    {
        channel.sequence = DOTween.Sequence();
        channel.sequence.Append(channel.meshRenderer.material.DOFade(0f, 10f));
        channel.sequence.AppendCallback(() =>
        {
            if (channel.ChannelType == ChannelType.CementMortar)
                Destroy(channel.gameObject);
            else
                channel.meshRenderer.material.DOFade(1f, 0f);
        });
    }

    public Material GetRandomBrush()
    {
        // Random.Range with integers excludes the upper bound, so any index from 0 to Count − 1
        // can be picked. An empty list makes the indexing throw.
        return brushMaterials[Random.Range(0, brushMaterials.Count)];
    }
}
