/*
 * One pickable choice on a bonus screen, linked to BonusBase only through static events. In Awake
 * it subscribes to the lock, reset and result broadcasts, and in Start it asks BonusBase for an
 * id. Clicks report that id back. A result broadcast carrying a matching id is routed to the Win,
 * LastWin or Lose hook that subclasses override.
 */
using AlveMex.Managers;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class BonusItem : ReplaceableComponent<BonusItem>
{
    public static event GetItemIdHandler GetItemId;

    public static event ItemClickedeHandler ItemClicked;

    public Button ItemBtn;
    private int _itemId = -1;

    public int ItemId
    {
        get { return this._itemId; }
    }

    protected virtual void Awake()
    {
        BonusBase.ItemsInteractable += this.ItemInteractable;
        BonusBase.ResetBonusItems += this.ResetItem;
        BonusBase.SetResults += this.SetResult;
    }

    protected virtual void Start()
    {
        // With no subscriber the id stays -1, so result broadcasts for real choice ids never match
        // this item.
        if (GetItemId != null)
            this._itemId = GetItemId(this);
    
        this.ItemBtn.onClick.AddListener(this.ItemClick);
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
        BonusBase.ItemsInteractable -= this.ItemInteractable;
        BonusBase.ResetBonusItems -= this.ResetItem;
        BonusBase.SetResults -= this.SetResult;
    }

    protected virtual void ItemClick()
    {
        if (ItemClicked != null)
            ItemClicked(this._itemId);
    }

    protected virtual void ItemInteractable(bool state)
    {
        this.ItemBtn.interactable = state;
    }

    protected virtual void SetResult(int itemId)
    {
        // Every item receives every broadcast, and this check limits the reaction to the picked
        // item.
        if (itemId != this.ItemId)
            return;

        switch (SlotBonus.Instance.Action)
        {
            case Actions.LOSE:
                this.Lose();
                break;
            case Actions.LASTWIN:
                this.LastWin();
                break;
            case Actions.WIN:
                this.Win();
                break;
        }
    }

    protected virtual void Win()
    {
    }

    protected virtual void LastWin()
    {
    }

    protected virtual void Lose()
    {
    }

    protected virtual void ResetItem()
    {
    }

    protected virtual void SetCoins(Text textObject, string text, int coins, Color color)
    {
        // The text is a format string; one without {0}, such as a GAME OVER label, simply ignores
        // the coins.
        textObject.text = string.Format(text, UtilsHelper.NumberWithSpaces(coins));
        textObject.color = color;
        textObject.gameObject.SetActive(true);
    }
}
