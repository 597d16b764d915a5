/*
 * Star-rating popup. The player picks from one to StarsBtns.Length stars, and the rate button then
 * sends the score, sending low scores to ContactUs and higher ones to an external page.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopup : MonoBehaviour {
    public Button LaterBtn;
    public Button RateUsBtn;
    public Button[] StarsBtns;

    private Image[] starsImgs;
    private int starsCount;

    private void Awake() {
        starsImgs = new Image[StarsBtns.Length];
        for (int i = 0; i < StarsBtns.Length; i++) {
            starsImgs[i] = StarsBtns[i].GetComponent<Image>();
            // Each iteration gets a fresh copy of i, so each listener keeps its own index; button
            // i sets i + 1 stars.
            int j = i;
            StarsBtns[i].onClick.AddListener(() => SetStars(j + 1));
        }

        RateUsBtn.onClick.AddListener(() => {
            NetworkConnection.Instance.SendRateUsStatus(starsCount);
            // Scores of 1 to 3 queue ContactUs; 4 and above open the url.
            if (starsCount < 4) {
                PopupsController.Instance.ShowPopup(PopupName.ContactUs);
            } else {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.goldengame");
            }
            PopupsController.Instance.HideActivePopup();
        });
        RateUsBtn.interactable = false;

        LaterBtn.onClick.AddListener(() => {
            PopupsController.Instance.HideActivePopup();
        });
    }

    private void OnEnable() {
        ClearStars();
        // The rate button stays disabled until a star is chosen.
        RateUsBtn.interactable = false;
    }

    private void ClearStars() {
        starsCount = 0;
        for (int i = 0; i < starsImgs.Length; i++) {
            // Only the alpha changes, so each star keeps its tint.
            starsImgs[i].color = new Color(starsImgs[i].color.r, starsImgs[i].color.g, starsImgs[i].color.b, 0);
        }
    }

    /// <summary>
    /// For example, SetStars(3) clears all stars, then makes the first three visible.
    /// </summary>
    private void SetStars(int number) {
        ClearStars();
        starsCount = number;
        RateUsBtn.interactable = true;

        for (int i = 0; i < number; i++) {
            starsImgs[i].color = new Color(starsImgs[i].color.r, starsImgs[i].color.g, starsImgs[i].color.b, 1);
        }
    }
}
