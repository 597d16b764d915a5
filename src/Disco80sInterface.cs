/*
 * Empties ShowAutoSpinPanel, so no auto-spin panel is shown or hidden for this slot.
 */
using AlveMex.Disco80s;
using UnityEngine;

public class Disco80sInterface : WebSlotInterface
{
    public override void ShowAutoSpinPanel(bool show)
    {
    }
}
