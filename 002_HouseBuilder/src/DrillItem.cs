/*
 * Drills channels into walls, ceilings and floors. During the gameplay tutorial only tutorial
 * preview markers accept a channel. Afterwards any surface hit spawns one facing along the surface
 * normal, and clicking an existing channel element resets it. Holding T snaps each new point onto
 * the line set by the last point and the first direction drawn. Release clears that direction so
 * the next drag picks a new one.
 */
using UnityEngine;

public class DrillItem : UtilityItem
{
    public GameObject channelElementPrefab;
    private Vector3? lastPosition;

    [Space]
    [SerializeField] private GameObject dustParticlePrefab;
    private float positionTolerance = 0.0001f;
    private float maxDistanceThreshold = 0.4f;
    private Vector3? initialDirection;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (animator != null)
        {
            animator.SetBool("IsUsed", true);
        }

        if (!TutorialManager.gameplayTutorialPassed)
        {
            if (toolAction is ChannelTutorialPreview channelTutorialPreview)
            {
                // The tutorial channel copies the marker's pose, nudged 0.001 along world x.
                SpawnTutorialChannel(channelTutorialPreview.transform.position + new Vector3(0.001f,0,0), channelTutorialPreview.transform.rotation);
                channelTutorialPreview.UseChannel();
                DependencyManager.statsManager.AddChannelMade();
            }
        }
        else
        {
            if (toolAction is Wall || toolAction is Ceiling || toolAction is Floor)
            {
                Vector3 spawnPosition = hit.point;
                Vector3 normal = hit.normal;

                // lastPosition is set by every surface channel and kept across Release, so
                // snapping continues from the last channel even after letting go.
                if (Input.GetKey(KeyCode.T) && lastPosition != null)
                {
                    spawnPosition = GetAdjustedPosition(spawnPosition, normal);
                }

                SpawnChannel(spawnPosition, normal, GetChannelPlace(toolAction));
                // The stored point is the adjusted one, so snapped points stay on one line.
                lastPosition = spawnPosition;
                DependencyManager.statsManager.AddChannelMade();
            }
            else if (toolAction is ChannelElement channelElement)
            {
                // Drilling an existing channel resets it and still counts as a channel made.
                channelElement.SetDefaultState();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                DependencyManager.statsManager.AddChannelMade();
            }
        }
    }

    public override void Release()
    {
        base.Release();
        DependencyManager.audioManager.StopItemSound();
        initialDirection = null;
    }

    private void SpawnChannel(Vector3 position, Vector3 normal, ChannelPlace place)
    {
        // The channel is lifted 0.01 off the surface along the normal, and its forward axis is
        // then turned to point along the normal.
        position = position + normal * 0.01f;

        var spawnedHole = Instantiate(channelElementPrefab, position, Quaternion.identity);
        spawnedHole.transform.forward = normal;
        spawnedHole.GetComponent<ChannelElement>().SetChannelPlace(place);

        DependencyManager.audioManager.PlayItemSound(itemSound);
     
        if (particleEffect != null)
        {
            Instantiate(particleEffect, position, spawnedHole.transform.rotation);
            // The dust is parented to the channel with zero local rotation, so it shares the
            // channel's orientation. Both effects spawn only when particleEffect is set.
            var dust = Instantiate(dustParticlePrefab, spawnedHole.transform);
            dust.transform.position = position;
            dust.transform.localEulerAngles = Vector3.zero;
        }
    }

    private void SpawnTutorialChannel(Vector3 position, Quaternion rotation)
    {
        GameObject spawnedHole = Instantiate(channelElementPrefab, position, rotation);
        // Tutorial channels are registered in the tutorial controller's channel list.
        Singleton<GameplayTutorialController>.Instance.channelTutorialElements.Add(spawnedHole.GetComponent<ChannelElement>());

        DependencyManager.audioManager.PlayItemSound(itemSound);

        if (particleEffect != null)
        {
            Instantiate(particleEffect, position, rotation);
            var dust = Instantiate(dustParticlePrefab, spawnedHole.transform);
            dust.transform.position = position;
            dust.transform.localEulerAngles = Vector3.zero;
        }
    }

    private Vector3 GetAdjustedPosition(Vector3 position, Vector3 normal)
    {        
        if (lastPosition != null)
        {
            Vector3 drawDirection = (position - lastPosition.Value).normalized;
            if (initialDirection == null)
            {
                // A first point on the last channel gives no direction yet; it stays where it is.
                if (drawDirection == Vector3.zero) return position;
                initialDirection = drawDirection;
            }

            // Example: last point (0,1,0) and a first hit at (1,1,0) set the direction (1,0,0). A
            // later hit at (2,1.3,0) projects its offset (2,0.3,0) to (2,0,0), giving (2,1,0).
            // Hits behind the last point project to negative distances on the same line.
            Vector3 projectedPosition = Vector3.Project(position - lastPosition.Value, initialDirection.Value);
            position = lastPosition.Value + projectedPosition;           
        }

        return position;
    }

    public static ChannelPlace GetChannelPlace(IToolAction tool)
    {
        if (tool is Wall)
        {
            return ChannelPlace.Wall;
        }
        else if (tool is Ceiling)
        {
            return ChannelPlace.Ceiling;
        }
        else if (tool is Floor)
        {
            return ChannelPlace.Floor;
        }
        else
        {
            // Any other target falls back to Wall.
            return ChannelPlace.Wall;
        }
    }
}
