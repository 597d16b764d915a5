/*
 * Popup that shows the player's WelcomeBackCoins. Collect plays the coin sound, passes the coins
 * to the header and closes the active popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WelcomeBack : MonoBehaviour
{
    public TMP_Text Coins;

    public Button CollectBtn;

    public AudioClip CoinsAudio;

    private void Start()
    {
        CollectBtn.onClick.AddListener(() =>
        {
            PopupsAudioController.Instance.PlayMusic(CoinsAudio);
            HeaderController.SetHeaderData(MenuModel.Instance.WelcomeBackCoins, true, true);
            PopupsController.Instance.HideActivePopup(true);
        });
        // The "n0" format groups thousands and the commas become spaces, so 12500 shows "12 500
        // coins" in a culture that uses commas.
        Coins.text = string.Format("{0} coins", MenuModel.Instance.WelcomeBackCoins.ToString("n0").Replace(',', ' '));
    }
}
