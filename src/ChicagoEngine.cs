/*
 * Drives a slot machine with two perk progress bars, a bonus popup and per-reel wild overlays on
 * top of SlotsEngine. On each result pass, every tile with id 13 is cloned into the left bar and
 * every tile with id 14 into the right bar. The clones are animated, then each bar is refreshed
 * from SlotData.Instance.Perks before control passes to base.FindResults. The private _symbols
 * list is shared between the spawning coroutine and the per-tile coroutines: each tile removes
 * itself when done, and the spawner waits for the list to empty. A completed perk shows a collect
 * popup whose button pays out, resets the bar and optionally shares.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class ChicagoEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public GameObject   BonusPopup;
    public GameObject   BonusPrefab;
    public AudioSource  WildSound;
    /// <summary>
    /// One overlay per reel index; CheckForWilds indexes it with the same index as
    /// SlotElements.Instance.WildsAnimations, so it needs at least as many entries.
    /// </summary>
    public GameObject[] Wilds;

    public AudioSource  PerksSound;
    /// <summary>
    /// The Right* widgets show Perks[1] and receive the id 14 clones; the Left* widgets show
    /// Perks[0] and receive the id 13 clones.
    /// </summary>
    public GameObject   RightToolbarPopup;
    public Text         RightToolbarDescription;
    public Toggle       RightShareToggle;
    public Button       RightCollectBtn;
    public RectTransform RightToolbar;
    public RectTransform RightToolbarFill;
    public Text         RightToolbarText;
    public Text         RightToolbarMoney;
    public GameObject   LeftToolbarPopup;
    public Text         LeftToolbarDescription;
    public Toggle       LeftShareToggle;
    public Button       LeftCollectBtn;
    public RectTransform LeftToolbar;
    public RectTransform LeftToolbarFill;
    public Text         LeftToolbarText;
    public Text         LeftToolbarMoney;
    /// <summary>
    /// Clones currently flying to a toolbar; PlayToolbarSymbolsAnim removes each one as it
    /// finishes, and CompleteAllAnimations empties it.
    /// </summary>
    private List<Tile>  _symbols;

    protected override void Start()
    {
        base.Start();
        _symbols = new List<Tile>();
        // Each collect button pays out its own perk index: left is 0, right is 1.
        LeftCollectBtn.onClick.AddListener(() => CollectFromToolbars(LeftToolbarPopup, 0));
        RightCollectBtn.onClick.AddListener(() => CollectFromToolbars(RightToolbarPopup, 1));
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled engine ignores wild sound requests.
        WildEvents.PLayWildSoundEvent += PlayWildAudio;
    }

    private void OnDisable()
    {
        WildEvents.PLayWildSoundEvent -= PlayWildAudio;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Finishes tweens and destroys any clones still in flight, so none outlive the engine.
        CompleteAllAnimations();
    }

    protected override void PostShowResultsEffects()
    {
        // The bonus coroutine runs alongside the wild overlays, which are still shown.
        if (SlotElements.Instance.action == Actions.BONUS)
        {
            StartCoroutine(BonusStart());
        }
        CheckForWilds();
    }

    protected override void FindResults()
    {
        // With no tiles yet, this is the first pass: show the stored perk state and wait on each
        // popup, without any flying symbols.
        if (_activeTiles == null)
        {
            StartCoroutine(SetStartToolbars());
            return;
        }
        // Left bar first, then right, then base result handling; each step starts only inside the
        // previous step's callback.
        StartCoroutine(SetToolbarSymbolsAnim(13, LeftToolbar,
            () =>
            {
                SetToolbars(true, false);
                StartCoroutine(SetToolbarSymbolsAnim(14, RightToolbar,
                    () =>
                    {
                        SetToolbars(false, true);
                        base.FindResults();
                    }));
            }));
    }

    private IEnumerator SetStartToolbars()
    {
        SetToolbars(true, false);
        // Resumes once the popup is inactive, which CollectFromToolbars requests via
        // ShowPopups(..., false), so a completed left perk must be collected before the right one
        // is shown.
        yield return new WaitWhile(() => LeftToolbarPopup.activeSelf);
        SetToolbars(false, true);
        yield return new WaitWhile(() => RightToolbarPopup.activeSelf);
        base.FindResults();
    }

    private IEnumerator SetToolbarSymbolsAnim(int symbolId, Transform parent, System.Action callback)
    {
        // Starts only once PopupPanel is hidden.
        yield return new WaitWhile(() => PopupPanel.activeSelf);
        _symbols.Clear();
        // Scans every tile except those at second index 0; each match is cloned, given the
        // original's size and position, then marked with the perk symbol.
        for (int i = 1; i < _activeTiles.GetLength(1); i++)
        {
            for (int j = 0; j < _activeTiles.GetLength(0); j++)
            {
                if (_activeTiles[j, i].GetId() == symbolId)
                {
                    var tile =
                        Instantiate(_activeTiles[j, i]).SetTileParent(parent, "Perk_" + _activeTiles[j, i].name);
                    tile._rectTransform.sizeDelta = _activeTiles[j, i]._rectTransform.sizeDelta;
                    tile.transform.position       = _activeTiles[j, i].transform.position;
                    tile.SignOut();
                    tile.SetCurrentSymbol(symbolId);
                    _symbols.Add(tile);
                }
            }
        }

        // Captured before the clones start removing themselves, since _symbols empties during the
        // wait below.
        var hasSymbols = _symbols.Count > 0;
        if (hasSymbols)
        {
            // Stop then Play restarts the sound from the beginning even if it is already playing.
            PerksSound.Stop();
            PerksSound.Play();
        }

        for (int i = 0; i < _symbols.Count; i++)
        {
            StartCoroutine(PlayToolbarSymbolsAnim(_symbols[i], parent));
        }

        // Each PlayToolbarSymbolsAnim removes its tile when done, so this resumes after the last
        // one; with no matches it passes at once.
        yield return new WaitWhile(() => _symbols.Count > 0);
        if (hasSymbols)
        {
            // The bar pulses only when at least one symbol flew into it.
            yield return StartCoroutine(PlayToolbarAnim(parent));
        }

        callback();
    }

    private IEnumerator PlayToolbarAnim(Transform toolbar)
    {
        // Grows to 110% in 0.35 s, holds for 0.3 s of real time regardless of Time.timeScale, then
        // shrinks back.
        yield return toolbar.DOScale(1.1f, 0.35f).WaitForCompletion();
        yield return new WaitForSecondsRealtime(0.3f);
        yield return toolbar.DOScale(1f, 0.35f).WaitForCompletion();
    }

    private IEnumerator PlayToolbarSymbolsAnim(Tile tile, Transform parent)
    {
        tile.StopAnimation();
        // Ids 13 and 14 select the shine trigger for the left and right perk symbols.
        if (tile.GetId() == 13)
        {
            tile.GetComponent<Animator>().SetTrigger("SkullShining");
        }

        if (tile.GetId() == 14)
        {
            tile.GetComponent<Animator>().SetTrigger("FlaskShining");
        }
        // Grows to 2.5 times while flying to the world origin over 0.5 s and plays the tile
        // animation for WinLine.Instance.WinLineTime. It then shrinks to half size while moving to
        // local zero, the origin of the toolbar it is parented to.
        tile._rectTransform.DOScale(2.5f, 0.5f);
        yield return tile._rectTransform.DOMove(Vector3.zero, 0.5f).WaitForCompletion();
        tile.PlayAnimation(true, false);
        yield return new WaitForSeconds(WinLine.Instance.WinLineTime);
        tile._rectTransform.DOScale(0.5f, 0.75f);
        yield return tile._rectTransform.DOLocalMove(Vector3.zero, 0.75f).WaitForCompletion();
        // This removal is the signal SetToolbarSymbolsAnim waits on.
        _symbols.Remove(tile);
        Destroy(tile.gameObject);
    }

    private void SetToolbars(bool leftToolbar, bool rightToolbat)
    {
        if (leftToolbar)
        {
            // The fill offset is proportional to progress. With a 200-wide fill, Count 3 and
            // CountMax 10, the left fill moves to 60 and the right fill to 200 - 60 = 140, so the
            // right bar fills in the opposite direction.
            LeftToolbarFill.DOLocalMoveX(
                LeftToolbarFill.rect.width - LeftToolbarFill.rect.width *
                (1f - (float) SlotData.Instance.Perks[0].Count / SlotData.Instance.Perks[0].CountMax),
                .25f, true);
            LeftToolbarText.text = string.Format("{0}/{1}", SlotData.Instance.Perks[0].Count,
                SlotData.Instance.Perks[0].CountMax);
            // Commas from the group format are swapped for spaces, e.g. 1234567 shows as "1 234
            // 567$" when the culture groups with commas.
            LeftToolbarMoney.text =
                string.Format("{0:#,##0}$", SlotData.Instance.Perks[0].Money).Replace(',', ' ');
            // A collected perk shows its payout popup with sharing preselected; the player's
            // collect click finishes it.
            if (SlotData.Instance.Perks[0].Collected)
            {
                LeftToolbarDescription.text =
                    string.Format("{0:#,##0} COINS", SlotData.Instance.Perks[0].CollectedCoins).Replace(',', ' ');
                CoinsAnimationsController.Instance.PlayBigWinAnim(true);
                ShowPopups(LeftToolbarPopup);
                LeftShareToggle.isOn = true;
            }
        }

        if (rightToolbat)
        {
            RightToolbarFill.DOLocalMoveX(
                RightToolbarFill.rect.width - RightToolbarFill.rect.width *
                ((float) SlotData.Instance.Perks[1].Count / SlotData.Instance.Perks[1].CountMax), .25f,
                true);
            RightToolbarText.text = string.Format("{0}/{1}", SlotData.Instance.Perks[1].Count,
                SlotData.Instance.Perks[1].CountMax);
            RightToolbarMoney.text =
                string.Format("{0:#,##0}$", SlotData.Instance.Perks[1].Money).Replace(',', ' ');
            if (SlotData.Instance.Perks[1].Collected)
            {
                RightToolbarDescription.text =
                    string.Format("{0:#,##0} COINS", SlotData.Instance.Perks[1].CollectedCoins).Replace(',', ' ');
                CoinsAnimationsController.Instance.PlayBigWinAnim(true);
                ShowPopups(RightToolbarPopup);
                RightShareToggle.isOn = true;
            }
        }
    }

    private void ResetToolbars(bool resetLeftToolbar)
    {
        if (resetLeftToolbar)
        {
            // Puts the fills at their zero-progress positions, 0 for the left bar and the full
            // width for the right, which matches what SetToolbars gives for Count 0.
            LeftToolbarFill.DOLocalMoveX(0f, 0.5f, true);
            LeftToolbarText.text  = string.Format("{0}/{1}", 0, SlotData.Instance.Perks[0].CountMax);
            LeftToolbarMoney.text = "0$";
        }
        else
        {
            RightToolbarFill.DOLocalMoveX(RightToolbarFill.rect.width, 0.5f, true);
            RightToolbarText.text  = string.Format("{0}/{1}", 0, SlotData.Instance.Perks[1].CountMax);
            RightToolbarMoney.text = "0$";
        }
    }

    private void CollectFromToolbars(GameObject toolbarPopup, int perkId)
    {
        CoinsAnimationsController.Instance.PlayBigWinAnim(false);
        CoinsSound.Play();
        // Credits CollectedCoins to the header before the bar is reset.
        HeaderController.SetHeaderData(SlotData.Instance.Perks[perkId].CollectedCoins, true,
            MenuModel.Instance.IsLevelUp, false);
        ShowPopups(toolbarPopup, false);
        if (perkId == 0)
        {
            ResetToolbars(true);
            if (LeftShareToggle.isOn)
            {
                NetworkConnection.Instance.Share(FBShareType.Perks);
            }
        }

        if (perkId == 1)
        {
            ResetToolbars(false);
            if (RightShareToggle.isOn)
            {
                NetworkConnection.Instance.Share(FBShareType.Perks);
            }
        }
    }

    private void CompleteAllAnimations()
    {
        // Snaps each in-flight clone's tweens to their end before destroying it, then finishes the
        // fill and pulse tweens.
        for (int i = 0; i < _symbols.Count; i++)
        {
            DOTween.Complete(_symbols[i]._rectTransform);
            _symbols[i].StopAnimation();
            Destroy(_symbols[i].gameObject);
        }

        DOTween.Complete(LeftToolbarFill.transform);
        DOTween.Complete(RightToolbarFill.transform);
        DOTween.Complete(LeftToolbar.transform);
        DOTween.Complete(RightToolbar.transform);
        _symbols.Clear();
    }

    private IEnumerator BonusStart()
    {
        ShowPopups(BonusPopup);
        NetworkConnection.Instance.SendBonusGameRequest();
        // The popup stays up for at least 4.5 s, then polls frame by frame until NetworkConnection
        // reports a server reply.
        yield return new WaitForSeconds(4.5f);
        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
        }
        ShowPopups(BonusPopup, false);
        // Deactivates this engine's whole root hierarchy and spawns the bonus game in its place.
        transform.root.gameObject.SetActive(false);
        Instantiate(BonusPrefab);
    }

    private void CheckForWilds()
    {
        if (_activeTiles == null)
        {
            return;
        }

        // Each flagged entry in WildsAnimations activates the overlay at the same index and
        // restarts its WildAnim state from time 0 on layer 0.
        for (int i = 0; i < SlotElements.Instance.WildsAnimations.Length; i++)
        {
            if (SlotElements.Instance.WildsAnimations[i])
            {
                Wilds[i].SetActive(true);
                Wilds[i].GetComponent<Animator>().Play("WildAnim", 0, 0f);
            }
        }
    }

    public void PlayWildAudio(bool isPlay)
    {
        if (isPlay)
        {
            // Skipped during a big win and while the sound is already running, so repeated events
            // do not restart it.
            if (SlotElements.Instance.action != Actions.BIGWIN && !WildSound.isPlaying)
            { 
                WildSound.Play();
            }
        }
        else
        {
            WildSound.Stop();
        }
    }

    protected override void ClearData()
    {
        base.ClearData();
        // After the base clear, hides every overlay and stops the wild sound.
        for (int i = 0; i < Wilds.Length; i++)
        {
            Wilds[i].SetActive(false);
        }
        if (WildSound.isPlaying)
        {
            WildSound.Stop();
        }
    }
}
