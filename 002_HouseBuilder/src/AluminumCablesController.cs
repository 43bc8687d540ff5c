/*
 * Tracks the aluminum elements in the scene, removes the one under the screen center on request,
 * and invokes onAllCablesDestroyed once the tracked list is empty. Elements register through
 * AddCable from their own Start, which also raises the element-removing objective's required
 * amount in the current quest; RemoveCable counts progress on that objective. A removal spawns a
 * particle effect and a falling physics copy, then destroys the original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AluminumCablesController : Singleton<AluminumCablesController>
{
    /// <summary>
    /// Registered elements; AddCable keeps duplicates out, so each element raises the objective
    /// only once.
    /// </summary>
    private List<AluminumElementAction> cables = new List<AluminumElementAction>();

    public UnityEvent onAllCablesDestroyed;

    [SerializeField] private GameObject cableRemovingParticleEffect;

    public int CableCount => cables.Count;

    /// <summary>
    /// Returns true only when an element was removed.
    /// </summary>
    public bool CheckForAluminumElementHit()
    {
        bool canRemove = false;
        bool isCable = false;

        AluminumElementAction cableAction = null;
        // All hits along the ray are scanned, not just the nearest, and RaycastAll gives them in
        // no guaranteed order.
        RaycastHit[] hit = Physics.RaycastAll(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2)));

        foreach (var hitResult in hit)
        {
            Debug.Log("Hit: " + hitResult.collider.name);
            // Both flags latch: a ChannelElement anywhere on the ray allows removal, and the first
            // AluminumElementAction found is the one acted on.
            if (!canRemove)
            {
                canRemove = hitResult.collider.GetComponent<ChannelElement>() != null;
            }

            if (!isCable)
            {
                cableAction = hitResult.collider.GetComponent<AluminumElementAction>();
                isCable = cableAction != null;
            }
        }

        if (cableAction == null) return false;

        // A Cable-type element also needs a ChannelElement on the ray; a cable hit with no channel
        // returns false and stays.
        if (cableAction.elementType == AluminumElementType.Cable)
        {
            if (canRemove && isCable)
            {
                if (cableAction != null)
                {
                    RemoveCable(cableAction);
                    Instantiate(cableRemovingParticleEffect, cableAction.transform.position, Quaternion.identity);
                    // The copy is cloned from cableAction's game object, so this runs before
                    // DestroyCable.
                    SpawnPhysicsElement(cableAction);
                    cableAction.DestroyCable();
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (isCable)
            {
                if (cableAction != null)
                {
                    RemoveCable(cableAction);
                    Instantiate(cableRemovingParticleEffect, cableAction.transform.position, Quaternion.identity);
                    SpawnPhysicsElement(cableAction);
                    cableAction.DestroyCable();
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Clones the element 0.1 units toward the camera, facing it, drops its AluminumElementAction,
    /// and gives it a Rigidbody so it falls; the clone is destroyed after 10 seconds.
    /// </summary>
    private void SpawnPhysicsElement(AluminumElementAction cableAction)
    {
        // Despite its name, this points from the element toward the camera.
        var playerForward = (Camera.main.transform.position - cableAction.transform.position).normalized;
        var spawnPosition = cableAction.transform.position + playerForward * 0.1f;

        var rotation = Quaternion.LookRotation(playerForward);
        var spawnedCable = Instantiate(cableAction.gameObject, spawnPosition
           , rotation);

        Destroy(spawnedCable.GetComponent<AluminumElementAction>());
        spawnedCable.AddComponent<Rigidbody>();
        Destroy(spawnedCable, 10);
    }

    public void AddCable(AluminumElementAction element)
    {
        if (!cables.Contains(element))
        {
            cables.Add(element);
            AddAluminumElementAsRequiredObjective();
        }
    }

    public void RemoveCable(AluminumElementAction element)
    {
        cables.Remove(element);

        if (QuestManager.currentQuest != null)
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.AluminumElementsRemoving);

        // This check follows every removal, so any call that leaves the list empty fires the event
        // again.
        if (cables.Count == 0)
        {
            onAllCablesDestroyed.Invoke();
            return;
        }
    }

    private static void AddAluminumElementAsRequiredObjective()
    {
        // Outside a quest (a sandbox house) there is no objective to raise.
        if (QuestManager.currentQuest == null) return;

        foreach (var objective in QuestManager.currentQuest.objectives)
        {
            if (objective.objectiveType == QuestObjectiveType.AluminumElementsRemoving)
                objective.requiredAmount++;
        }

        Singleton<QuestProgressBar>.Instance.UpdateProgress();
    }
}
