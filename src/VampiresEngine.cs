/*
 * A slot engine with a jackpot counter and popup. A losing result plays a bat animation if one is
 * set. A jackpot counts the popup text up to the win, plays the coin animation and shows the popup
 * with sharing ticked. Closing the popup shares if ticked, hides it, updates the header with the
 * win, stops the coin animation and plays the coin sound.
 */
using UnityEngine;
using UnityEngine.UI;
using AlveMex;
using System.Collections;

public class VampiresEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public Text JackpotText;
    public GameObject JackpotPopup;
    public Text JackpotPopupText;
    public Button JackpotPopupBtn;
    public Toggle JackpotShareTgl;
    public Animator BatAnim;

    protected override void Start()
    {
        base.Start();
        // The share toggle is visible only when IsFbLogIn returns true.
        JackpotShareTgl.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
        JackpotPopupBtn.onClick.AddListener(CloseJackpotPopup);
    }

    protected override void PostShowResultsEffects()
    {
        switch(SlotElements.Instance.action)
        {
        case Actions.LOSE:
            if(BatAnim)
                BatAnim.SetTrigger("Play");
            break;
        case Actions.JACKPOT:
            StartCoroutine(SetJackpotTextCaroutine());

            CoinsAnimationsController.Instance.PlayJackpotAnim(true);
            JackpotShareTgl.isOn = true;
            ShowPopups(JackpotPopup, true);
            break;
        }
    }

    protected override void SetJackpot(System.Collections.Generic.Dictionary<GameName, int> jackpot)
    {
        // While a jackpot spin is running, the displayed jackpot is left unchanged.
        if(_isRotating && SlotElements.Instance.action == Actions.JACKPOT)
            return;

        // Indexing throws if GameId is missing. With a comma group separator, 1234567 becomes "1
        // 234 567".
        JackpotText.text = jackpot[GameId].ToString("#,##0").Replace(',',' ');
    }

    private void CloseJackpotPopup()
    {
        if(JackpotShareTgl.isOn)
            NetworkConnection.Instance.Share(FBShareType.Jackpot);

        ShowPopups(JackpotPopup, false);
        HeaderController.SetHeaderData(SlotElements.Instance.win, true);
        CoinsAnimationsController.Instance.PlayJackpotAnim(false);
        CoinsSound.Play();
    }

    private IEnumerator SetJackpotTextCaroutine()
    {
        PlayCoinsTextAnims(JackpotPopupText.GetComponent<Animation>(), true);

        int coins = SlotElements.Instance.win;
        // Counts up in 100 steps, 0.1 s apart, about ten seconds in all; for example, a win of
        // 5000 rises by 50 per step. A win of 0 skips the loop.
        float delta = coins / 100f;
        float current = 0;

        while (current < coins)
        {
            current += delta;
            JackpotPopupText.text = current.ToString("#,##0").Replace(',', ' ');
            yield return new WaitForSeconds(0.1f);
        }

        // Float steps can stop short or overshoot, so the exact win is written at the end.
        JackpotPopupText.text = SlotElements.Instance.win.ToString("#,##0").Replace(',',' ');

        yield return new WaitForSeconds(1f);

        PlayCoinsTextAnims(JackpotPopupText.GetComponent<Animation>(), false);
    }
}
