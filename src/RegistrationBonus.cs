/*
 * Registration reward popup that shows MenuModel's RegistrationCoins as text like "$1,000".
 * Collecting plays a sound, adds the coins through HeaderController and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegistrationBonus : MonoBehaviour {
    public Text Coins;
    public Button CollectBtn;
    public AudioClip CoinsAudio;

    private void Start() {
        CollectBtn.onClick.AddListener(() => {
            PopupsAudioController.Instance.PlayMusic(CoinsAudio);
            HeaderController.SetHeaderData(MenuModel.Instance.RegistrationCoins, true, true);
            PopupsController.Instance.HideActivePopup(true);
        });

        Coins.text = string.Format("${0:#,##0}", MenuModel.Instance.RegistrationCoins);
    }
}
