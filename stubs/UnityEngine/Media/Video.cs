// Stand-in for UnityEngine.Video (VideoClip, VideoPlayer): nothing is shown. A player plays its clip
// in real time while it is active and enabled, and stops at the clip's end unless it loops.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        private VideoClip() { }
        internal VideoClip(string name, double length) { this.name = name; this.length = length; }
        /// <summary>Seconds.</summary>
        public double length { get; private set; }
    }

    public class VideoPlayer : Behaviour
    {
        private static readonly List<VideoPlayer> running = new List<VideoPlayer>();

        static VideoPlayer()
        {
            Engine.Updated += () => { foreach (VideoPlayer p in running.ToArray()) p.Advance(Time.unscaledDeltaTime); };
            Engine.Resetting += running.Clear;
        }

        private VideoClip clipField;
        [NonSerialized] private double position;

        /// <summary>Changing the clip stops the player.</summary>
        public VideoClip clip
        {
            get => clipField;
            set { if (value != clipField) Halt(); clipField = value; }
        }
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clipField == null) return;
            if (!isPlaying) position = 0;
            isPlaying = true;
            if (!running.Contains(this)) running.Add(this);
        }

        private void Halt()
        {
            isPlaying = false;
            position = 0;
            running.Remove(this);
        }

        private void Advance(float dt)
        {
            if (!this) { Halt(); return; }
            if (!isActiveAndEnabled) return;
            position += dt;
            if (position < clipField.length) return;
            if (isLooping && clipField.length > 0) position %= clipField.length;
            else if (!isLooping) Halt();
        }
    }
}
