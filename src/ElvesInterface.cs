/*
 * Plays win or lose animator triggers when a spin completes with WIN or LOSE, before the base
 * completion. It also keeps a backing object in the opposite state to the auto-spin panel.
 */
using UnityEngine;
using AlveMex.Elves;

public class ElvesInterface : WebSlotInterface
{
    public GameObject AutoSpinBack;
    public Animator WinAnim;
    public Animator LoseAnim;

    public override void ShowAutoSpinPanel(bool show)
    {
        base.ShowAutoSpinPanel(show);
        // The backing object is active exactly while the panel is hidden.
        AutoSpinBack.SetActive(!show);
    }

    public override void RotateComplete()
    {
        switch (SlotElements.Instance.action)
        {
            case Actions.WIN:
                WinAnim.SetTrigger("Play");
                break;
            case Actions.LOSE:
                LoseAnim.SetTrigger("Play");
                break;
        }
        base.RotateComplete();
    }
}
