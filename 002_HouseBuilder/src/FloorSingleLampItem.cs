/*
 * Floor variant of LampItem: the preview follows the floor hit plus localOffset and turns with the
 * rotate action, and Use spawns the lamp there with the accumulated FinalRotation unless
 * IsColliding is set.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FloorSingleLampItem : LampItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        Floor floor = toolAction as Floor;
        if (floor != null)
        {
            SpawnLamp(hit.point, hit.normal);
        }
    }

    public override void SpawnLamp(Vector3 position, Vector3 normal)
    {
        if (IsColliding)
            return;

        // The base call runs first; the lamp itself is created here, and FinalRotation is then
        // reset so the next lamp starts unrotated.
        base.SpawnLamp(position, normal);
        Instantiate(lampPrefab, position + localOffset, FinalRotation);
        FinalRotation = Quaternion.identity;
        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FloorSingleLampInstallation);
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        Floor floor = toolAction as Floor;
        // The preview appears only after the gameplay tutorial, and LampPreview must exist once
        // base.ShowPreview returns.
        if (floor != null && TutorialManager.gameplayTutorialPassed)
        {
            base.ShowPreview(toolAction, hit);
            LampPreview.transform.position = hit.point + localOffset;
            if (rotatingActionReference.action.WasPressedThisFrame())
            {
                RotateLampPreview();
            }

            LampPreview.SetActive(true);
        }
        else
        {
            HidePreview();
        }
    }
}
