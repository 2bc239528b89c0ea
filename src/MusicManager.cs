using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Source 0 is the base track and source n + 1 is music set n. All of them play together from the
/// start so any set can fade in on the beat; the base and the set currentSource are heard.
/// </summary>
public class MusicManager : MonoBehaviour
{
    // The copy kept across scene loads.
    private static MusicManager kept;

    public int currentSource;
    [SerializeField] private float fadeTime = 3f;
    private AudioSource[] sources;
    private Tween crossfade;

    void Start()
    {
        // GlobalAssets loads again with every level, so a later copy removes itself.
        if (kept != null && kept != this)
        {
            Destroy(gameObject);
            return;
        }
        kept = this;
        DontDestroyOnLoad(gameObject);

        sources = GetComponents<AudioSource>();
        currentSource = saveManager.getMusicSet();
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].volume = i == 0 || i == currentSource + 1 ? 1 : 0;
            sources[i].Play();
        }
    }

    // Crossfades to set n; the base track is left as it is.
    public void nextSet(int n)
    {
        // A set stopped by endSync starts again.
        if (!sources[n + 1].isPlaying)
            sources[n + 1].Play();
        for (int i = 1; i < sources.Length; i++)
        {
            if (i != n + 1)
                sources[i].DOFade(0, fadeTime);
        }
        crossfade = sources[n + 1].DOFade(1, fadeTime);
        currentSource = n;
        saveManager.setMusicSet(n);
    }

    public void fadeAllMusic()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].DOFade(0, fadeTime);
        }
    }

    // Once the crossfade is over, the sources left silent stop, so only what is heard plays on.
    public void endSync()
    {
        StartCoroutine(stopSilent());
    }

    IEnumerator stopSilent()
    {
        yield return crossfade.WaitForCompletion();
        for (int i = 0; i < sources.Length; i++)
        {
            if (sources[i].volume == 0)
                sources[i].Stop();
        }
    }
}
