/*
 * Leaves ShowAutoSpinPanel empty, so no panel is shown or hidden through it here.
 */
using UnityEngine;
using AlveMex.Sakura;

public class SakuraInterface : WebSlotInterface
{
    public override void ShowAutoSpinPanel(bool show)
    {
    }
}
