using UnityEngine;

/// <summary>
/// Two sources on the GameManager: the looping background music and the effects. While
/// isClipPlay is false no effect plays.
/// </summary>
public class AudioSourceManager
{
    public bool isClipPlay = true;
    private AudioSource bgMusicSource;
    private AudioSource effectSource;

    public AudioSourceManager()
    {
        bgMusicSource = GameManager.Instance.gameObject.AddComponent<AudioSource>();
        bgMusicSource.clip = Resources.Load<AudioClip>("AudioClips/BGMusic");
        bgMusicSource.loop = true;
        effectSource = GameManager.Instance.gameObject.AddComponent<AudioSource>();
    }

    public void PlayEffectMusic(string clipName)
    {
        if (isClipPlay)
        {
            effectSource.PlayOneShot(Resources.Load<AudioClip>("AudioClips/" + clipName));
        }
    }

    public void OpenBGMusic()
    {
        bgMusicSource.Play();
    }

    public void CloseBGMusic()
    {
        bgMusicSource.Stop();
    }
}
