// Stand-in for UnityEngine (engine not available here): AudioClip, AudioSource, AudioListener. No sound; playback keeps game time.
using System;
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;

        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int rate = 44100, ch = 1, bits = 16, size = 0;
            Func<int, int> i32 = o => BitConverter.ToInt32(wav, o);
            if (wav != null && wav.Length >= 12 && wav[0] == 'R' && wav[8] == 'W')
                for (int p = 12; p + 8 <= wav.Length; p += 8 + ((i32(p + 4) + 1) & ~1))
                {
                    string id = System.Text.Encoding.ASCII.GetString(wav, p, 4);
                    if (id == "fmt " && p + 24 <= wav.Length) { ch = BitConverter.ToInt16(wav, p + 10); rate = i32(p + 12); bits = BitConverter.ToInt16(wav, p + 22); }
                    else if (id == "data") { size = i32(p + 4); break; }
                    if (i32(p + 4) < 0) break;
                }
            int frame = Math.Max(1, ch * Math.Max(1, bits / 8));
            return new AudioClip { name = name, channels = ch, frequency = rate, samples = size / frame };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        bool playing, paused;
        float start, pausedAt, oneShotEnd = float.NegativeInfinity;

        float Length => clip != null ? clip.length : 0;
        public bool isPlaying
        {
            get
            {
                if (Time.time < oneShotEnd) return true;
                if (!playing || paused || clip == null) return false;
                // Playback advances one to one with Time.time, and pitch and AudioListener.pause
                // are ignored; in Unity, pitch changes how fast the clip plays and so when it
                // ends, and AudioListener.pause pauses sources.
                return loop || Time.time < start + Length;
            }
        }
        public float time
        {
            get
            {
                if (!playing || clip == null) return 0;
                float t = Math.Max(0, (paused ? pausedAt : Time.time) - start);
                return loop && Length > 0 ? t % Length : Math.Min(t, Length);
            }
            set { start = (paused ? pausedAt : Time.time) - value; }
        }
        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true; paused = false; start = Time.time + delay;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
        }
        public void Stop() { playing = paused = false; oneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; start += Time.time - pausedAt; } }
        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
        public static bool pause;
    }
}
