/*
 * Desktop slot UI with a counted auto-spin series and a floating win label. The count starts at
 * 100 and moves in steps of 10 between 10 and 990. Each completed spin in a series waits the
 * engine's spin delay, spends one from the count and spins again, until the flag clears or the
 * count reaches 0. On a paying spin, the label fades in, counts up, flies to WinText and hands its
 * text over, in place of the base count-up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WebSlotInterface : SlotInterface
{
    //autospin
    [Header("Web Additional Variables")]
    [Header("AUTOPLAY")]
    [Tooltip("Null if not exist.")]
    public GameObject AutoSpinPanel;
    [Tooltip("Null if not exist.")]
    public Button ShowAutoSpinsBtn;
    public Button AddAutoSpinsBtn;
    public Button RemoveAutoSpinsBtn;
    public Text AutoSpinsCount;
    public Button AutoSpinBtn;
    const int DefaultAutoSpinsCount = 100;
    const int MaxAutoSpinsCount = 990;
    const int AutoSpinStep = 10;
    const int MinAutoSpinsCount = 10;
    /// <summary>
    /// Limits are enforced only by button interactability: Add disables at 990 or more, and Remove
    /// at 10 or less.
    /// </summary>
    int _currentAutoSpinsCount = DefaultAutoSpinsCount;
    //additional
    [Header("ADDITIONAL WIN TEXT")]
    public GameObject WinAddPanel;
    public Text WinTextAdditional;
    /// <summary>
    /// A cached colour whose alpha is rewritten to fade the floating label in.
    /// </summary>
    Color _winTextAddColor;
    Text _autoSpinBtnText;

    protected override void Start()
    {
        base.Start();
        _autoSpinBtnText = AutoSpinBtn.GetComponentInChildren<Text>();
        _winTextAddColor = WinTextAdditional.color;
        // ShowAutoSpinsBtn is optional, so it is null-checked before each use.
        if(ShowAutoSpinsBtn)
            ShowAutoSpinsBtn.onClick.AddListener(() => { ShowAutoSpinPanel(true); });
        AutoSpinBtn.onClick.AddListener(() => 
        {
            // The flag flips before AutoSpinsClick. A click during a series therefore clears it,
            // and AutoSpinDoRotate then ends the series instead of spinning.
            _isAutoSpins = !_isAutoSpins;
            AutoSpinsClick();
        });
        AddAutoSpinsBtn.onClick.AddListener(AddAutoSpinsClick);
        RemoveAutoSpinsBtn.onClick.AddListener(RemoveAutoSpinsClick);
        // Writes the initial count of 100 and sets the plus and minus button states.
        SetAutoSpins();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Hides and empties the floating label whenever the interface is disabled.
        WinAddPanel.SetActive(false);
        WinTextAdditional.text = string.Empty;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Completes any DOTween tweens on the label and its transform.
        DOTween.Complete(WinTextAdditional.transform);
        DOTween.Complete(WinTextAdditional);
    }

    void AddAutoSpinsClick()
    {
        _currentAutoSpinsCount += AutoSpinStep;
        SetAutoSpins();
    }

    void RemoveAutoSpinsClick()
    {
        _currentAutoSpinsCount -= AutoSpinStep;
        SetAutoSpins();
    }

    void SetAutoSpins()
    {
        AutoSpinsCount.text = _currentAutoSpinsCount.ToString("#,##0");
        // Comparisons use >= and <=. For example, 980 + 10 = 990 disables Add, and 20 − 10 = 10
        // disables Remove.
        if (_currentAutoSpinsCount >= MaxAutoSpinsCount)
            AddAutoSpinsBtn.interactable = false;
        else
            AddAutoSpinsBtn.interactable = true;
        if (_currentAutoSpinsCount <= MinAutoSpinsCount)
            RemoveAutoSpinsBtn.interactable = false;
        else
            RemoveAutoSpinsBtn.interactable = true;
    }

    void AutoSpinsClick()
    {
        // The button shows STOP first. If AutoSpinDoRotate ends the series, AutoSpinsBreak sets it
        // back to SPIN.
        _autoSpinBtnText.text = "STOP";
        AutoSpinDoRotate();
    }

    protected override void ButtonsInteractable(bool isInteractable)
    {
        base.ButtonsInteractable(isInteractable);
        // Auto-spin count limits are rechecked whenever buttons unlock.
        AddAutoSpinsBtn.interactable = isInteractable && _currentAutoSpinsCount < MaxAutoSpinsCount;
        RemoveAutoSpinsBtn.interactable = isInteractable && _currentAutoSpinsCount > MinAutoSpinsCount;
        if (ShowAutoSpinsBtn)
            ShowAutoSpinsBtn.interactable = isInteractable;
        // During a series the auto button stays clickable so the series can be stopped.
        AutoSpinBtn.interactable = _isAutoSpins ? true : isInteractable;
        // The panel is shown exactly while a series runs, unless a subclass overrides
        // ShowAutoSpinPanel.
        ShowAutoSpinPanel(_isAutoSpins);
    }

    public override void AutoSpinsBreak()
    {
        base.AutoSpinsBreak();
        // Ending a series restores the count to 100 and the label to SPIN. It also locks the auto
        // button until buttons unlock again.
        _currentAutoSpinsCount = DefaultAutoSpinsCount;
        AutoSpinsCount.text = _currentAutoSpinsCount.ToString("#,##0");
        _autoSpinBtnText.text = "SPIN";
        AutoSpinBtn.interactable = false;
    }

    public override void ShowAutoSpinPanel(bool show)
    {
        AutoSpinPanel.SetActive(show);
        if (ShowAutoSpinsBtn)
            ShowAutoSpinsBtn.gameObject.SetActive(!show);
    }

    public override void AutoSpinDoRotate()
    {
        if (CheckAutoSpin())
        {
            // Each started spin spends one from the count. For example, 100 becomes 99.
            _currentAutoSpinsCount--;
            AutoSpinsCount.text = _currentAutoSpinsCount.ToString("#,##0");
            SpinClick();
        }
        else
        {
            // With the flag off or the count at 0, the series ends and the panel hides.
            AutoSpinsBreak();
            ShowAutoSpinPanel(false);
        }
    }

    public override void RotateComplete()
    {
        StartCoroutine(CompletingRotate());
    }

    IEnumerator CompletingRotate()
    {
        // The floating label runs in its own coroutine, in parallel with the auto-spin wait.
        if (SlotElements.Instance.win > 0)
            StartCoroutine(SetAdditionalWinAnim());
        // Without a usable series, buttons unlock only when no free spins remain.
        if (!CheckAutoSpin())
        {
            if (_isAutoSpins)
                AutoSpinsBreak();
            if (SlotElements.Instance.freespinCount == 0)
                ButtonsInteractable(true);
            yield break;
        }
        // The next auto spin starts only after the engine's spin delay.
        yield return new WaitForSeconds(SlotsEngine.GetSpinDelay());
        AutoSpinDoRotate();
        // If the series was stopped during the wait, AutoSpinDoRotate ended it and buttons unlock
        // here.
        if(!_isAutoSpins)
            ButtonsInteractable(true);
    }

    bool CheckAutoSpin()
    {
        // True only while a series is on and at least one spin remains.
        return _isAutoSpins && _currentAutoSpinsCount > 0;
    }

    public override void SetWin()
    {
        // Only the rotating flag is cleared. WinText is filled when the floating label lands.
        _isDrumRotating = false;
    }

    IEnumerator SetAdditionalWinAnim()
    {
        WinTextAdditional.text = string.Empty;
        // The label starts transparent at 1.2x scale at the world origin, then fades to full alpha
        // and shrinks to 1x over 0.5 s.
        _winTextAddColor.a = 0;
        WinTextAdditional.color = _winTextAddColor;
        WinTextAdditional.transform.position = Vector3.zero;
        WinTextAdditional.transform.localScale = Vector3.one * 1.2f;
        _winTextAddColor.a = 1;
        WinTextAdditional.DOColor(_winTextAddColor, 0.5f);
        WinTextAdditional.transform.DOScale(Vector3.one, 0.5f);
        WinAddPanel.gameObject.SetActive(true);
        int coins = SlotElements.Instance.win;
        // Adds a fiftieth of the win per frame and then writes the exact value. For example, 2000
        // shows 40, 80, … 2000.
        float delta = coins / 50f;
        float current = 0;
        while (current < coins)
        {
            current += delta;
            WinTextAdditional.text = UtilsHelper.NumberWithSpaces(current);
            yield return null;
        }
        WinTextAdditional.text = UtilsHelper.NumberWithSpaces(coins);
        yield return new WaitForSeconds(1f);
        // After a 1 s hold it moves to WinText over 1 s, waits 0.6 s, then shrinks to 0.4x over
        // 0.35 s.
        yield return WinTextAdditional.transform.DOMove(WinText.transform.position, 1f).WaitForCompletion();
        yield return new WaitForSeconds(0.6f);
        yield return WinTextAdditional.transform.DOScale(Vector3.one * 0.4f, 0.35f).WaitForCompletion();
        // WinText takes the label's final text, the NumberWithSpaces form of the win.
        WinText.text = WinTextAdditional.text;
        WinAddPanel.gameObject.SetActive(false);
        // Resetting position and text leaves the label ready for the next win.
        WinTextAdditional.transform.position = Vector3.zero;
        WinTextAdditional.text = string.Empty;
    }
}
