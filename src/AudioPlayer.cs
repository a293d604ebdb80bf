/*
 * A singleton that plays one-shot effects and a randomly chosen music track. Each is gated by
 * LocalDB.SoundFX or LocalDB.MusicFX, where 0 means off.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;
    }

    public AudioClip[] allSoundsFx;
    public AudioClip[] allMusics;

    public AudioSource fxAudioSource;
    public AudioSource musicAudioSource;

    public void Start()
    {
        PlayMusic();
    }

    public void PlayThisSoundEffect(int effectIndex, float volume = 1)
    {
        if (LocalDB.SoundFX == 0)
            return;

        fxAudioSource.volume = volume;
        fxAudioSource.PlayOneShot(allSoundsFx[effectIndex]);
    }

    public void PlayMusic()
    {
        // A random track is assigned even when music is off, so a later Play on musicAudioSource
        // uses it; allMusics must not be empty.
        if (LocalDB.MusicFX == 0)
        {
            musicAudioSource.clip = allMusics[Random.Range(0, allMusics.Length)];
            musicAudioSource.Stop();
            return;
        }
        else
        {
            musicAudioSource.clip = allMusics[Random.Range(0, allMusics.Length)];
            musicAudioSource.Play();
        }

    }

}
