/*
 * Keeps this object's AudioSource muted whenever the menu's music setting is off, applying the
 * current setting on enable and then following each change event until disabled.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    private AudioSource _audio;

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();
    }

    private void OnEnable() 
    {
        MenuModel.ChangeMusicVolume += MusicVolume;
        MusicVolume(MenuModel.Instance.IsMusicOn);
    }

    private void OnDisable() 
    {
        MenuModel.ChangeMusicVolume -= MusicVolume;
    }

    private void MusicVolume(bool isOn)
    {
        // Unity's object check skips the update when no AudioSource was found in Awake or it has
        // been destroyed.
        if(_audio)
            _audio.mute = !isOn;
    }
}
