using UnityEngine;

/// <summary>
/// Plays the menu music and the sound effects on two channels of its own.
/// </summary>
[Prefab("AudioManager", true)]
public class AudioManager : Singleton<AudioManager>
{
    [SerializeField]
    private AudioSource musicChannel;
    [SerializeField]
    private AudioSource effectChannel;

    public bool MusicMuted
    {
        get { return musicChannel.mute; }
        set { musicChannel.mute = value; }
    }

    public bool EffectSoundMuted
    {
        get { return effectChannel.mute; }
        set { effectChannel.mute = value; }
    }

    /// <summary>
    /// The sound setting under its other name; it mutes the effects too.
    /// </summary>
    public bool AmbientSoundMuted
    {
        get { return EffectSoundMuted; }
        set { EffectSoundMuted = value; }
    }

    public void PlayMusic(AudioClip clip)
    {
        musicChannel.clip = clip;
        musicChannel.loop = true;
        musicChannel.Play();
    }

    public void StopMusic()
    {
        musicChannel.Stop();
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        effectChannel.PlayOneShot(clip);
    }
}
