/*
 * Plays audio through a pool of hidden child AudioSources. Looping music and one-shot sounds each
 * take a source from _soundSource and get an AudioState entry; Update fades those entries and
 * later returns the source to the pool. Initialize must run first to create the pool and read the
 * saved music and sound volumes from PlayerPrefs. PlayerBG and PlayerSound load clips by name
 * through ResourceManager. _bgMusics keeps the names of music being played so a name is not looped
 * twice, and per-clip AudioKey timestamps rate-limit one-shots.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoSingleton<SoundManager>
{
    /// <summary>
    /// One entry per distinct AudioClip, holding the realtimeSinceStartup of its last one-shot
    /// play; DoPlayOnce checks it against minInterval.
    /// </summary>
    struct AudioKey
    {
        public AudioClip key;
        public float lastTime;
    }
    /// <summary>
    /// Per-playing-source record. It is a struct, so each change is written back with
    /// _audioState[i] = state, and skipping that would lose the update.
    /// </summary>
    struct AudioState
    {
        public AudioSource audio;
        public float stateTime;
        public float length;
        public bool isFadingIn;
        public bool isFadingOut;
        public float fadeTime;

        public float fadeOutStartVolume;

        public AudioItem item;
    };

    public const string LOCAL_KEY_MUSIC = "LOCAL_KEY_MUSIC";
    public const string LOCAL_KEY_SOUND = "LOCAL_KEY_SOUND";
    const float ConstSoundVolume = 1;
    const float ConstMusicVolume = 1;

    /// <summary>
    /// Nesting counter for AudioListener.pause. The listener stays paused while the count is above
    /// zero.
    /// </summary>
    int muteCount = 0;

    AudioSource mMainAudioSource;
    AudioListener mListener;

    float _soundVolume = 1;
    float _musicVolume = 1;

    /// <summary>
    /// Number of pooled sources created by Initialize. RequireFromPool grows the pool by 4 whenever
    /// it runs empty.
    /// </summary>
    int _initCount = 3;

    /// <summary>
    /// Idle sources wait here, inactive; a source is in either this stack or _audioState, never
    /// both.
    /// </summary>
    Stack<AudioSource> _soundSource = new Stack<AudioSource>();
    List<AudioKey> _audioKey = new List<AudioKey>();
    List<AudioState> _audioState = new List<AudioState>();

    /// <summary>
    /// Music names currently looping. PlayerBG and PlyaerCurrentBG skip names already listed, and
    /// StopMusic and StopAllMusic remove them.
    /// </summary>
    List<string> _bgMusics = new List<string>();
    /// <summary>
    /// Set by PlayerBG even while muted, so unmuting can restart the last requested music.
    /// </summary>
    string currentMusic = string.Empty;

    public void Initialize()
    {


        muteCount = 0;
        // The pool is filled before any play call, though RequireFromPool would also grow an empty
        // pool.
        AddPool(_initCount);
        GetVolume();
    }

    void AddPool(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            // Each new source sits on its own inactive child GameObject, which is activated only
            // while in use.
            GameObject newGO = new GameObject("audio" + _soundSource.Count);
            newGO.SetActive(false);

            newGO.transform.parent = transform;

            AudioSource audio = newGO.AddComponent<AudioSource>();
            audio.playOnAwake = false;
            _soundSource.Push(audio);
        }
    }
    public void IncrementMuteCounter()
    {
        // Calls must be paired: after two increments one decrement leaves the count at 1 and audio
        // still paused.
        if (++muteCount > 0)
        {
            AudioListener.pause = true;
        }
    }

    public void DecrementMuteCounter()
    {
        if (--muteCount <= 0)
        {
            AudioListener.pause = false;
        }
    }

    public void PlayLoop(AudioItem audioItem, float fadeTime)
    {
        // Items without a clip are ignored, so a name ResourceManager fails to load plays nothing.
        if (audioItem != null && audioItem.clip != null)
        {
            DoPlayLoop(audioItem, fadeTime);
        }
    }
    public void PlayNarrator(AudioItem audioItem)
    {
        if (audioItem != null && audioItem.clip != null)
        {
            DoPlayNarrator(audioItem);
        }
    }

    /// <summary>
    /// The _musicVolume set here lasts only until the next Update. The state is marked fading in,
    /// so Update sets the volume to item.volume times fade progress.
    /// </summary>
    void DoPlayLoop(AudioItem audioItem, float fadeTime)
    {
        AudioSource src = RequireFromPool(audioItem, true, fadeTime);
        src.clip = audioItem.clip;
        src.pitch = audioItem.pitch;
        src.volume = _musicVolume;
        src.Play();
    }
    void DoPlayNarrator(AudioItem audioItem)
    {
        mMainAudioSource = DoPlayOnce(audioItem);
    }
    /// <summary>
    /// Plays the clip once on a pooled source, or returns null without taking a source when the
    /// same clip played within minInterval seconds.
    /// </summary>
    AudioSource DoPlayOnce(AudioItem audioItem)
    {
        int key = FindKey(audioItem);
        AudioKey audioKey = _audioKey[key];
        // The key is per clip, so two AudioItems sharing a clip also share this interval.
        if (Time.realtimeSinceStartup - audioKey.lastTime <= audioItem.minInterval)
        {
            return null;
        }
        audioKey.lastTime = Time.realtimeSinceStartup;
        _audioKey[key] = audioKey;

        AudioSource src = RequireFromPool(audioItem, false, 0);
        src.volume = audioItem.volume;
        src.pitch = audioItem.pitch;
        // PlayOneShot leaves src.clip unset; RequireFromPool already stored the clip length in the
        // state, and Update frees the source by that length.
        src.PlayOneShot(audioItem.clip);
        if (src.pitch == 0)
        {
            Debug.LogWarning("Pitch is zero:" + audioItem.clip.name);
        }
        return src;
    }
    AudioSource RequireFromPool(AudioItem audioItem, bool isLoop, float fadeTime)
    {
        // Takes a source from the stack, activates it and records an AudioState stamped with
        // realtimeSinceStartup and the clip length, ready for Update to manage.
        if (_soundSource.Count > 0)
        {
            AudioSource src = _soundSource.Pop();
            src.gameObject.SetActive(true);
            src.loop = isLoop;
            AudioState state = new AudioState();
            state.audio = src;
            state.stateTime = Time.realtimeSinceStartup;
            state.length = audioItem.clip.length;
            state.fadeTime = fadeTime;
            state.item = audioItem;

            // Loops always start with a fade-in; one-shots never fade.
            state.isFadingIn = isLoop;
            state.isFadingOut = false;
            _audioState.Add(state);
            return src;
        }
        else
        {
            // When the stack is empty, 4 sources are added and the call repeats, which then takes
            // the pop branch.
            AddPool(4);
            return RequireFromPool(audioItem, isLoop, fadeTime);
        }
    }

    public void StopAllLoopButBGM(float fadeTime)
    {
        DoStopAllLoopButBGM(fadeTime);
    }
    public void StopLoop(AudioItem audioItem, float fadeTime)
    {
        if (audioItem != null && audioItem.clip != null)
        {
            DoStopLoop(audioItem, fadeTime);
        }
    }

    /// <summary>
    /// Flags every tracked state, music or one-shot, to fade out from its current volume over
    /// fadeTime. Update only applies fades to looping sources, so one-shots still end on their
    /// length timer.
    /// </summary>
    void DoStopAllLoopButBGM(float fadeTime)
    {
        for (int i = 0; i < _audioState.Count; ++i)
        {
            AudioState state = _audioState[i];

            state.isFadingIn = false;
            state.isFadingOut = true;
            state.stateTime = Time.realtimeSinceStartup;
            state.fadeTime = fadeTime;
            state.fadeOutStartVolume = state.audio.volume;

            _audioState[i] = state;
        }
    }

    void DoStopLoop(AudioItem audioItem, float fadeTime)
    {
        for (int i = 0; i < _audioState.Count; ++i)
        {
            // Matches by AudioItem reference and fades only the first match.
            if (_audioState[i].item == audioItem)
            {
                AudioState state = _audioState[i];

                state.isFadingIn = false;
                state.isFadingOut = true;
                state.stateTime = Time.realtimeSinceStartup;
                state.fadeTime = fadeTime;
                state.fadeOutStartVolume = state.audio.volume;

                _audioState[i] = state;

                break;
            }
        }
    }

    void DoStopLoop(string name, float fadeTime)
    {
        for (int i = 0; i < _audioState.Count; ++i)
        {
            // Matches by item name, the music name set by PlayerBG or PlyaerCurrentBG, and fades
            // only the first match.
            if (_audioState[i].item.name == name)
            {
                AudioState state = _audioState[i];

                state.isFadingIn = false;
                state.isFadingOut = true;
                state.stateTime = Time.realtimeSinceStartup;
                state.fadeTime = fadeTime;
                state.fadeOutStartVolume = state.audio.volume;

                _audioState[i] = state;

                break;
            }
        }
    }

    int FindKey(AudioItem audioItem)
    {
        int count = _audioKey.Count;
        for (int i = 0; i < count; ++i)
        {
            if (_audioKey[i].key == audioItem.clip)
            {
                return i;
            }
        }
        // A new clip starts with lastTime -1000, so its first play passes the interval check for
        // any minInterval under 1000 seconds.
        AudioKey key = new AudioKey();
        key.key = audioItem.clip;
        key.lastTime = -1000;
        _audioKey.Add(key);
        return _audioKey.Count - 1;
    }

    void Update()
    {
        // The index advances only when the entry stays; after RemoveAt the next entry shifts into
        // slot i.
        for (int i = 0; i < _audioState.Count; )
        {
            AudioState state = _audioState[i];
            if (state.audio.loop)
            {
                if (state.isFadingIn)
                {
                    // Example: item.volume 1, fadeTime 0.1, 0.04s elapsed gives progress 0.4 and
                    // volume 0.4. A fadeTime of 0 takes the else branch at once, with no division.
                    if ((Time.realtimeSinceStartup - state.stateTime) < state.fadeTime)
                    {
                        float progress = (Time.realtimeSinceStartup - state.stateTime) / state.fadeTime;
                        state.audio.volume = state.item.volume * progress;
                    }
                    else
                    {
                        state.audio.volume = state.item.volume;
                        state.isFadingIn = false;
                    }
                    _audioState[i] = state;
                    ++i;
                }
                else if (state.isFadingOut)
                {
                    if ((Time.realtimeSinceStartup - state.stateTime) < state.fadeTime)
                    {
                        // Example: start volume 0.8, fadeTime 0.1, 0.025s elapsed gives progress
                        // 0.75 and volume 0.6.
                        float progress = 1 - (Time.realtimeSinceStartup - state.stateTime) / state.fadeTime;
                        state.audio.volume = state.fadeOutStartVolume * progress;
                        _audioState[i] = state;
                        ++i;
                    }
                    else
                    {
                        // When the fade is over, the source is silenced, cleared, deactivated and
                        // returned to the pool, and its entry removed.
                        state.audio.volume = 0;
                        state.isFadingOut = false;
                        state.audio.clip = null;
                        state.audio.gameObject.SetActive(false);
                        _soundSource.Push(state.audio);
                        _audioState.RemoveAt(i);
                    }
                }
                else
                {
                    ++i;
                }
            }
            else
            {
                // One-shots are freed one second after the clip has played at its pitch, so a 2.5s
                // clip is freed after 3.5s, or after 6s at pitch 0.5.
                if ((Time.realtimeSinceStartup - state.stateTime) > (state.length / Mathf.Abs(state.item.pitch) + 1))
                {
                    state.audio.clip = null;
                    state.audio.gameObject.SetActive(false);
                    _soundSource.Push(state.audio);
                    _audioState.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }
    }


    public void FindAudioListener()
    {
        // A cached listener is kept while it is still enabled and active in the hierarchy.
        // Otherwise the first active one found is used, and failing that a listener is added to
        // the main camera or to any camera found.
        if (mListener == null || !GetActive(mListener))
        {
            mListener = null;
            AudioListener[] listeners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
            if (listeners != null)
            {
                for (int i = 0; i < listeners.Length; ++i)
                {
                    if (GetActive(listeners[i]))
                    {
                        mListener = listeners[i];
                        break;
                    }
                }
            }

            if (mListener == null)
            {
                Camera cam = Camera.main;
                if (cam == null) cam = FindObjectOfType(typeof(Camera)) as Camera;

                if (cam != null)
                    mListener = cam.gameObject.AddComponent<AudioListener>();
            }
        }
    }

    public bool IsMute()
    {
        // Music volume alone decides this, and PlayerSound also checks it.
        return _musicVolume <= 0;
    }

    /// <summary>
    /// Muting fades out every tracked source, sets music volume to 0 and stops MyAudioManager's
    /// BGM. Unmuting restores 1 and restarts currentMusic and that BGM. Either way the value is
    /// saved under LOCAL_KEY_MUSIC.
    /// </summary>
    public void SetMusicMute(bool mute)
    {
        if (mute)
        {
            StopAllMusic();
            _musicVolume = 0;
            MonoSingleton<MyAudioManager>.Instance.StopBGM();
        }
        else
        {
            _musicVolume = 1;
            PlyaerCurrentBG();
            MonoSingleton<MyAudioManager>.Instance.PlayBGM();
        }
        PlayerPrefs.SetFloat(LOCAL_KEY_MUSIC, _musicVolume);
    }

    /// <summary>
    /// Only the stored volume and saved preference change; sounds already playing keep their
    /// volume.
    /// </summary>
    public void SetSoundMute(bool mute)
    {
        if (mute)
        {
            _soundVolume = 0;
        }
        else
        {
            _soundVolume = 1;
        }
        PlayerPrefs.SetFloat(LOCAL_KEY_SOUND, _soundVolume);
    }
	
	private void GetVolume()
	{
        // With no saved key, each volume defaults to 1.
        if (PlayerPrefs.HasKey(LOCAL_KEY_MUSIC))
        {
            _musicVolume = PlayerPrefs.GetFloat(LOCAL_KEY_MUSIC);
        }
        else
        {
            _musicVolume = 1;
        }
        if (PlayerPrefs.HasKey(LOCAL_KEY_SOUND))
        {
		    _soundVolume = PlayerPrefs.GetFloat(LOCAL_KEY_SOUND);
        }
        else
        {
            _soundVolume = 1;
        }
	}

    /// <summary>
    /// 播放背景
    /// </summary>
    public void PlayerBG(string musicName)
    {
        currentMusic = musicName;

        // Returning after currentMusic is set lets SetMusicMute(false) resume this track later.
        if (IsMute())
            return;

        if (_bgMusics.Contains(musicName))
            return;

        _bgMusics.Add(musicName);

        AudioItem newBG = new AudioItem();
        newBG.name = musicName;
        newBG.volume = _musicVolume;
        // The item volume is the music volume, and the fade-in reaches it over 0.01s.
        newBG.clip = MonoSingleton<ResourceManager>.Instance.LoadAudioClip(musicName);
        PlayLoop(newBG, 0.01f);
    }

    public void PlyaerCurrentBG()
    {
        if (_bgMusics.Contains(currentMusic))
            return;

        // Names shorter than three characters are skipped, which includes the initial empty
        // currentMusic.
        if (currentMusic.Length < 3)
            return;

        _bgMusics.Add(currentMusic);

        AudioItem newBG = new AudioItem();
        newBG.name = currentMusic;
        newBG.volume = _musicVolume;
        newBG.clip = MonoSingleton<ResourceManager>.Instance.LoadAudioClip(currentMusic);
        PlayLoop(newBG, 0.1f);
    }


    public void PlayerSound(string soundName, float volume = 1, float pitch = 1)
    {
        // Sounds are skipped whenever music volume is 0, whatever the sound volume is.
        if (IsMute())
            return;

        AudioItem newBG = new AudioItem();
        newBG.name = soundName;
        // Example: volume 0.5 with sound volume 1 plays at 0.5; with sound volume 0 it plays
        // silent but still takes a source.
        newBG.volume = volume * _soundVolume;
        newBG.pitch = pitch;
        newBG.clip = MonoSingleton<ResourceManager>.Instance.LoadAudioClip(soundName);
        PlayNarrator(newBG);
    }

    public void StopSound()
    {
    }
    public void StopMusic(string musicName)
    {
        // Only names started through PlayerBG or PlyaerCurrentBG are stopped; the fade lasts 0.1s.
        if (!_bgMusics.Contains(musicName))
            return;

        DoStopLoop(musicName, 0.1f);

        _bgMusics.Remove(musicName);
    }

    public void StopAllMusic()
    {
        // This fades every tracked source, sounds included, and forgets all music names, so any
        // name can be played again.
        DoStopAllLoopButBGM(0.1f);
        _bgMusics.Clear();
    }

    /// <summary>
    /// The Unity bool conversion makes a destroyed or null behaviour count as inactive.
    /// </summary>
    bool GetActive(Behaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }
}

// 音频设置
public class AudioItem
{
    public AudioClip clip;
    /// <summary>
    /// Per-clip gap in seconds used by DoPlayOnce; a repeat within 0.1s is dropped.
    /// </summary>
    public float minInterval = 0.1f;
    /// <summary>
    /// Target volume for loop fades and one-shot volume. PlayerBG and PlayerSound overwrite this
    /// default.
    /// </summary>
    public float volume = 0.3f;
    public float pitch = 1;

    public string name = string.Empty;
}
