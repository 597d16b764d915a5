/*
 * A pumpkin-pick bonus whose picks arrive only through BonusItem clicks, since Start skips
 * base.Start and adds no ChoicesBtn listeners. The opening lines lock the choices for about four
 * seconds, then the step prompt appears and the choices unlock. A pick shows a dialog for the
 * outcome and calls SetResult directly, so the other choices' coins are never revealed. The items
 * animate their own results, and ChangeCoinsText is left empty so the base class writes no coin
 * labels. ResetLevel adds the next step's prompt.
 */
using AlveMex.Models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CreepyHalloweenBonus : BonusBase
{
    [Header("ADDITIONAL OPTIONS")]
    public Text Dialog;

    public override void Start()
    {
        StartCoroutine(this.ShowStartDialogs());
    }

    private IEnumerator ShowStartDialogs()
    {
        this.ChoicesInteractable(false);
        this.ShowDialog("I am welcoming you, Mortals.\nYou're lucky that you got here.");

        yield return new WaitForSecondsRealtime(2f);

        this.ShowDialog("Here you can become rich or poor.\nLet's check!");

        yield return new WaitForSecondsRealtime(2f);

        this.ShowStepsDialog(false);

        ChoicesInteractable(true);
    }

    protected override void ChoiceClick(int id)
    {
        this.ChoicesInteractable(false);

        switch (SlotBonus.Instance.Action)
        {
            case Actions.LOSE:
                // On a loss, the dialog shows the total Result rather than this round's Coins.
                this.ShowDialog(string.Format("I knew that this would not last forever. Take your <b><color=#d50000>{0}</color></b> coins and go.", UtilsHelper.NumberWithSpaces(SlotBonus.Instance.Result)));
                break;
            case Actions.LASTWIN:
                this.ShowStepsDialog(true);
                break;
            case Actions.WIN:
                this.ShowStepsDialog(true);
                break;
        }

        // Raises the result event for the items, plays the sound, and either opens the popup after
        // two seconds or requests the next round.
        base.SetResult(id);
    }

    private void ShowStepsDialog(bool showCoins)
    {
        // Steps 0 to 3 each have their own lines and later steps share the default; a win from
        // step 4 on shows the total Result instead of this round's Coins.
        switch (SlotBonus.Instance.step)
        {
            case 0:
                if (showCoins)
                {
                    this.ShowDialog(string.Format("Your luck is not going to leave you. Your won\n<b><color=#d50000>{0}</color></b> coins.", UtilsHelper.NumberWithSpaces(SlotBonus.Instance.Coins)));
                }
                else
                {
                    this.ShowDialog("Choose one of the holiday pumpkins and have a look what's inside.");
                }
                break;
            case 1:
                if (showCoins)
                {
                    this.ShowDialog(string.Format("You made a right choice again. Your won\n<b><color=#d50000>{0}</color></b> coins.", UtilsHelper.NumberWithSpaces(SlotBonus.Instance.Coins)));
                }
                else
                {
                    this.ShowDialog("Try again.");
                }
                break;
            case 2:
                if (showCoins)
                {
                    this.ShowDialog(string.Format("Today is definitely your day. Your won\n<b><color=#d50000>{0}</color></b> coins.", UtilsHelper.NumberWithSpaces(SlotBonus.Instance.Coins)));
                }
                else
                {
                    this.ShowDialog("Let's do it.");
                }
                break;
            case 3:
                if (showCoins)
                {
                    this.ShowDialog(string.Format("Your luck is suspicious. Your won\n<b><color=#d50000>{0}</color></b> coins.", UtilsHelper.NumberWithSpaces(SlotBonus.Instance.Coins)));
                }
                else
                {
                    this.ShowDialog("Choose once again.");
                }
                break;
            default:
                if (showCoins)
                {
                    this.ShowDialog(string.Format("Enough for you, you won already\n<b><color=#d50000>{0}</color></b> coins.\nBetter leave now!", UtilsHelper.NumberWithSpaces(SlotBonus.Instance.Result)));
                }
                else
                {
                    this.ShowDialog("Keep going.");
                }
                break;
        }
    }

    private void ShowDialog(string text)
    {
        this.Dialog.text = text;
    }

    protected override void ResetLevel()
    {
        base.ResetLevel();

        // The prompt follows the base reset, which has already unlocked the choices.
        this.ShowStepsDialog(false);
    }

    /// <summary>
    /// Left empty so SetResult writes no coin labels; each pumpkin shows its own amount instead.
    /// </summary>
    protected override void ChangeCoinsText(int index, string str, bool isGreen)
    {
    }
}
