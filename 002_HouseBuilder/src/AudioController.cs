/*
 * Connects the music and sound sliders to the audio manager. Start restores the saved volumes,
 * defaulting to 0, and then subscribes so that later slider moves send the new value on. OnDestroy
 * removes both listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioController : MonoBehaviour
{
    public Slider musicSlider;
    public Slider soundSlider;

    private void Start()
    {
        // The values are set before the listeners are added, so restoring them does not push them
        // back to the audio manager.
        musicSlider.value = DataManager.LoadData<float>("MusicVolume", 0f);
        soundSlider.value = DataManager.LoadData<float>("SoundVolume", 0f);

        musicSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
        soundSlider.onValueChanged.AddListener(OnSoundVolumeChanged);
    }
    private void OnDestroy()
    {
        musicSlider.onValueChanged.RemoveListener(OnMusicVolumeChanged);
        soundSlider.onValueChanged.RemoveListener(OnSoundVolumeChanged);
    }

    void OnMusicVolumeChanged(float volume)
    {
        DependencyManager.audioManager.SetMusicVolume(volume);
    }
    void OnSoundVolumeChanged(float volume)
    {
        DependencyManager.audioManager.SetSoundVolume(volume);
    }
}
