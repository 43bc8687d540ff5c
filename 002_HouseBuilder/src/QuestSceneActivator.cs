/*
 * Enables this scene's quest-specific objects only when the active quest is the one assigned here.
 * Otherwise it disables them.
 */
using UnityEngine;

public class QuestSceneActivator : MonoBehaviour
{
    public Quest quest;
    public GameObject questElements;

    private void Start() {
        questElements.SetActive(QuestManager.currentQuest == quest);
    }
}
