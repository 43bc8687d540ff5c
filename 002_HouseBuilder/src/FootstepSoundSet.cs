/*
 * Asset pairing one surface type with the clips played for steps on it.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Effects/Footstep sound list")]
public class FootstepSoundSet : ScriptableObject
{
    public SurfaceType surfaceType;
    public AudioClip[] sounds;
}
