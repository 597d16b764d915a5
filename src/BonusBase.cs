/*
 * Runs one round-based pick screen whose outcome is read from SlotBonus.Instance. A pick comes
 * either from a ChoicesBtn button or, through the static ItemClicked event, from a BonusItem. It
 * reaches ChoiceClick, which reveals the other choices' coins and calls SetResult. SetResult
 * broadcasts the picked id to the items, then either requests the next round and resets the
 * choices once the reply arrives, or shows the win popup whose Collect button returns to the slot.
 * Subclasses override ChoiceClick, ResetLevel and ChangeCoinsText for their own presentation.
 */
using DG.Tweening;
using AlveMex.Managers;
using AlveMex.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusBase : ReplaceableComponent<BonusBase>
{
    public static event ItemsInteractableHandler ItemsInteractable;

    public static event ResetBonusItemsHandler ResetBonusItems;

    public static event SetResultsHandler SetResults;

    [Header("WIN POPUP")]
    public GameObject BonusWinPopup;

    public Text BonusWinCoins;
    public Button CollectBtn;
    public Toggle ShareTgl;

    [Header("CHOICES BUTTONS")]
    public Button[] ChoicesBtn;

    [Header("CHOCES COINS")]
    public Text[] Coins;

    public Text Description;

    [Header("SOUNDS")]
    public AudioSource WinSound;

    public AudioSource LoseSound;
    public string BonusText = "{0:n0}";
    private List<BonusItem> _bonusItems;
    private GameObject _slot;

    public virtual void Awake()
    {
        this._bonusItems = new List<BonusItem>();
        // Items request their ids from Start, which runs after this Awake, so this handler is
        // already attached when they ask.
        BonusItem.GetItemId += SetItemId;
        BonusItem.ItemClicked += ChoiceClick;

        this.ShareTgl.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
        this.ShareTgl.isOn = true;

        // Cached so the slot root can be shown again when the player collects.
        this._slot = SlotsEngine.Instance.transform.root.gameObject;

        this.CollectBtn.onClick.AddListener(this.CollectAndBackToSlot);
    }

    public virtual void Start()
    {
        for (int i = 0; i < this.ChoicesBtn.Length; i++)
        {
            // Per-iteration copy, because a lambda capturing i would see the loop's final value.
            var buttonId = i;

            this.ChoicesBtn[i].onClick.AddListener(() => { this.ChoiceClick(buttonId); });
        }
    }

    protected virtual void OnDestroy()
    {
        BonusItem.GetItemId -= SetItemId;
        BonusItem.ItemClicked -= ChoiceClick;
    }

    protected virtual void ChoiceClick(int id)
    {
        this.Description.text = string.Empty;
        this.ChoicesInteractable(false);

        // counter indexes OtherCoins apart from i because the picked slot is skipped: with five
        // slots and id 2, slots 0, 1, 3 and 4 show OtherCoins 0 to 3.
        int counter = 0;
        for (int i = 0; i < this.Coins.Length; i++)
        {
            if (i == id)
                continue;

            if (SlotBonus.Instance.OtherCoins[counter] > 0)
            {
                ChangeCoinsText(i, string.Format("+{0}", SlotBonus.Instance.OtherCoins[counter]), true);
            }
            else
            {
                ChangeCoinsText(i, "Game\nOver", false);
            }

            counter++;
        }

        this.SetResult(id);
    }

    protected virtual void ChangeCoinsText(int index, string str, bool isGreen)
    {
        this.Coins[index].text = str;
        this.Coins[index].color = isGreen ? Color.green : Color.red;
    }

    protected virtual void SetResult(int id)
    {
        if (SetResults != null)
            SetResults(id);

        // LOSE and LASTWIN end the bonus through the popup, while WIN fetches the next round and
        // reopens the choices.
        switch (SlotBonus.Instance.Action)
        {
            case Actions.LOSE:
                this.LoseSound.Play();
                this.ChangeCoinsText(id, "Game\nOver", false);
                this.ShowBonusWinPopup();
                break;
            case Actions.LASTWIN:
                this.WinSound.Play();
                this.ChangeCoinsText(id, string.Format("+{0}", SlotBonus.Instance.Coins), true);
                this.ShowBonusWinPopup();
                break;
            case Actions.WIN:
                this.WinSound.Play();
                this.ChangeCoinsText(id, string.Format("+{0}", SlotBonus.Instance.Coins), true);
                StartCoroutine(WaitForBonusData(2));
                break;
        }
    }

    private void ShowBonusWinPopup()
    {
        StartCoroutine(ShowBonusPopup());
    }

    private IEnumerator ShowBonusPopup()
    {
        yield return new WaitForSeconds(2);

        this.BonusWinPopup.SetActive(true);
        // 12345 formats as 12,345 where the culture groups digits with commas, and the replace
        // turns it into 12 345.
        this.BonusWinCoins.text = string.Format(this.BonusText, SlotBonus.Instance.Result).Replace(',', ' ');
    }

    private void CollectAndBackToSlot()
    {
        if (this.ShareTgl.isOn)
        {
            NetworkConnection.Instance.Share(FBShareType.Bonus);
        }

        // The header receives the total Result, then the bonus root is destroyed, then the slot
        // cached in Awake is shown again and the engine is notified.
        HeaderController.SetHeaderData(SlotBonus.Instance.Result, true, false, false);
        DestroyObject(this.transform.root.gameObject);
        this._slot.SetActive(true);
        SlotsEngine.Instance.SetDataAfterBonus();
    }

    private IEnumerator WaitForBonusData(float time)
    {
        NetworkConnection.Instance.SendBonusGameRequest();

        yield return new WaitForSeconds(time);

        // Waits at least the given seconds, then polls each frame until the connection flags a
        // server reply, and only then resets the level.
        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
        }

        this.ResetLevel();
    }

    protected virtual void ResetLevel()
    {
        if (ResetBonusItems != null)
            ResetBonusItems();

        for (int i = 0; i < this.Coins.Length; i++)
        {
            this.Coins[i].text = string.Empty;
        }

        this.ChoicesInteractable(true);
    }

    protected void ChoicesInteractable(bool isInteractable)
    {
        // The event reaches BonusItem choices and the loop reaches plain buttons, so both kinds
        // lock or unlock together.
        if (ItemsInteractable != null)
            ItemsInteractable(isInteractable);

        for (int i = 0; i < this.ChoicesBtn.Length; i++)
        {
            this.ChoicesBtn[i].interactable = isInteractable;
        }
    }

    private int SetItemId(BonusItem item)
    {
        // Ids follow registration order from 0, and nothing is ever removed, so each id stays
        // unique while this screen lives.
        this._bonusItems.Add(item);

        return this._bonusItems.Count - 1;
    }
}
