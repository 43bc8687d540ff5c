/*
 * Helpers for UI tests: boot to the menu, make buttons wired to a handler, reach the audio
 * manager's sources and clip list, and click with an assertion.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public abstract class UiTest : GameTest
{
    protected static void BootToMenu()
    {
        Boot();
        EngineHost.RunSeconds(0.2f);
    }

    /// <summary>A button under owner whose OnClick the scene wires to handler.</summary>
    protected static Button ButtonFor(Component owner, UnityAction handler)
    {
        // Named after the handler's method and parented under owner.
        Button button = Scenery.Make<Button>(handler.Method.Name, owner.transform);
        button.onClick.AddListener(handler);
        return button;
    }

    protected static AudioSource Source(string field) => EngineHost.Get<AudioSource>(DependencyManager.audioManager, field);

    /// <summary>
    /// Registers a clip of the given length for sound.
    /// </summary>
    protected static void ListSound(Sound sound, float seconds) => EngineHost.Get<System.Collections.Generic.List<SoundClip>>(DependencyManager.audioManager, "soundClips")
        .Add(new SoundClip { type = sound, clip = EngineHost.CreateAudioClip(sound.ToString(), seconds) });

    /// <summary>
    /// Fails when the host reports the click did not land.
    /// </summary>
    protected static void Click(Button button) => Assert.True(EngineHost.Click(button));
}
