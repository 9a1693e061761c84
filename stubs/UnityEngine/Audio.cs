// Stand-in for UnityEngine.AudioSource, AudioClip, AudioRolloffMode and UnityEngine.Audio.AudioMixerGroup (Unity engine):
// sources hold their settings and play nothing. A source plays from Play for its clip's length (audio runs in unscaled
// time, faster with pitch), or on while it loops; placeholder clips hold no sound, so they last 0 s and a source that does not
// loop is done the frame after Play.
using System;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public int priority = 128;
        public bool playOnAwake = true;
        public bool mute;
        public bool loop;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float m_Volume = 1f;
        AudioClip playing;
        float playStart;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public void Play()
        {
            playing = clip;
            playStart = Time.unscaledTime;
        }

        public bool isPlaying
        {
            get
            {
                return playing != null && playing == clip && isActiveAndEnabled
                    && (loop || (Time.unscaledTime - playStart) * Math.Abs(pitch) <= playing.length);
            }
        }
    }
}
