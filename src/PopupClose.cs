/*
 * Keeps a popup's close button hidden for WaitTime seconds after the popup appears; pressing it
 * plays a sound and closes the active popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupClose : MonoBehaviour {

    public Button CloseBtn;
    public AudioClip CloseAudio;

    [Range(0, 3)]
    public int WaitTime = 1;

    private void Start() {
        CloseBtn.onClick.AddListener(() => {
            PopupsAudioController.Instance.PlayMusic(CloseAudio);
            PopupsController.Instance.HideActivePopup(true);
        });
    }

    private void OnEnable() {
        StartCoroutine(ShowCloseBtn());
    }

    /// <summary>
    /// Hiding the button here means it starts hidden next time, even if the delay never finished,
    /// since Unity stops the coroutine on disable.
    /// </summary>
    private void OnDisable() {
        CloseBtn.gameObject.SetActive(false);
    }

    private IEnumerator ShowCloseBtn() {
        CloseBtn.gameObject.SetActive(false);
        // WaitTime is whole seconds, from 0 to 3.
        yield return new WaitForSeconds(WaitTime);
        CloseBtn.gameObject.SetActive(true);
    }
}
