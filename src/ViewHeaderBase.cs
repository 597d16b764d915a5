/*
 * Keeps the header's balance, level and experience bar in step with MenuModel. Awake wires the
 * purchase and piggy-bank buttons, draws the starting values and subscribes to network and
 * HeaderController events; OnDestroy removes the same handlers. A balance change is either written
 * at once or counted up frame by frame by BalanceUpdateCaroutine. Both the count-up and the gift
 * handler read the current figure back from the Balance text, so that text is shared state between
 * the update paths.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ViewHeaderBase : MonoBehaviour
{
    public Text Balance;
    public Text Level;
    public Text ExpPercent;
    public RectTransform ExperienceFill;
    public Button BuyBtn;
    public Button SaleBtn;
    public Button CoinBtn;
    public Button PigMoneyBoxBtn;

    protected virtual void Awake()
    {
        // The buy, sale and coin buttons all open the same coin purchase popup.
        BuyBtn.onClick.AddListener(HeaderController.ShowBuyCoinsPopup);
        SaleBtn.onClick.AddListener(HeaderController.ShowBuyCoinsPopup);
        CoinBtn.onClick.AddListener(HeaderController.ShowBuyCoinsPopup);
        PigMoneyBoxBtn.onClick.AddListener(
            () =>
                {
                    NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.PigClick);
                    PopupsController.Instance.ShowPopup(PopupName.PigMoneyBox, null);
                });
        SetStartHeaderData();

        CheckSale();

        NetworkConnection.UpdateData += SetHeaderData;
        NetworkConnection.CollectGiftData += SetBalanceAfterCollectGift;
        HeaderController.OnChangeHeaderData += SetHeaderData;
        HeaderController.OnChangeExperience += UpdateExpAndLevel;
    }

    protected virtual void OnEnable()
    {
        CheckSale();
    }

    protected virtual void OnDestroy()
    {
        NetworkConnection.UpdateData -= SetHeaderData;
        NetworkConnection.CollectGiftData -= SetBalanceAfterCollectGift;
        HeaderController.OnChangeHeaderData -= SetHeaderData;
        HeaderController.OnChangeExperience -= UpdateExpAndLevel;
    }

    private void SetStartHeaderData()
    {
        UpdateExpAndLevel();
        // Subtracts coupon, registration and welcome-back coins from the model balance, so the
        // header starts below MenuModel.Instance.Balance until a later update writes the full
        // amount.
        Balance.text = (MenuModel.Instance.Balance - MenuModel.Instance.CouponCoins -
                        MenuModel.Instance.RegistrationCoins - MenuModel.Instance.WelcomeBackCoins).ToString("#,##0").Replace(',', ' ');
    }

    private void SetHeaderData()
    {
        SetHeaderData(0, false);
    }

    private void SetHeaderData(int coins, bool isAnimBalance, bool isUpdateFromCoins = false, bool playCoinsSound = false)
    {
        UpdateExpAndLevel();
        // Starting a coroutine on an inactive object fails, so the animation is used only while
        // active; otherwise the final balance is written directly.
        if (isAnimBalance && gameObject.activeSelf)
        {
            StartCoroutine(BalanceUpdateCaroutine(coins, isUpdateFromCoins, playCoinsSound));
            return;
        }
        Balance.text = MenuModel.Instance.Balance.ToString("#,##0").Replace(',', ' ');
    }

    private void SetBalanceAfterCollectGift()
    {
        // The gain is the model balance minus the figure currently displayed, with its space
        // separators removed before parsing.
        var coins = MenuModel.Instance.Balance - int.Parse(Balance.text.Replace(" ", string.Empty));
        StartCoroutine(BalanceUpdateCaroutine(coins, false, true));
    }

    private void UpdateExpAndLevel()
    {
        // Fraction of the current level reached; for example, ExpMin 100, ExpMax 300 and ExpCurr
        // 250 give 0.75 and the label 75%.
        var fillExpProc = (float)(MenuModel.Instance.ExpCurr - MenuModel.Instance.ExpMin) / (MenuModel.Instance.ExpMax - MenuModel.Instance.ExpMin);
        // The target x reduces to width times the fraction, so at 0.75 and width 200 the fill
        // slides to x = 150 over half a second, snapping to whole pixels.
        ExperienceFill.DOLocalMoveX(ExperienceFill.rect.width - ExperienceFill.rect.width * (1 - fillExpProc), 0.5f, true);
        Level.text = MenuModel.Instance.Level;
        ExpPercent.text = string.Format("{0:0}%", fillExpProc * 100);
    }

    private IEnumerator BalanceUpdateCaroutine(int coins, bool isUpdateFromCoins, bool playCoinsSound = false)
    {
        // A gain of zero or less skips the animation and leaves the text unchanged.
        if (coins <= 0) yield break;
        if (playCoinsSound) CoinsAnimationsController.Instance.CoinsSoundPlay();
        var balanceOld = int.Parse(Balance.text.Replace(" ", string.Empty));
        // Steps by one percent of the gain, but at least 1 per frame; for example, 250 coins adds
        // 2 per frame for 125 frames.
        var delta = coins / 100 < 1 ? 1 : coins / 100;
        var max = balanceOld + coins;
        while (balanceOld < max)
        {
            balanceOld += delta;
            Balance.text = balanceOld.ToString("#,##0").Replace(',', ' ');
            yield return null;
        }
        // After the count-up, the text is set exactly, either to the computed target or to the
        // model balance.
        if (isUpdateFromCoins)
        {
            Balance.text = max.ToString("#,##0").Replace(',', ' ');
        }
        else
        {
            Balance.text = MenuModel.Instance.Balance.ToString("#,##0").Replace(',', ' ');
        }
    }

    private void CheckSale()
    {
        // MenuModel.Instance.IsSale chooses which of the buy and sale buttons is visible; the
        // choice is rechecked on each enable.
        BuyBtn.gameObject.SetActive(!MenuModel.Instance.IsSale);
        SaleBtn.gameObject.SetActive(MenuModel.Instance.IsSale);
    }
}
