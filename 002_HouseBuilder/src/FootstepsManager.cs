/*
 * Plays a random footstep clip for the surface the character controller is touching. Contact
 * callbacks read the surface type from a FootstepsArea on the hit collider and swap the clip list
 * when that type differs. The last area found is cached to skip repeated component lookups, and
 * MakeStepSound then picks from the current list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class FootstepsManager : MonoBehaviour
{
    public FootstepSoundSet[] soundSets;
    public SurfaceType currentSurface;
    public AudioMixerGroup soundsGroup;

    private AudioSource audioSource;
    private AudioClip[] currentStepsSet;

    private FootstepsArea cachedFootstepsArea;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        
        ReplaceSoundSet(currentSurface);
    }

    public void ReplaceSoundSet(SurfaceType newSurfaceType)
    {
        currentSurface = newSurfaceType;

        var soundSet = soundSets.FirstOrDefault(set => set.surfaceType == currentSurface);

        // When no set matches the surface, the previous clip list stays in use.
        if (soundSet != null)
        {
            currentStepsSet = soundSet.sounds;
        }
    }

    public void MakeStepSound()
    {
        if (!audioSource.enabled)
        {
            return;
        }

        // Steps are silent while the player controller disallows footstep sounds, even with the
        // source enabled.
        if (!Singleton<FirstPersonController>.Instance.canPlayFootstepsSound)
        {
            return;
        }
        
        // Integer Random.Range excludes the upper bound, so the index runs from 0 to Length - 1.
        int index = Random.Range(0, currentStepsSet.Length);
        audioSource.outputAudioMixerGroup = soundsGroup;
        audioSource.PlayOneShot(currentStepsSet[index]);
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Hitting the cached area again skips TryGetComponent; a hit without any area clears the
        // cache but keeps the current surface and clips.
        if (cachedFootstepsArea != null && cachedFootstepsArea.gameObject == hit.gameObject)
        {
            if (cachedFootstepsArea.surfaceType != currentSurface)
            {
                ReplaceSoundSet(cachedFootstepsArea.surfaceType);
            }
        }
        else if (hit.collider.TryGetComponent(out FootstepsArea footstepsArea))
        {
            cachedFootstepsArea = footstepsArea;

            if (footstepsArea.surfaceType != currentSurface)
            {
                ReplaceSoundSet(footstepsArea.surfaceType);
            }
        }
        else
        {
            cachedFootstepsArea = null;
        }
    }
}
