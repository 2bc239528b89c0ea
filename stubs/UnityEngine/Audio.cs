// Stand-in for Unity's audio (UnityEngine, UnityEngine.Audio), written for this project. No sound is made: a
// source plays on the clock (unscaled time) for its clip's length, and the mixer keeps its parameters.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        bool started;
        float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }

        float elapsed => Time.unscaledTime - startTime;

        // Playing from Play until Stop, or until the clip's length has played unless it loops.
        public bool isPlaying => started && clip != null && (loop || elapsed < clip.length);

        public float time
        {
            get => !isPlaying ? 0f : loop ? elapsed % clip.length : elapsed;
            set => startTime = Time.unscaledTime - value;
        }

        public void Play()
        {
            started = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() => started = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
