/*
 * Share prompt whose button plays a sound, asks NetworkConnection to share with the configured
 * ShareType and closes the active popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharePopups : MonoBehaviour {
    public FBShareType ShareType;
    public Button ShareBtn;
    public AudioClip ShareAudio;

    private void Start() {
        ShareBtn.onClick.AddListener(() => {
            PopupsAudioController.Instance.PlayMusic(ShareAudio);
            NetworkConnection.Instance.Share(ShareType);
            PopupsController.Instance.HideActivePopup(true);
        });
    }
}
