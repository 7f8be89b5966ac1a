// Stand-in for the engine's audio (AudioClip, AudioSource, AudioListener, AudioType; the engine is not rebuilt
// here): nothing is heard, sources keep their settings and play for the clip's length, measured on Time.time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType
    {
        WAV = 20
    }

    public class AudioClip : Object
    {
        // Stand-in-only: the engine makes clips from imported or downloaded audio.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioListener : Behaviour
    {
        private static float masterVolume = 1f;

        static AudioListener()
        {
            Engine.Resetting += () => masterVolume = 1f;
        }

        public static float volume
        {
            get { return masterVolume; }
            set { masterVolume = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;

        private AudioPlayback playback;

        // The playback belongs to this component: a clone (fields copied by Instantiate) starts silent.
        private AudioPlayback Playback
        {
            get
            {
                if (playback == null || playback.Owner != this)
                {
                    playback = new AudioPlayback { Owner = this };
                }
                return playback;
            }
        }

        // Stand-in-only: every clip given to PlayOneShot, in order.
        public List<AudioClip> OneShots { get { return Playback.OneShots; } }

        public float time
        {
            get { return Playback.Playing ? Position : Playback.PendingTime; }
            set
            {
                AudioPlayback p = Playback;
                if (p.Playing)
                {
                    p.StartOffset = value;
                    p.StartedAt = Time.time;
                }
                else
                {
                    p.PendingTime = value;
                }
            }
        }

        public bool isPlaying
        {
            get
            {
                AudioPlayback p = Playback;
                return (p.Playing && (loop || clip == null || Position < clip.length)) || Time.time < p.OneShotsEndAt;
            }
        }

        private float Position
        {
            get { return Playback.StartOffset + (Time.time - Playback.StartedAt) * Mathf.Abs(pitch); }
        }

        // Plays on enabling when playOnAwake is set; stops when disabled, as in the engine.
        internal override void LiveChanged()
        {
            if (live && playOnAwake)
            {
                Play();
            }
            else if (!live)
            {
                Stop();
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null)
            {
                return;
            }
            AudioPlayback p = Playback;
            p.Playing = true;
            p.StartedAt = Time.time + delay;
            p.StartOffset = p.PendingTime;
            p.PendingTime = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            AudioPlayback p = Playback;
            p.OneShots.Add(clip);
            float end = pitch == 0f ? float.PositiveInfinity : Time.time + clip.length / Mathf.Abs(pitch);
            p.OneShotsEndAt = Mathf.Max(p.OneShotsEndAt, end);
        }

        public void Stop()
        {
            Playback.Playing = false;
            Playback.OneShotsEndAt = 0f;
        }
    }

    internal class AudioPlayback
    {
        internal AudioSource Owner;
        internal bool Playing;
        internal float StartedAt;
        internal float StartOffset;
        internal float PendingTime;
        internal float OneShotsEndAt;
        internal readonly List<AudioClip> OneShots = new List<AudioClip>();
    }
}
