using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music, one-shot sounds and the held item's sound, each on its own source, and stores the
/// music and sound volumes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const string musicVolumeKey = "MusicVolume";
    private const string soundVolumeKey = "SoundVolume";

    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource soundSource;
    [SerializeField] private AudioSource itemSoundSource;

    [Space]
    [SerializeField] private AudioClip menuMusic;
    [SerializeField] private AudioClip gameplayMusic;

    [Space]
    [SerializeField] private List<SoundClip> soundClips = new List<SoundClip>();

    /// <summary>
    /// Stored volumes are applied; a source keeps its own volume while nothing is stored.
    /// </summary>
    private void Start()
    {
        musicSource.volume = DataManager.LoadData(musicVolumeKey, musicSource.volume);
        soundSource.volume = DataManager.LoadData(soundVolumeKey, soundSource.volume);
        itemSoundSource.volume = DataManager.LoadData(soundVolumeKey, itemSoundSource.volume);
    }

    /// <summary>
    /// Plays the first clip listed for the sound; a sound with no clip listed plays nothing.
    /// </summary>
    public void PlaySound(Sound sound)
    {
        SoundClip soundClip = soundClips.Find(entry => entry.type == sound);
        if (soundClip != null)
        {
            PlaySound(soundClip.clip);
        }
    }

    /// <summary>
    /// One-shot sounds overlap, so a new one does not cut off those still playing.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        soundSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Held tools call this on every use: the same clip keeps playing instead of restarting, and
    /// a different clip replaces it.
    /// </summary>
    public void PlayItemSound(AudioClip clip)
    {
        if (itemSoundSource.isPlaying && itemSoundSource.clip == clip)
        {
            return;
        }

        itemSoundSource.clip = clip;
        itemSoundSource.Play();
    }

    public void StopItemSound()
    {
        itemSoundSource.Stop();
    }

    public void PlayMenuMusic()
    {
        PlayMusic(menuMusic);
    }

    public void PlayGameplayMusic()
    {
        PlayMusic(gameplayMusic);
    }

    public void SetMusicVolume(float volume)
    {
        musicSource.volume = volume;
        DataManager.SaveData(musicVolumeKey, volume);
    }

    /// <summary>
    /// One volume covers both the one-shot sounds and the held item's sound.
    /// </summary>
    public void SetSoundVolume(float volume)
    {
        soundSource.volume = volume;
        itemSoundSource.volume = volume;
        DataManager.SaveData(soundVolumeKey, volume);
    }

    /// <summary>
    /// Loading another scene of the same kind keeps the track playing instead of restarting it.
    /// </summary>
    private void PlayMusic(AudioClip clip)
    {
        if (musicSource.isPlaying && musicSource.clip == clip)
        {
            return;
        }

        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }
}
