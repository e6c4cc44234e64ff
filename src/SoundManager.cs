/*
 * Plays sound effects and looping background music on two AudioSources that Awake adds to its own
 * GameObject, and loads each clip from Resources by name at the moment it is played. The first
 * instance becomes the static Instance. SoundOn and MusicOn are checked only when a play call is
 * made, so clearing either flag does not stop a sound that is already playing.
 */
using UnityEngine;

/// <summary>
/// Persistent player of sounds and background music; sounds play only while SoundOn, music only
/// while MusicOn.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    public bool SoundOn = true;
    public bool MusicOn = true;
    public bool VibroOn = false;

    public int currentNum = -1;

    private AudioSource soundSource;
    private AudioSource musicSource;

    public bool IsPlaying
    {
        // Reports only the music source; a sound effect that is playing does not count.
        get { return musicSource.isPlaying; }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        soundSource = gameObject.AddComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySound(SoundType type, bool loop = false)
    {
        if (!SoundOn) return;
        // The path comes from the enum name, so SoundType.buy loads "Sounds/buy". There is one
        // effect source, so each new sound replaces the clip and cuts off the previous one.
        soundSource.clip = Resources.Load("Sounds/" + type, typeof(AudioClip)) as AudioClip;
        soundSource.loop = loop;
        soundSource.Play();
    }

    public void PlayBackgroundMusic(int num)
    {
        // Set before the MusicOn check, so it holds the last track asked for, whether or not it
        // played.
        currentNum = num;
        if (!MusicOn)
        {
            StopBackgroundMusic();
            return;
        }
        // For example, num 3 loads "Sounds/Music/music3".
        musicSource.clip = Resources.Load("Sounds/Music/music" + num, typeof(AudioClip)) as AudioClip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void StopBackgroundMusic()
    {
        musicSource.Stop();
    }
}
