/*
 * Adds a jackpot counter and a jackpot popup to SlotsEngine. A jackpot result counts the popup
 * value up, starts the jackpot coin animation and shows the popup, whose button pays out and
 * optionally shares.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DragonsEngine : SlotsEngine
{
    [Header("Jackpot")]
    public Text         JackpotText;
    public GameObject   JackpotPopup;
    public Text         JackpotPopupText;
    public Button       JackpotPopupBtn;
    public Toggle       JackpotShareTgl;

    protected override void Start()
    {
        base.Start();
        // The share toggle is shown only when PlatformsHelper.IsFbLogIn() is true.
        JackpotShareTgl.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
        JackpotPopupBtn.onClick.AddListener(CloseJackpotPopup);
    }

    protected override void PostShowResultsEffects()
    {
        if (SlotElements.Instance.action == Actions.JACKPOT)
        {
            StartCoroutine(SetJackpotTextCaroutine());
            CoinsAnimationsController.Instance.PlayJackpotAnim(true);
            JackpotShareTgl.isOn = true;
            ShowPopups(JackpotPopup);
        }
    }

    protected override void SetJackpot(System.Collections.Generic.Dictionary<GameName, int> jackpot)
    {
        // While the reels spin on a jackpot result, the displayed value is left unchanged;
        // otherwise the value for GameId is shown with spaces as group separators.
        if (_isRotating && SlotElements.Instance.action == Actions.JACKPOT)
        {
            return;
        }
        JackpotText.text = jackpot[GameId].ToString("#,##0").Replace(',', ' ');
    }

    private void CloseJackpotPopup()
    {
        if (JackpotShareTgl.isOn)
        {
            NetworkConnection.Instance.Share(FBShareType.Jackpot);
        }
        ShowPopups(JackpotPopup, false);
        // Pays SlotElements.Instance.win into the header after the optional share and after hiding
        // the popup.
        HeaderController.SetHeaderData(SlotElements.Instance.win, true, false, false);
        CoinsAnimationsController.Instance.PlayJackpotAnim(false);
        CoinsSound.Play();
    }

    private IEnumerator SetJackpotTextCaroutine()
    {
        PlayCoinsTextAnims(JackpotPopupText.GetComponent<Animation>(), true);
        var coins = SlotElements.Instance.win;
        // Counts up in hundredths of the win every 0.1 s, about ten seconds in total; e.g. 5000
        // climbs by 50 per step. A win of 0 skips the loop.
        var delta = coins / 100f;
        var current = 0f;
        while (current < coins)
        {
            current           += delta;
            JackpotPopupText.text = current.ToString("#,##0");
            yield return new WaitForSeconds(0.1f);
        }
        // Float steps can end slightly above the win, so the exact value is written last.
        JackpotPopupText.text = SlotElements.Instance.win.ToString("#,##0").Replace(',', ' ');
        yield return new WaitForSeconds(1f);
        PlayCoinsTextAnims(JackpotPopupText.GetComponent<Animation>(), false);
    }
}
