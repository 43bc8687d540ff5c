// Stand-in for Unity's audio (AudioClip, AudioSource, UnityEngine.Audio's AudioMixerGroup): nothing
// is heard. A source plays in real time (unscaled) and stops when its clip's length has passed,
// unless it loops; one-shots end after their own clip.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public partial class AudioClip
    {
        private AudioClip() { }
        internal AudioClip(string name, float length) { this.name = name; this.length = length; }
        /// <summary>Seconds.</summary>
        public float length { get; private set; }
    }

    public partial class AudioSource
    {
        private static readonly List<AudioSource> sounding = new List<AudioSource>();

        static AudioSource()
        {
            Engine.Updated += () => { foreach (AudioSource s in sounding.ToArray()) s.Advance(Time.unscaledDeltaTime); };
            Engine.Resetting += sounding.Clear;
        }

        private AudioClip clipField;
        private float volumeField = 1f;
        [NonSerialized] private bool playing;
        [NonSerialized] private float position;
        [NonSerialized] private List<float> oneShotsLeft = new List<float>();

        /// <summary>Changing the clip stops what the source was playing from the old one.</summary>
        public AudioClip clip
        {
            get => clipField;
            set { if (value != clipField) { playing = false; position = 0; } clipField = value; }
        }
        public float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => playing || oneShotsLeft.Count > 0;

        /// <summary>Starts the clip from its beginning.</summary>
        public void Play()
        {
            if (!CanPlay() || clipField == null) return;
            position = 0;
            playing = true;
            Sound();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            oneShotsLeft.Add(clip.length);
            Sound();
        }

        public void Stop()
        {
            playing = false;
            position = 0;
            oneShotsLeft.Clear();
            sounding.Remove(this);
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private void Sound() { if (!sounding.Contains(this)) sounding.Add(this); }

        /// <summary>A disabled, inactive or destroyed source falls silent, as Unity's does.</summary>
        private void Advance(float dt)
        {
            if (!this || !isActiveAndEnabled) { Stop(); return; }
            if (playing)
            {
                position += dt;
                float length = clipField == null ? 0 : clipField.length;
                if (position >= length)
                {
                    if (loop && length > 0) position %= length;
                    else if (!loop) { playing = false; position = 0; }
                }
            }
            for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
                if ((oneShotsLeft[i] -= dt) <= 0) oneShotsLeft.RemoveAt(i);
            if (!playing && oneShotsLeft.Count == 0) sounding.Remove(this);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
