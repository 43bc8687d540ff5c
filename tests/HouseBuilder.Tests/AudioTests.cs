/*
 * Checks the audio manager after booting to the menu. Volumes are read from PlayerPrefs, and
 * listed sounds play only as long as their clip. Item sounds start, stop and are not restarted.
 * The AudioController sliders write their values back to the sources and to PlayerPrefs.
 */
using UnityEngine;
using Xunit;

public class AudioTests : UiTest
{
    [Fact]
    public void SoundsAndItemSoundsPlayAndTheSlidersStartFromAndStoreTheVolumes()
    {
        // The prefs are set before boot so the manager starts from them. The item source follows
        // the sound volume, 0.6.
        PlayerPrefs.SetFloat("MusicVolume", 0.3f);
        PlayerPrefs.SetFloat("SoundVolume", 0.6f);
        BootToMenu();
        AudioManager audio = DependencyManager.audioManager;
        AudioSource music = Source("musicSource"), sound = Source("soundSource"), item = Source("itemSoundSource");
        Assert.Equal((0.3f, 0.6f, 0.6f, true), (music.volume, sound.volume, item.volume, music.loop));
        // A 0.2 s click clip has ended by 0.22 s.
        ListSound(Sound.Click, 0.2f);
        audio.PlaySound(Sound.Click);
        Assert.True(sound.isPlaying);
        EngineHost.RunSeconds(0.22f);
        Assert.False(sound.isPlaying);
        AudioClip drill = EngineHost.CreateAudioClip("Drill", 3f);
        audio.PlayItemSound(drill);
        Assert.Equal((drill, true), (item.clip, item.isPlaying));
        audio.StopItemSound();
        Assert.False(item.isPlaying);

        var controller = Scenery.Make<AudioController>("Volume");
        EngineHost.RunFrames(1);
        Assert.Equal((0.3f, 0.6f), (controller.musicSlider.value, controller.soundSlider.value));
        (controller.musicSlider.value, controller.soundSlider.value) = (0.8f, 0.2f);
        Assert.Equal((0.8f, 0.2f, 0.2f, 0.8f, 0.2f), (music.volume, sound.volume, item.volume, PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("SoundVolume")));
    }

    [Fact]
    public void TheFirstListedClipPlaysUnlistedSoundsAreSilentAndAPlayingItemClipIsNotRestarted()
    {
        BootToMenu();
        AudioManager audio = DependencyManager.audioManager;
        AudioSource sound = Source("soundSource"), item = Source("itemSoundSource");
        // Drill has no listed clip, so nothing plays.
        audio.PlaySound(Sound.Drill);
        Assert.False(sound.isPlaying);
        ListSound(Sound.Click, 0.2f);
        // With clips of 0.2 s and 5 s listed for Click, silence at 0.22 s shows that the first one
        // played.
        ListSound(Sound.Click, 5f);
        audio.PlaySound(Sound.Click);
        EngineHost.RunSeconds(0.22f);
        Assert.False(sound.isPlaying);

        AudioClip drill = EngineHost.CreateAudioClip("Drill", 1f), trowel = EngineHost.CreateAudioClip("Trowel", 1f);
        audio.PlayItemSound(drill);
        EngineHost.RunSeconds(0.6f);
        // Replaying the same 1 s clip at 0.6 s must not restart it, so it has stopped by 1.02 s.
        audio.PlayItemSound(drill);
        EngineHost.RunSeconds(0.42f);
        Assert.False(item.isPlaying);
        audio.PlayItemSound(drill);
        // A different clip replaces the one playing at once.
        audio.PlayItemSound(trowel);
        Assert.Equal((trowel, true), (item.clip, item.isPlaying));
    }
}
