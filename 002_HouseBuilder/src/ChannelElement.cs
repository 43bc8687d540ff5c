/*
 * Turns a cut channel through a series of surface states: a wall or ceiling hole takes joint
 * compound and then paint, and a floor hole takes cement mortar. Each public Apply method checks
 * the current state and place, converts this element, spreads the same change to matching channels
 * nearby through ChannelsController, and plays a short brush-stroke layer. The Base methods do
 * only the conversion, and the controller calls them on neighbours. Grinder-made channels register
 * with the controller on Start, and SetDefaultState returns an element to an empty hole.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class ChannelElement : MonoBehaviour, IToolAction
{
    /// <summary>
    /// Current surface state. The controller's nearby passes read it, and only the Base methods and
    /// SetDefaultState change it.
    /// </summary>
    ChannelType channelType;
    public UsedTool madeWith;
    /// <summary>
    /// Must be set before Start runs, because Start hands the element to the controller, which
    /// sorts it into the floor list or the wall-and-ceiling list by this value.
    /// </summary>
    public ChannelPlace channelPlace;

    [HideInInspector]
    public MeshFilter meshFilter;
    [HideInInspector]
    public MeshRenderer meshRenderer;

    /// <summary>
    /// Drying tween started by the controller for paint and cement mortar. SetDefaultState kills it
    /// so that its end callback cannot destroy a reset channel.
    /// </summary>
    [HideInInspector]
    public Sequence sequence;

    public ChannelType ChannelType
    {
        get { return channelType; }
    }

    private void Start()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();

        // Only grinder-made channels are registered, so only they count toward the quest's
        // required amounts.
        if (madeWith == UsedTool.Grinder)
            Singleton<ChannelsController>.Instance.AddChannel(this);
    }

    public void SetChannelPlace(ChannelPlace place)
    {
        channelPlace = place;
    }

    public bool ApplyJointCompound()
    {
        // This element is converted before the nearby pass, so the pass, which takes only holes,
        // skips it and does not count it twice. Returning false tells the caller the tool did
        // nothing here.
        if (channelType == ChannelType.Hole && (channelPlace == ChannelPlace.Wall || channelPlace == ChannelPlace.Ceiling))
        {
            ApplyJointCompoundBase();
            Singleton<ChannelsController>.Instance.ApplyJointCompoundToNearbyChannels(transform.position);

            CreateAndAnimateJointCompoundLayer();
            return true;
        }
        return false;
    }

    public void ApplyJointCompoundBase()
    {
        meshFilter.mesh = Singleton<ChannelsController>.Instance.channelJointCompoundMesh;
        meshRenderer.material = Singleton<ChannelsController>.Instance.jointCompoundMaterial;
        channelType = ChannelType.JointCompound;

        // Runs once per converted channel, so a single stroke that also converts three neighbours
        // adds four to the objective.
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.JointCompountUsing);

        // During the gameplay tutorial the channel is pushed 0.001 along world X. The loop returns
        // as soon as any tutorial channel is not yet covered, so the next tutorial step appears
        // only once all of them are joint compound.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            transform.position += new Vector3(0.001f, 0f, 0f);

            foreach (var channel in Singleton<GameplayTutorialController>.Instance.channelTutorialElements)
            {
                if (channel.ChannelType != ChannelType.JointCompound)
                    return;
            }

            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("CoverChannels_2"))
                Singleton<GameplayTutorialController>.Instance.ShowPlaceItemsTutorial_2();
        }
    }

    public bool ApplyPaint()
    {

        // Paint needs joint compound underneath, so a bare hole or a floor channel returns false.
        if (channelType == ChannelType.JointCompound && (channelPlace == ChannelPlace.Wall || channelPlace == ChannelPlace.Ceiling))
        {
            ApplyPaintBase();

            Singleton<ChannelsController>.Instance.ApplyPaintToNearbyChannels(transform.position);
            CreateAndAnimatePaintLayer();
            return true;
        }
        return false;
    }

    public void ApplyPaintBase()
    {
        meshFilter.mesh = Singleton<ChannelsController>.Instance.channelPaintMesh;
        meshRenderer.material = Singleton<ChannelsController>.Instance.paintMaterial;
        channelType = ChannelType.Paint;

        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.PaintUsing);

        // Starts the ten-second fade, which ends by destroying this channel if it is still
        // painted.
        Singleton<ChannelsController>.Instance.AnimatePaintDrying(this);

        // Moves 0.001 back along world X. SetDefaultState adds it again when it resets a painted
        // channel.
        transform.position -= new Vector3(0.001f, 0f, 0f);

        if (!TutorialManager.gameplayTutorialPassed)
        {
            foreach (var channel in Singleton<GameplayTutorialController>.Instance.channelTutorialElements)
            {
                if (channel.ChannelType != ChannelType.Paint)
                    return;
            }

            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("PaintWall_2"))
                Singleton<GameplayTutorialController>.Instance.ShowFinalTutorial_2();
        }
    }

    public bool ApplyCementMortar()
    {
        // Cement mortar is floor-only and reuses the joint compound mesh, material and brush
        // layer. Only the state value and the drying behaviour differ.
        if (channelType == ChannelType.Hole && channelPlace == ChannelPlace.Floor)
        {
            ApplyCementMortarBase();

            Singleton<ChannelsController>.Instance.ApplyCementMortarToNearbyChannels(transform.position);
            CreateAndAnimateJointCompoundLayer();
            return true;
        }
        return false;

    }

    public void ApplyCementMortarBase()
    {
        meshFilter.mesh = Singleton<ChannelsController>.Instance.channelJointCompoundMesh;
        meshRenderer.material = Singleton<ChannelsController>.Instance.jointCompoundMaterial;
        channelType = ChannelType.CementMortar;
        Singleton<ChannelsController>.Instance.AnimateCementMortarDrying(this);

        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.CementMortarUsing);
    }


    private void CreateAndAnimatePaintLayer()
    {
        // Spawned as a child so it follows the channel. It starts at local X 0.6 with zero X
        // scale, then grows to 0.12 while sliding to X 0 over paintLayerAnimationTime, which looks
        // like a stroke sweeping across.
        GameObject paintPlane = Instantiate(Singleton<ChannelsController>.Instance.paintLayerPrefab, transform);

        paintPlane.transform.localPosition = new Vector3(0.6f, 0f, 0.01f);
        paintPlane.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        paintPlane.transform.localScale = new Vector3(0f, paintPlane.transform.localScale.y, paintPlane.transform.localScale.z);

        MeshRenderer paintMeshRenderer = paintPlane.GetComponent<MeshRenderer>();
        // Reading material after the assignment gives this renderer its own copy, so setting the
        // colour does not tint the shared brush material.
        paintMeshRenderer.material = Singleton<ChannelsController>.Instance.GetRandomBrush();
        paintMeshRenderer.material.color = Color.white;

        Sequence paintDryingLayerSequence = DOTween.Sequence();

        paintDryingLayerSequence.Append(paintPlane.transform.DOScale(
            new Vector3(0.12f, paintPlane.transform.localScale.y, paintPlane.transform.localScale.z), Singleton<ChannelsController>.Instance.paintLayerAnimationTime));
        paintDryingLayerSequence.Join(paintPlane.transform.DOLocalMoveX(0f, Singleton<ChannelsController>.Instance.paintLayerAnimationTime));
        // After the stroke the layer fades out over ten seconds and is then destroyed, so no brush
        // planes are left behind.
        paintDryingLayerSequence.Append(paintMeshRenderer.material.DOFade(0f, 10f));
        paintDryingLayerSequence.AppendCallback(() => Destroy(paintPlane));
    }

    private void CreateAndAnimateJointCompoundLayer()
    {
        GameObject jointCompoundPlane = Instantiate(Singleton<ChannelsController>.Instance.jointCompoundLayerPrefab, transform);

        // Same stroke as the paint layer but shorter: it slides from local X 0.35 to 0 and grows
        // to 0.07 over jointCompoundLayerAnimationTime, tinted gray.
        jointCompoundPlane.transform.localPosition = new Vector3(0.35f, 0f, 0.01f);
        jointCompoundPlane.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        jointCompoundPlane.transform.localScale = new Vector3(0f, jointCompoundPlane.transform.localScale.y, jointCompoundPlane.transform.localScale.z);

        MeshRenderer jointCompoundMeshRenderer = jointCompoundPlane.GetComponent<MeshRenderer>();
        jointCompoundMeshRenderer.material = Singleton<ChannelsController>.Instance.GetRandomBrush();
        jointCompoundMeshRenderer.material.color = Color.gray;

        Sequence paintDryingLayerSequence = DOTween.Sequence();

        paintDryingLayerSequence.Append(jointCompoundPlane.transform.DOScale(
            new Vector3(0.07f, jointCompoundPlane.transform.localScale.y, jointCompoundPlane.transform.localScale.z), Singleton<ChannelsController>.Instance.jointCompoundLayerAnimationTime));
        paintDryingLayerSequence.Join(jointCompoundPlane.transform.DOLocalMoveX(0f, Singleton<ChannelsController>.Instance.jointCompoundLayerAnimationTime));
        paintDryingLayerSequence.Append(jointCompoundMeshRenderer.material.DOFade(0f, 10f));
        paintDryingLayerSequence.AppendCallback(() => Destroy(jointCompoundPlane));
    }

    public void SetDefaultState()
    {
        // Killing the drying tween cancels its destroy callback. The zero-length fade restores the
        // full alpha the tween may have taken away.
        if (sequence != null)
        {
            sequence.Kill();
            meshRenderer.material.DOFade(1f, 0f);
        }

        meshFilter.mesh = Singleton<ChannelsController>.Instance.channelDefaultMesh;
        meshRenderer.material = Singleton<ChannelsController>.Instance.transparentMaterial;

        // Undoes the X shift that ApplyPaintBase applied.
        if (channelType == ChannelType.Paint)
            transform.position += new Vector3(0.001f, 0f, 0f);

        channelType = ChannelType.Hole;
    }

    /// <summary>
    /// Always empty, so channels show no tool prompt.
    /// </summary>
    public string GetToolPrompt()
    {
        return string.Empty;
    }
}
