/*
 * Scene-wide player for popup sound effects, reached through the static Instance that Awake sets.
 */
using UnityEngine;

public class PopupsAudioController : MonoBehaviour {
    public static PopupsAudioController Instance;

    private AudioSource _audio;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        _audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Assigning a new clip replaces whatever was playing, so only one popup sound plays at a time.
    /// </summary>
    public void PlayMusic(AudioClip clip) {
        _audio.clip = clip;
        _audio.Play();
    }
}
