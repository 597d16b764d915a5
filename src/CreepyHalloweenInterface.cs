/*
 * After each spin that pays, it shows a random Halloween caption and fires the win animator's
 * "Play" trigger before the base completion runs. A paying spin is a WIN, a BIGWIN, or a free spin
 * with a positive win.
 */
using UnityEngine;
using UnityEngine.UI;
using AlveMex.CreepyHalloween;

public class CreepyHalloweenInterface : WebSlotInterface
{
    public Animator WinAnim;
    public Text WinHalloweenText;

    public override void RotateComplete()
    {
        // A free spin counts only with a positive win, so an empty free spin shows no caption.
        if(SlotElements.Instance.action == Actions.WIN || SlotElements.Instance.action == Actions.BIGWIN ||
            (SlotElements.Instance.action == Actions.FREESPIN && SlotElements.Instance.win > 0))
        {
            SetWinHalloweenText();
            WinAnim.SetTrigger("Play");
        }
        base.RotateComplete();
    }

    void SetWinHalloweenText()
    {
        string[] halloweenWinTexts = new string[]
        {
            "Free broom with flying lessons!",
            "I love my Mummy",
            "Ghosts have real spirit!",
            "I’m the treat!",
            "Just hanging out with my Goul-friends",
            "Boo to you from our Crew",
            "Remember the Gh’oul times",
            "That’s witch-ful thinking",
            "Eat , drink and be scarey",
            "I’m the treat!",
            "Ghosts were people too!",
            "Bugs and Hisses to you!",
            "Happy Halloween, whatever you are!",
            "Don’t hate me because I’m a witch!"
        };
        WinHalloweenText.text = halloweenWinTexts[Random.Range(0, halloweenWinTexts.Length)];
    }
}
