/*
 * Base for the slot UI, holding the spin, bet, win and pay-table controls and exposing the last
 * awakened instance statically. The bet index selects from SlotData's bet list. Spin clicks check
 * the balance, lock the buttons and ask SlotsEngine to spin, while SlotsEngine.SpinEvent takes the
 * same path without calling the engine. SetWin counts the win text up until the next spin starts.
 * Subclasses supply auto-spin handling and RotateComplete.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlveMex.Models;

public abstract class SlotInterface : ReplaceableComponent<SlotInterface>
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened interface.
    /// </summary>
    private static SlotInterface _instance;
    //interface
    [Header("INTERFACE")]
    public Button SpinBtn;
    //bets
    [Header("BETS")]
    public Text BetText;
    public Button AddBetBtn;
    /// <summary>
    /// The default of 3 is replaced in Awake by SlotData's StartBetIndex.
    /// </summary>
    private int _betIndex = 3;
    public Button RemoveBetBtn;
    //win text
    [Header("WIN TEXT")]
    public Text WinText;
    //body
    [Header("PAY TABLE")]
    public GameObject InterfacePanel;
    public Button ShowPayTableBtn;
    //other
    private string _spinDefaultText;
    private Text _spinText;
    protected bool _isAutoSpins = false;
    protected bool _isDrumRotating;

    public static SlotInterface Instance
    {
        get { return _instance; }
    }

    protected virtual void Awake()
    {
        _instance = this;
        // The spin button must have a Text child, whose initial text is kept for
        // SetSpinText(true).
        _spinText = SpinBtn.GetComponentInChildren<Text>();
        _spinDefaultText = _spinText.text;
        _betIndex = SlotData.Instance.StartBetIndex;
        // The win text is reset and the bet applied only after the start index is read, so the
        // first shown bet matches it.
        ClearData();
        SetBet();
    }

    protected virtual void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a disabled interface ignores engine spin
        // events. Removal works with a new delegate because equality compares target and method.
        SlotsEngine.SpinEvent += new SpinEventHandler(SpinClickEvent);
    }

    protected virtual void OnDisable()
    {
        SlotsEngine.SpinEvent -= new SpinEventHandler(SpinClickEvent);
    }

    protected virtual void OnDestroy()
    {
        _instance = null;
    }

    protected virtual void Start()
    {
        SpinBtn.onClick.AddListener(()=> { SpinClick(); });
        AddBetBtn.onClick.AddListener(NextBetClick);
        RemoveBetBtn.onClick.AddListener(PrevBetClick);
        ShowPayTableBtn.onClick.AddListener(() =>
        {
            InterfacePanel.SetActive(false);
            SlotsEngine.Instance.ShowPayTablePanel();
        });
    }

    void NextBetClick()
    {
        _betIndex++;
        SetBet();
    }

    void PrevBetClick()
    {
        _betIndex--;
        SetBet();
    }

    protected void SetBet()
    {
        // An index past the end falls back to the last bet. For example, with 5 bets and index 7,
        // Bet becomes Bets[4].
        SlotData.Instance.Bet = _betIndex < SlotData.Instance.Bets.Count ? SlotData.Instance.Bets[_betIndex]
            : SlotData.Instance.Bets[SlotData.Instance.Bets.Count - 1];
        BetText.text = SlotData.Instance.TotalBet.ToString();
        BetButtonsVisible();
    }

    void BetButtonsVisible()
    {
        // Add is disabled only at exactly the last index, and Remove only at exactly 0.
        if (_betIndex == SlotData.Instance.Bets.Count - 1)
            AddBetBtn.interactable = false;
        else
            AddBetBtn.interactable = true;
        if (_betIndex == 0)
            RemoveBetBtn.interactable = false;
        else
            RemoveBetBtn.interactable = true;
    }

    protected virtual void ButtonsInteractable(bool isInteractable)
    {
        SpinBtn.interactable = isInteractable;
        AddBetBtn.interactable = isInteractable;
        RemoveBetBtn.interactable = isInteractable;
        ShowPayTableBtn.interactable = isInteractable;
        // Unlocking goes through BetButtonsVisible, so the bet limits still apply.
        if (isInteractable)
            BetButtonsVisible();
    }

    public void SetSpinText(bool isDefault, string text = "")
    {
        if (isDefault)
            _spinText.text = _spinDefaultText;
        else
            _spinText.text = text;
    }

    public virtual void SetWin()
    {
        _isDrumRotating = false;
        // The rotating flag is cleared first so the count-up runs. A new spin sets it again and
        // cuts the count short.
        if (SlotElements.Instance.win > 0)
        StartCoroutine(SetWinCaroutine());
    }

    IEnumerator SetWinCaroutine()
    {
        // Adds a fiftieth of the win per frame, about 50 frames. For example, 1000 shows 20, 40, …
        // 1000.
        float delta = SlotElements.Instance.win / 50f;
        float current = 0;
        while (current < SlotElements.Instance.win && !_isDrumRotating)
        {
            current += delta;
            WinText.text = current.ToString("#,##0");
            yield return null;
        }
        WinText.text = SlotElements.Instance.win.ToString("#,##0");
        // If a spin started mid-count, the full win shows briefly and then the text resets to 0.
        if (_isDrumRotating)
            ClearData();
    }

    void SpinClickEvent()
    {
        SpinClick(true);
    }

    protected void SpinClick(bool isEvent = false)
    {
        // Refuses the spin when the balance would go negative and no free spins remain. For
        // example, a balance of 40 with a total bet of 50 shows the popup, ends any auto series
        // and unlocks the buttons.
        if(MenuModel.Instance.Balance - SlotData.Instance.TotalBet < 0 && SlotElements.Instance.freespinCount == 0)
        {
            HeaderController.ShowMoneyIsOverPopup();
            if (_isAutoSpins)
                AutoSpinsBreak();
            ButtonsInteractable(true);
            return;
        }
        _isDrumRotating = true;
        ButtonsInteractable(false);
        // Spins raised by SlotsEngine.SpinEvent only update the UI. The engine is called only for
        // direct clicks.
        if(!isEvent)
        SlotsEngine.Instance.SpinClick();
    }

    public virtual void AutoSpinsBreak()
    {
        _isAutoSpins = false;
    }

    public virtual void ShowAutoSpinPanel(bool show)
    {

    }

    public virtual void ClearData()
    {
        WinText.text = "0";
    }

    /// <summary>
    /// Subclasses decide how auto spins start and what happens after the reels stop.
    /// </summary>
    public abstract void AutoSpinDoRotate();
    public abstract void RotateComplete();
}
