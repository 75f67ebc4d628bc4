using UnityEngine;

/// <summary>
/// Plays the intro or the game music on the AudioSource of its own object and keeps itself across
/// scene loads; a copy that a reloaded scene brings removes itself.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public AudioClip introMusic;
    public AudioClip gameMusic;

    private static MusicManager instance;
    private AudioSource source;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        source = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    public static void PlayForIntro()
    {
        instance.Play(instance.introMusic);
    }

    public static void PlayForGame()
    {
        instance.Play(instance.gameMusic);
    }

    // A clip that is already playing is left alone, so it does not restart.
    private void Play(AudioClip clip)
    {
        if (source.clip == clip && source.isPlaying) return;

        source.clip = clip;
        source.Play();
    }
}
