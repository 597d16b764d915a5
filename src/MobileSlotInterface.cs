/*
 * Adapts the slot interface to mobile, where auto-spin is a single toggle. Turning the toggle on
 * spins, and each completed spin waits the engine's spin delay and spins again while the flag
 * holds. Turning it off ends the series and locks the toggle until buttons unlock. It also
 * destroys its whole root when SlotInstantiate.OnDestroyActiveSlot fires, and unsubscribes on
 * destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MobileSlotInterface : SlotInterface
{
    [Header("Mobile Additional Variables")]
    public Toggle AutoSpinTgl;
    public Canvas InterfaceCanvas;

    protected override void Start()
    {
        base.Start();
        // The canvas is bound to Camera.main.
        InterfaceCanvas.worldCamera = Camera.main;
        AutoSpinTgl.onValueChanged.AddListener((bool value) =>
        {
            AutoSpinDoRotate();
        });
        HeaderController.SetMobileHeaderCamera(Camera.main);
        SlotInstantiate.OnDestroyActiveSlot += SelfDestroy;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SlotInstantiate.OnDestroyActiveSlot -= SelfDestroy;
    }

    public override void AutoSpinDoRotate()
    {
        if (AutoSpinTgl.isOn)
        {
            _isAutoSpins = true;
            SpinClick();
        }
        else if (_isAutoSpins)
        {
            _isAutoSpins = false;
            // Locks the toggle until ButtonsInteractable(true) runs after the current spin
            // completes.
            AutoSpinTgl.interactable = false;
        }
    }

    public override void AutoSpinsBreak()
    {
        base.AutoSpinsBreak();
        AutoSpinTgl.isOn = false;
    }

    public override void RotateComplete()
    {
        StartCoroutine(CompletingRatate());
    }

    IEnumerator CompletingRatate()
    {
        // With no auto series and no free spins pending, buttons unlock at once and nothing else
        // happens.
        if (!_isAutoSpins && SlotElements.Instance.freespinCount == 0)
        {
            ButtonsInteractable(true);
            yield break;
        }
        // With free spins but no auto series, buttons stay locked after the delay while free spins
        // remain.
        yield return new WaitForSeconds(SlotsEngine.GetSpinDelay());
        if (_isAutoSpins)
            AutoSpinDoRotate();
        else if (SlotElements.Instance.freespinCount == 0)
            ButtonsInteractable(true);
    }

    protected override void ButtonsInteractable(bool isInteractable)
    {
        base.ButtonsInteractable(isInteractable);
        // During a series the toggle stays clickable so it can be switched off.
        AutoSpinTgl.interactable = _isAutoSpins ? true : isInteractable;
    }

    public override void ClearData()
    {
        // The win text is reset to 0 only after a 1 s delay.
        StartCoroutine(ClearWinData());
    }

    IEnumerator ClearWinData()
    {
        yield return new WaitForSeconds(1f);
        base.ClearData();
    }
    void SelfDestroy()
    {
        // Destroys the whole root hierarchy, not just this object.
        Destroy(transform.root.gameObject);
    }
}
