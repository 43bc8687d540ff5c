/*
 * Serializable pairing of a Sound key with the audio clip to play.
 */
using UnityEngine;

[System.Serializable]
public class SoundClip
{
    public Sound type;
    public AudioClip clip;
}
