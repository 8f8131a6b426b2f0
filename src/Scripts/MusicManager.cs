using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager music;
    private AudioSource audioSource;

    public List<AudioClip> tracks = new List<AudioClip>();

    /// <summary>
    /// Single instance that survives scene loads. Songs play on the object's second AudioSource, so
    /// the object needs at least two.
    /// </summary>
    void Awake()
    {
        // --- sets up singleton pattern ---
        if (music == null)
        {
            music = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (music != this)
        {
            Destroy(gameObject);
            return;
        }
        // --- sets up singleton pattern ---

        // --- retrieves the sfx audio source ---
        audioSource = gameObject.GetComponents<AudioSource>()[1];
        // --- retrieves the sfx audio source ---
    }

    // Start is called before the first frame update
    void Start()
    {
        // With no tracks, the song loop never starts.
        if (tracks.Count > 0)
        {
            ChooseSong();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The int overload of Random.Range excludes its maximum, so any index including the last can
    /// be picked. The same song may repeat.
    /// </summary>
    void ChooseSong()
    {
        // --- plays the song ---
        audioSource.clip = tracks[Random.Range(0, tracks.Count)];
        audioSource.Play();
        // --- plays the song ---

        StartCoroutine(Song());
    }

    IEnumerator Song()
    {
        // The wait runs in scaled time while audio plays at normal speed, so slow motion delays
        // the next pick.
        yield return new WaitForSeconds(audioSource.clip.length);

        ChooseSong();
    }
}
