/*
 * A card-duel bonus in which the player flips one face-down card, the dealer flips another, and
 * the server's action decides which card is higher. Start caches the card images, turns them face
 * down and marks all as unused; opening dialogs then run before the deal animation unlocks the
 * choices. A pick runs ShowCards, which chooses card faces to match the outcome, flips both cards,
 * shows a line of dialog and only then hands over to the base ChoiceClick. ResetLevel collects the
 * cards and deals again instead of using the base reset.
 */
using DG.Tweening;
using AlveMex.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ChicagoBonus : BonusBase
{
    /// <summary>
    /// An inspector-editable pair of a speech window and its text label.
    /// </summary>
    [Serializable]
    public class Dialog
    {
        [SerializeField]
        public GameObject Window;

        [SerializeField]
        public Text Text;
    }

    /// <summary>
    /// Values index Dialogs, so the inspector array must follow this order: LeftCircle 0,
    /// RightCircle 1, LeftSquare 2, RightSquare 3.
    /// </summary>
    private enum DialogName
    {
        LeftCircle,
        RightCircle,
        LeftSquare,
        RightSquare
    }

    [Header("ADDITIONAL OPTIONS")]
    public AudioSource SoundOpenCard;

    public Animation CardsAnim;
    public Sprite CardSkin;
    public Sprite[] CardsSprites;
    public Dialog[] Dialogs;
    /// <summary>
    /// Holds the running ShowCards; while it is non-null a pick is in progress and further picks
    /// are ignored.
    /// </summary>
    private Coroutine _showCardsRoutine;

    private List<Image> _cards;

    private int _opponentCard;
    private int _myCard;
    /// <summary>
    /// Card positions currently face down; ShowCards removes the two flipped ones, and
    /// TakeAwayCards waits for them to return.
    /// </summary>
    private List<int> _notUsedCardsIds;

    public override void Start()
    {
        base.Start();

        this._notUsedCardsIds = new List<int>();

        this._cards = new List<Image>();

        for (int i = 0; i < this.ChoicesBtn.Length; i++)
        {
            this._cards.Add(this.ChoicesBtn[i].GetComponent<Image>());
            this._cards[i].sprite = this.CardSkin;

            this._notUsedCardsIds.Add(i);
        }

        StartCoroutine(this.ShowStartDialogs());
    }

    private IEnumerator ShowStartDialogs()
    {
        this.ChoicesInteractable(false);
        this.ShowDialog(DialogName.RightSquare, "If you came here you are not afraid to play with me? Come on, try your luck!");

        // Realtime waits keep the dialog pacing independent of the time scale.
        yield return new WaitForSecondsRealtime(3.5f);

        this.ShowDialog(DialogName.LeftSquare, "Rules are simple. If you draw a high card from the pack you will win. If you loose you must leave the game!");

        yield return new WaitForSecondsRealtime(3.5f);

        // With showCoins false, this shows the pick prompt for the current step.
        this.ShowWinDialog(false);

        StartCoroutine(this.SetCardsToStartPosition());
    }

    /// <summary>
    /// base.ChoiceClick is deferred to the end of ShowCards, so coin labels and the result appear
    /// only after both cards are shown.
    /// </summary>
    protected override void ChoiceClick(int id)
    {
        this.ChoicesInteractable(false);

        if (this._showCardsRoutine == null)
        {
            this._showCardsRoutine = StartCoroutine(this.ShowCards(id));
        }
    }

    private IEnumerator ShowCards(int id)
    {
        //сохранить карту игрока
        switch (SlotBonus.Instance.Action)
        {
            // Sprite indices are chosen with a gap of at least four in the outcome's favour: if
            // the lower draw is 20 with 52 sprites, the higher card comes from 24 to 51.
            case Actions.LOSE:
                this.LoseSound.Play();
                this._myCard = Random.Range(0, this.CardsSprites.Length - Random.Range(15, 10));
                this._opponentCard = Random.Range(this._myCard + 4, this.CardsSprites.Length);
                break;
            case Actions.LASTWIN:
                this._opponentCard = Random.Range(0, this.CardsSprites.Length - Random.Range(15, 10));
                this._myCard = Random.Range(this._opponentCard + 4, this.CardsSprites.Length);
                break;
            case Actions.WIN:
                this._opponentCard = Random.Range(0, this.CardsSprites.Length - Random.Range(15, 10));
                this._myCard = Random.Range(this._opponentCard + 4, this.CardsSprites.Length);
                break;
        }

        //изменить спрайт
        yield return StartCoroutine(this.SetCardRoutine(id, this.CardsSprites[this._myCard]));

        this._notUsedCardsIds.Remove(id);

        //выбрать случайный индекс
        int opponentId = this._notUsedCardsIds[Random.Range(0, this._notUsedCardsIds.Count)];
        // The dealer's card goes to a random face-down position other than the player's, and both
        // positions stay out of the unused list until TakeAwayCards flips them back.
        this._notUsedCardsIds.Remove(opponentId);

        //показать вторую карту
        this.ShowDialog(DialogName.LeftCircle, "My turn.\nI chose this card.");

        yield return new WaitForSecondsRealtime(Random.Range(1f, 2f));

        //изменить спрайт
        yield return StartCoroutine(this.SetCardRoutine(opponentId, this.CardsSprites[this._opponentCard]));

        yield return new WaitForSecondsRealtime(1.0f);

        // LOSE and LASTWIN collect the cards now because no round follows; on WIN the cards stay
        // face up until ResetLevel collects them after the next round's data arrives.
        switch (SlotBonus.Instance.Action)
        {
            case Actions.LOSE:
                this.ShowDialog(DialogName.LeftSquare, "Did you hope to beat me? Take your gain away and blast off!");
                yield return StartCoroutine(this.TakeAwayCards());
                break;
            case Actions.LASTWIN:
                this.ShowWinDialog(true);
                yield return StartCoroutine(this.TakeAwayCards());
                break;
            case Actions.WIN:
                this.ShowWinDialog(true);
                break;
        }

        // Fills the other coin labels and runs SetResult, which plays the outcome sound and either
        // opens the popup or requests the next round.
        base.ChoiceClick(id);

        // Cleared last, so a new pick is accepted only after the whole sequence has finished.
        this._showCardsRoutine = null;
    }

    /// <summary>
    /// Does not call the base reset; the cards are collected and dealt again, and then the prompt
    /// for the new step is shown.
    /// </summary>
    protected override void ResetLevel()
    {
        StartCoroutine(this.ResetLevelRoutine());
    }

    private IEnumerator ResetLevelRoutine()
    {
        yield return StartCoroutine(this.TakeAwayCards());

        yield return StartCoroutine(this.SetCardsToStartPosition());

        this.ShowWinDialog(false);
    }

    private IEnumerator SetCardsToStartPosition()
    {
        this.CardsAnim.PlayQueued("ShowCards");
        yield return new WaitWhile(() => this.CardsAnim.isPlaying);

        // Choices unlock only after the deal animation has finished playing.
        this.ChoicesInteractable(true);
    }

    private IEnumerator TakeAwayCards()
    {
        //изменить спрайт на рубашку
        for (int i = 0; i < this._cards.Count; i++)
        {
            
            // Only face-up cards, the ones missing from the unused list, are flipped back, and
            // each flip re-adds its id when it completes.
            if (!this._notUsedCardsIds.Contains(i))
            {
                StartCoroutine(this.SetCardRoutine(i, this.CardSkin, true));
            }
        }

        //подождать когда все карты вернуться на позиции
        yield return new WaitWhile(() => this._notUsedCardsIds.Count < this._cards.Count);

        // Reached once every flip has returned its id, so the unused count equals the card count;
        // the hide animation then plays, followed by another second of waiting.
        this.CardsAnim.PlayQueued("HideCards");
        yield return new WaitWhile(() => this.CardsAnim.isPlaying);

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Turns the card edge-on over 0.25 s, swaps the sprite while it is invisible, then turns it
    /// back over 0.25 s, so one flip takes half a second.
    /// </summary>
    private IEnumerator SetCardRoutine(int id, Sprite sprite, bool moveToNotUsed = false)
    {
        this.SoundOpenCard.Play();

        //повернуть в край
        yield return this._cards[id].transform.DOLocalRotate(Vector3.up * 90, 0.25f).WaitForCompletion();

        //изменить спрайт
        this._cards[id].sprite = sprite;

        //повернуть в начало
        yield return this._cards[id].transform.DOLocalRotate(Vector3.zero, 0.25f).WaitForCompletion();

        // The id is added only after the turn back, so the wait in TakeAwayCards ends after the
        // last flip completes.
        if (moveToNotUsed)
        {
            this._notUsedCardsIds.Add(id);
        }
    }

    /// <summary>
    /// Chooses the line by SlotBonus step, with step 4 and above sharing the default: showCoins
    /// true announces this round's Coins, and false prompts the next pick.
    /// </summary>
    private void ShowWinDialog(bool showCoins)
    {
        switch (SlotBonus.Instance.step)
        {
            case 0:
                if (showCoins)
                {
                    this.ShowDialog(DialogName.RightCircle, string.Format("You beat me. I owe you\n<b><color=#d50000>{0:#,##0}</color></b> coins.", SlotBonus.Instance.Coins).Replace(',', ' '));
                }
                else
                {
                    this.ShowDialog(DialogName.RightCircle, "Your turn.\nChoose 1 of 5 cards.");
                }
                break;
            case 1:
                if (showCoins)
                {
                    this.ShowDialog(DialogName.RightSquare, string.Format("Shit! You are lucky. This time your gain are <b><color=#d50000>{0:#,##0}</color></b> coins.", SlotBonus.Instance.Coins).Replace(',', ' '));
                }
                else
                {
                    this.ShowDialog(DialogName.LeftCircle, "Don’t try to cheat!\nChoose 1 of 5 cards.");
                }
                break;
            case 2:
                if (showCoins)
                {
                    this.ShowDialog(DialogName.RightSquare, string.Format("You are great player! You caught a bank of <b><color=#d50000>{0:#,##0}</color></b> coins.", SlotBonus.Instance.Coins).Replace(',', ' '));
                }
                else
                {
                    this.ShowDialog(DialogName.LeftSquare, "I'm not gonna let you beat me anymore. Choose 1 of 5 card.");
                }
                break;
            case 3:
                if (showCoins)
                {
                    this.ShowDialog(DialogName.RightSquare, string.Format("It's not my day. You've already take from me <b><color=#d50000>{0:#,##0}</color></b> coins. ", SlotBonus.Instance.Coins).Replace(',', ' '));
                }
                else
                {
                    this.ShowDialog(DialogName.LeftCircle, "Lets try again.\nChoose 1 of 5 card.");
                }
                break;
            default:
                if (showCoins)
                {
                    this.ShowDialog(DialogName.RightSquare, "You are the lucky devil. Take away your gain and get out of here!");
                }
                else
                {
                    this.ShowDialog(DialogName.LeftCircle, "I give you last chance.\nChoose 1 of 5 card.");
                }
                break;
        }
    }

    /// <summary>
    /// Only one dialog is visible at a time, because every window is hidden before the chosen one
    /// is shown.
    /// </summary>
    private void ShowDialog(DialogName name, string text)
    {
        for (int i = 0; i < this.Dialogs.Length; i++)
        {
            this.Dialogs[i].Window.SetActive(false);
        }

        this.Dialogs[(int)name].Window.SetActive(true);
        this.Dialogs[(int)name].Text.text = text;
    }    
}
