/*
 * Cuts a hole while use is held for holeSawingTime, counted in useInterval steps on a progress
 * bar, in one of three modes. Before the gameplay tutorial it works only on the switch-hole
 * tutorial marker. During a quest with a predefined fuse box it works only on an
 * ElectricComponentQuestPreview marker, and otherwise on any wall. Aiming at anything else calls
 * Release, which zeroes the progress and the bar and stops the item sound. On completion Release
 * runs before the hole is spawned, so the next hole starts from zero; no branch here removes the
 * saw from the inventory.
 */
using UnityEngine;
public class HoleSawItem : UtilityItem
{
    public GameObject holeElementPrefab;
    /// <summary>
    /// With a useInterval of 0.25, the default 3 seconds takes twelve Use calls.
    /// </summary>
    [SerializeField] float holeSawingTime = 3f;

    private float _holeProgress;

    [Space]
    [SerializeField]
    private GameObject dustParticlePrefab;

    public override void Use(IToolAction toolAction, RaycastHit hit)
    {
        if (animator != null)
        {
            animator.SetBool("IsUsed", true);
        }

        // Before the tutorial is passed, only the tutorial marker makes progress; the returns keep
        // the later modes from running.
        if (!TutorialManager.gameplayTutorialPassed)
        {
            SwitchHoleTutorialPreview switchHoleTutorialPreview = toolAction as SwitchHoleTutorialPreview;
            if (switchHoleTutorialPreview != null)
            {
                _holeProgress += useInterval;
                DependencyManager.actionProgressManager.SetProgress(_holeProgress / holeSawingTime);
                if (_holeProgress >= holeSawingTime)
                {
                    Release();
                    SpawnTutorialHole(switchHoleTutorialPreview.transform.position, switchHoleTutorialPreview.transform.rotation);
                    return;
                }
                return;
            }
            Release();
            return;
        }
        // This mode keys on usePredefinedFuseBox, the same flag FuseBoxItem uses for its quest
        // marker.
        if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedFuseBox)
        {
            ElectricComponentQuestPreview holeToBoreQuestPreview = toolAction as ElectricComponentQuestPreview;
            if (holeToBoreQuestPreview != null)
            {
                _holeProgress += useInterval;
                DependencyManager.actionProgressManager.SetProgress(_holeProgress / holeSawingTime);
                if (_holeProgress >= holeSawingTime)
                {
                    Release();
                    SpawnHole(holeToBoreQuestPreview.transform.position, holeToBoreQuestPreview.transform.rotation);
                    // The marker is hidden once its hole exists.
                    holeToBoreQuestPreview.gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                Release();
            }
        }
        else
        {
            Wall wall = toolAction as Wall;
            if (wall != null)
            {
                _holeProgress += useInterval;
                DependencyManager.actionProgressManager.SetProgress(_holeProgress / holeSawingTime);
                if (_holeProgress >= holeSawingTime)
                {
                    Release();
                    SpawnHole(hit.point, hit.normal);
                    return;
                }
            }
            else
            {
                Release();
            }
        }
    }

    public override void Release()
    {
        base.Release();
        _holeProgress = 0;
        DependencyManager.actionProgressManager.SetProgress(_holeProgress);
        DependencyManager.audioManager.StopItemSound();
    }

    private void SpawnHole(Vector3 position, Vector3 normal)
    {
        position += normal * 0.01f; // odsunięcie z racji, że prefab dziury był mniejszy o rozmiar muru
        GameObject spawnedHole = Instantiate(holeElementPrefab, position, Quaternion.identity);
        spawnedHole.transform.forward = normal;
        DependencyManager.audioManager.PlayItemSound(itemSound);
        // The dust effect is spawned only together with particleEffect; it is parented to the
        // hole, placed at the hit and given zero local rotation so it takes the hole's
        // orientation.
        if (particleEffect != null)
        {
            Instantiate(particleEffect, position, Quaternion.identity);
            GameObject dustParticle = Instantiate(dustParticlePrefab, spawnedHole.transform);
            dustParticle.transform.position = position;
            dustParticle.transform.localEulerAngles = Vector3.zero;
        }

    }
    /// <summary>
    /// Quest path: the hole takes the marker's pose with no 0.01 push off the wall.
    /// </summary>
    private void SpawnHole(Vector3 position, Quaternion rotation)
    {
        GameObject spawnedHole = Instantiate(holeElementPrefab, position, rotation);
        DependencyManager.audioManager.PlayItemSound(itemSound);
        if (particleEffect != null)
        {
            Instantiate(particleEffect, position, Quaternion.identity);
            GameObject dustParticle = Instantiate(dustParticlePrefab, spawnedHole.transform);
            dustParticle.transform.position = position;
            dustParticle.transform.localEulerAngles = Vector3.zero;
        }

    }

    /// <summary>
    /// Also hides the tutorial marker and moves the tutorial on to the pattress box step; here the
    /// one-shot particle takes the marker's rotation instead of identity.
    /// </summary>
    private void SpawnTutorialHole(Vector3 position, Quaternion rotation)
    {
        GameObject spawnedHole = Instantiate(holeElementPrefab, position, rotation);
        Singleton<GameplayTutorialController>.Instance.switchHolePreview.SetActive(false);
        Singleton<GameplayTutorialController>.Instance.ShowPattressBoxTutorial_1();
        DependencyManager.audioManager.PlayItemSound(itemSound);
        if (particleEffect != null)
        {
            Instantiate(particleEffect, position, rotation);
            GameObject dustParticle = Instantiate(dustParticlePrefab, spawnedHole.transform);
            dustParticle.transform.position = position;
            dustParticle.transform.localEulerAngles = Vector3.zero;
        }

    }
}
