/*
 * Places a three-bulb ceiling lamp in one of two modes. With no quest, or a quest without a
 * predefined fuse box, the lamp goes anywhere on a ceiling. Otherwise it goes only on quest
 * preview markers, copying the marker's pose before the marker is hidden. Each placement reports a
 * triple-lamp installation to the active quest.
 */
using UnityEngine;

public class CeilingLamp3BulbsItem : LampItem
{
    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if(QuestManager.currentQuest == null || !QuestManager.currentQuest.usePredefinedFuseBox)
        {
            if (toolAction is Ceiling)
            {
                SpawnLamp(hit.point, hit.normal);
            }
        }
        else
        {
            if (toolAction is Ceiling3BulbLampQuestPreview celing3BulbLampQuestPreview)
            {
                SpawnLamp(celing3BulbLampQuestPreview.transform.position, celing3BulbLampQuestPreview.transform.rotation);
                celing3BulbLampQuestPreview.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Free placement is blocked while the preview collides. The lamp spawns at the hit point plus
    /// localOffset with FinalRotation, which is then reset to identity so the next lamp starts
    /// unrotated.
    /// </summary>
    public override void SpawnLamp(Vector3 position, Vector3 normal)
    {
        if (IsColliding) return;

        base.SpawnLamp(position, normal);

        Instantiate(lampPrefab, position + localOffset, FinalRotation);
        FinalRotation = Quaternion.identity;

        if(QuestManager.currentQuest != null)
        {
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.CeilingTripleLampInstallation);
        }
    }

    /// <summary>
    /// Marker placement uses the marker's position and rotation as given, with no offset.
    /// </summary>
    public override void SpawnLamp(Vector3 position, Quaternion rotation)
    {
        base.SpawnLamp(position, rotation);
        Instantiate(lampPrefab, position, rotation);

        if (QuestManager.currentQuest != null)
        {
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.CeilingTripleLampInstallation);
        }
    }

    public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
    {
        // The preview appears only on a ceiling and only once the gameplay tutorial is passed; any
        // other target hides it.
        if (toolAction is Ceiling && TutorialManager.gameplayTutorialPassed)
        {
            base.ShowPreview(toolAction, hit);
            LampPreview.transform.position = hit.point + localOffset;
            // Each press of the rotate action turns the preview once, in the frame it is pressed.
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
