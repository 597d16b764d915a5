/*
 * Slides the auto-spin panel with queued Animation clips instead of toggling it. A local shown
 * flag is flipped by the show-auto-spins button and cleared only when ShowAutoSpinPanel is asked
 * to hide.
 */
using UnityEngine;
using UnityEngine.UI;
using AlveMex.Cats;

public class CatsInterface : WebSlotInterface
{
    public Animation AutoPlayAnim;
    bool _isAutoSpinShow;

    protected override void Start()
    {
        base.Start();
        ShowAutoSpinsBtn.onClick.AddListener(()=> 
        {
            _isAutoSpinShow = !_isAutoSpinShow;
            PlayAutoSpinAnim();
        });
    }

    public override void ShowAutoSpinPanel(bool show)
    {
        if(!show)
        {
            _isAutoSpinShow = false;
            PlayAutoSpinAnim();
        }
    }

    void PlayAutoSpinAnim()
    {
        // "TargetUp" plays only while the panel object is inactive. "TargetDown" plays only while
        // it is active and no auto series runs, so a running series keeps the panel up.
        if (_isAutoSpinShow && !AutoSpinPanel.activeSelf)
            AutoPlayAnim.PlayQueued("TargetUp");
        else if(!_isAutoSpinShow && !_isAutoSpins && AutoSpinPanel.activeSelf)
            AutoPlayAnim.PlayQueued("TargetDown");
    }
}
