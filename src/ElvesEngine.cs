/*
 * Adds a jackpot counter and popup to the slots engine. After results show, a JACKPOT action
 * starts a count-up in the popup text, starts the jackpot coin animation, ticks the share toggle
 * and opens the popup. Closing the popup shares if the toggle is still on, hides it, passes the
 * win to the header, stops the coin animation and plays the coin sound. Jackpot counter updates
 * are ignored while a jackpot spin is still rotating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlveMex.Elves;

public class ElvesEngine : SlotsEngine
{
    [Header("Jackpot")]
    public Text JackpotText;
    public GameObject JackpotPopup;
    public Text JackpotPopupText;
    public Button JackpotPopupBtn;
    public Toggle JackpotShareTgl;

    protected override void Start()
    {
        base.Start();
        // The share toggle is visible only when PlatformsHelper.IsFbLogIn returns true.
        JackpotShareTgl.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
        JackpotPopupBtn.onClick.AddListener(CloseJackpotPopup);
    }

    protected override void PostShowResultsEffects()
    {
        //Jackpot
        if(SlotElements.Instance.action == Actions.JACKPOT)
        {
            StartCoroutine(SetJackpotTextCaroutine());
            CoinsAnimationsController.Instance.PlayJackpotAnim(true);
            JackpotShareTgl.isOn = true;
            ShowPopups(JackpotPopup, true);
        }
    }

    protected override void SetJackpot(Dictionary<GameName, int> jackpot)
    {
        // While a spin whose result is JACKPOT is still rotating, the counter is left as it was.
        if (_isRotating && SlotElements.Instance.action == Actions.JACKPOT)
            return;
        // The jackpot dictionary must hold an entry for GameId. With a comma group separator,
        // 1234567 becomes "1 234 567".
        JackpotText.text = jackpot[GameId].ToString("#,##0").Replace(',', ' ');
    }

    void CloseJackpotPopup()
    {
        // The toggle was set on when the popup opened, so sharing happens unless the player
        // unticked it.
        if(JackpotShareTgl.isOn)
            NetworkConnection.Instance.Share(FBShareType.Jackpot);
        ShowPopups(JackpotPopup, false);
        HeaderController.SetHeaderData(SlotElements.Instance.win, true);
        CoinsAnimationsController.Instance.PlayJackpotAnim(false);
        CoinsSound.Play();
    }

    IEnumerator SetJackpotTextCaroutine()
    {
        PlayCoinsTextAnims(JackpotPopupText.GetComponent<Animation>(), true);
        int coins = SlotElements.Instance.win;
        // The text counts up in steps of a hundredth of the win, one step every 0.1 s, so about 10
        // s. For example, 5000 goes 50, 100, … 5000. A win of 0 skips the loop.
        float delta = coins / 100f;
        float current = 0;
        while (current < coins)
        {
            current += delta;
            JackpotPopupText.text = current.ToString("#,##0");
            yield return new WaitForSeconds(0.1f);
        }
        // The exact win is written last because float steps can round or overshoot.
        JackpotPopupText.text = SlotElements.Instance.win.ToString("#,##0").Replace(',', ' ');
        yield return new WaitForSeconds(1f);
        PlayCoinsTextAnims(JackpotPopupText.GetComponent<Animation>(), false);
    }
}
