/*
 * Wall-mounted lamp item. The preview and the normal-based spawn sit slightly off the surface with
 * their right axis pointing into the wall, and the inspector localOffset is turned to match the
 * wall's direction. Each spawn counts toward the wall-lamp quest objective while a quest is
 * active.
 */
using UnityEngine;

public class WallSingleLampItem : LampItem
{
    public override void SpawnLamp(Vector3 position, Vector3 normal)
    {
        if (IsColliding)
            return;

        base.SpawnLamp(position, normal);

        var offsetAlongNormal = CalculateAdjustedLocalOffset(normal);
        position += normal * 0.01f + offsetAlongNormal;

        var spawnedPrefab = Instantiate(lampPrefab, position, Quaternion.identity);
        // Setting right to -normal points the lamp's local +X into the wall.
        spawnedPrefab.transform.right = -normal;

        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.WallSingleLampInstallation);
    }

    public override void SpawnLamp(Vector3 position, Quaternion rotation)
    {
        // This overload uses the given position and rotation as they are, with no collision check
        // or offset.
        base.SpawnLamp(position, rotation);

        var spawnedPrefab = Instantiate(lampPrefab, position, rotation);

        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.WallSingleLampInstallation);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        if (TutorialManager.gameplayTutorialPassed == false)
            return;

        if (toolAction is Wall)
        {
            var offsetAlongNormal = CalculateAdjustedLocalOffset(hit.normal);
            // hit is a copy, so moving its point only affects this preview and the base call
            // below.
            hit.point += hit.normal * 0.01f + offsetAlongNormal;

            base.ShowPreview(toolAction, hit);

            LampPreview.transform.position = hit.point;
            LampPreview.transform.right = -hit.normal;

            LampPreview.SetActive(true);
        }
        else
        {
            HidePreview();
        }
    }

    private Vector3 CalculateAdjustedLocalOffset(Vector3 normal)
    {
        var adjustedOffset = Vector3.zero;

        // Picks the horizontal axis the offset's x runs along. For normal (-1,0,0) and localOffset
        // (0.1,0.5,0.2) the result is (-0.1,0.5,0.2); for normal (0,0,1) x and z swap to
        // (0.2,0.5,0.1). Ties and floor-like normals take the second branch, where Mathf.Sign(0)
        // is 1.
        if (Mathf.Abs(normal.x) > Mathf.Abs(normal.z))
        {
            adjustedOffset = new Vector3(
                localOffset.x * Mathf.Sign(normal.x),
                localOffset.y,
                localOffset.z
            );
        }
        else
        {
            adjustedOffset = new Vector3(
                localOffset.z,
                localOffset.y,
                localOffset.x * Mathf.Sign(normal.z)
            );
        }

        return adjustedOffset;
    }
}
