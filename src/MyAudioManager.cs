/*
 * Plays background music by picking a random clip from Clips, delayed by interval seconds,
 * whenever the source is idle and SoundManager is not muted. Update applies musicVolume every
 * frame, so after StopBGM a new random clip starts on the next frame unless sound is muted.
 */
using UnityEngine;

public class MyAudioManager : MonoSingleton<MyAudioManager>
{
    public AudioSource audioSource;
    public AudioClip[] Clips;
    public float musicVolume;
    public int randomNum;
    float intervalCache;
    public float interval = 2f;
    // Start is called before the first frame update
    void Start()
    {
        randomNum = Clips.Length;
        if (!MonoSingleton<SoundManager>.Instance.IsMute())
        {
            randomPlay();
        }
    }

    // Update is called once per frame
    void Update()
    {
        audioSource.volume = musicVolume;
        if (!audioSource.isPlaying)
        {
            randomPlay();
        }
    }

    void randomPlay()
    {
        if (!MonoSingleton<SoundManager>.Instance.IsMute())
        {
            var rn = Random.Range(0, randomNum);

            audioSource.clip = Clips[rn];
            Debug.Log("swith to clip " + rn);

            audioSource.PlayDelayed(interval);
        }
    }

    public void StopBGM()
    {
        audioSource.Stop();
    }

    public void PlayBGM()
    {
        audioSource.Play();
    }
}
