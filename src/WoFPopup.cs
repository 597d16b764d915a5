/*
 * Shows how many free wheel-of-fortune games the player has. Play sets the slot game id to
 * WheelOfFortune, loads that slot through SlotInstantiate and closes the active popup.
 */
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WoFPopup : MonoBehaviour
{
    public TMP_Text WoFCount;
    public Button PlayBtn;
    void Start()
    {
        PlayBtn.onClick.AddListener(() =>
        {
            SlotData.Instance.GameId = (int)GameName.WheelOfFortune;
            SlotInstantiate.Instance.LoadAsset(GameName.WheelOfFortune);
            PopupsController.Instance.HideActivePopup(true);
        });

        WoFCount.text = string.Format("FREE {0} GAMES", WoFModel.Instance.WoFCount);
    }
}
