/*
 * A pumpkin choice that idles with out-of-sync candle and glow animations. Once its result
 * arrives, the glowing pumpkin jumps toward the lower part of the root canvas, grows and then
 * hides, while its label shows the coins or GAME OVER.
 */
using DG.Tweening;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class CreepyHalloweenBonusItem : BonusItem
{
    public Animator ShiningAnim;
    public Animator CandleAnim;
    public Text Coins;
    private Image _shiningImg;
    private bool _isUsed;

    protected override void Awake()
    {
        base.Awake();
        this._shiningImg = this.ShiningAnim.GetComponent<Image>();
    }

    protected override void Start()
    {
        base.Start();

        // A random normalized start time keeps the pumpkins from flickering in unison.
        this.CandleAnim.Play("PumpkinCandleAnim", 0, Random.Range(0f, 1f));
        this.ShiningAnim.Play("PumpkinShiningAnim", 0, Random.Range(0f, 1f));
    }

    protected override void ItemClick()
    {
        base.ItemClick();

        // Once picked, the item ignores later lock and unlock broadcasts, so it keeps its revealed
        // state across rounds.
        this._isUsed = true;
        this.CandleAnim.gameObject.SetActive(false);
    }

    protected override void Win()
    {
        this.PumpkinFall();
        this.SetCoins(this.Coins, "+{0}", SlotBonus.Instance.Coins, Color.green);
    }

    protected override void Lose()
    {
        this.PumpkinFall();
        this.SetCoins(this.Coins, "GAME\nOVER", 0, Color.red);
    }

    protected override void LastWin()
    {
        this.PumpkinFall();
        this.SetCoins(this.Coins, "+{0}", SlotBonus.Instance.Coins, Color.green);
    }

    private void PumpkinFall()
    {
        // Moving it to the last sibling draws it over the other pumpkins during the jump.
        this.transform.SetAsLastSibling();
        RectTransform rect = this.transform.root.GetComponent<RectTransform>();
        // The target x is random within the middle half of the root rect: with x at 960 and width
        // 1920 it falls between 480 and 1440. The y is half the height below the root's position.
        Vector2 endPosition = new Vector2(Random.Range(rect.position.x - rect.rect.width / 4, rect.position.x + rect.rect.width / 4), rect.position.y - rect.rect.height / 2);

        this.ShiningAnim.transform.DOJump(endPosition, Random.Range(200f, 300f), 1, 1f).OnComplete(() =>
        {
            this.ShiningAnim.gameObject.SetActive(false);
        });
        this.ShiningAnim.transform.DOScale(Vector3.one * 1.5f, 0.5f);
    }

    protected override void ItemInteractable(bool state)
    {
        if (this._isUsed)
            return;

        base.ItemInteractable(state);
        this.ShiningAnim.enabled = state;
        this._shiningImg.enabled = state;
    }
}
