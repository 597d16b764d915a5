/*
 * When a spin completes with a plain WIN or LOSE, it fires that animator's "Play" trigger and then
 * runs the base completion. Other actions trigger nothing.
 */
using UnityEngine;
using AlveMex.Dragons;

public class DragonsInterface : WebSlotInterface
{
    public Animator WinAnim;
    public Animator LoseAnim;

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
