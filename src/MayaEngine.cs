/*
 * A slot engine that sets a background on each element as it is added and fires a "Win" trigger
 * when the result is a win.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class MayaEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public Animator WinAnim;

    protected override void Start()
    {
        base.Start();
    }

    protected override void AddElement(int index, int elementIndex = 0, bool isServerSymbols = false)
    {
        base.AddElement(index, elementIndex, isServerSymbols);

        // Takes the element just appended to column index by base.AddElement (the last in its
        // sequence) and sets its background.
        _elements[index].ElementAt(_elements[index].Count() - 1).SetBackground();
    }

    protected override void PostShowResultsEffects()
    {
        if(SlotElements.Instance.action == Actions.WIN)
            WinAnim.SetTrigger("Win");
    }

    private IEnumerator DelayAction(System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }
}
