/*
 * Drives a reel slot machine scene: it builds each reel as a ScrollRect filled with recycled
 * tiles, spins them when SpinClick charges the bet and sends a spin request, and stops each reel
 * on the server's stop index. Once the last column stops, EndMovement captures the visible tiles
 * and calls the overridable PreShowResultsEffects, which in the base version leads to ShowResults.
 * ShowResults waits out global popups, plays sounds and opens big-win or free-spin popups. Reel
 * symbols come from circular strips, default or free-spin, walked by GetLineElement, which keeps
 * each reel's position in _lineIndexes. A static instance is set in Awake and cleared in
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using AlveMex.Models;
using AlveMex.Types;
using AlveMex.UI.Loading;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SlotsEngine : ReplaceableComponent<SlotsEngine>
{
    private static SlotsEngine _instance;
    /// <summary>
    /// Pause before an automatic free spin: with no win lines it is SpinsDelay, with one or two
    /// lines twice the per-line display time, with three or more three times, e.g. WinLineTime 1.5
    /// and four lines gives 4.5.
    /// </summary>
    public static float GetSpinDelay()
    {

        switch (SlotElements.Instance.winLines.Count())
        {
            case 0:
                return Instance.SpinsDelay;
            case 1:
                return 2 * WinLine.Instance.WinLineTime;
            case 2:
                return 2 * WinLine.Instance.WinLineTime;
            default:
                return 3 * WinLine.Instance.WinLineTime;

        }

    }

    /// <summary>
    /// Static hook invoked in SpinClick once the balance check has passed, before the bet is
    /// charged.
    /// </summary>
    public static SpinEventHandler SpinEvent;
    public GameName GameId;

    public MoveType MovementType;

    [Header("SLOT DIMENSION")]
    [Range(1, 10)]
    public int ColomnsCount;
    [Range(1, 10)]
    public int RowsCount;

    /// <summary>
    /// Number of Tile instances created per reel in InitSlotData; during spins these are recycled
    /// through the reel's queue rather than created anew.
    /// </summary>
    [Range(1, 15)]
    public int TilesInLine;

    [Space(10)]
    public ScrollRect[] Slots;
    public GameObject TilePrefab;

    [Header("POPUPS PANEL")]
    public GameObject PopupPanel;

    [Header("BIG WIN")]
    public GameObject BigWinPopup;
    public Text BigWinCoins;
    public Button BigWinDoubleBtn;
    public Button BigWinWatchAddsBtn;
    public Button BigWinCollectBtn;
    public Toggle BigWinShareTgl;
    [TextArea(1, 5)]
    public String BigWinAdsDescriptionText = "View Ads\n For x{0}";

    [Header("FREESPINS")]
    public GameObject FreeSpinStartPopup;
    public Text FreeSpinStartText;
    [TextArea(1, 5)]
    public String FreeSpinStartDescriptionText = "{0}";
    public Button FreeSpinStartBtn;
    [Space(5)]
    public GameObject FreeSpinsWonPopup;
    public Text FreeSpinsWonText;
    [TextArea(1, 5)]
    public String FreeSpinWonDescriptionText = "{0}";
    public Toggle FreeSpinShareTgl;
    public Button FreeSpinColectBtn;

    [Header("PAY TABLE")]
    public GameObject PayTablePanel;

    /// <summary>
    /// Seconds between automatic free spins when the result has no win lines; see GetSpinDelay.
    /// </summary>
    [Range(1, 5)]
    public int SpinsDelay = 2;

    [Header("SOUNDS")]
    public AudioClip[] SpinAudioClips;
    public AudioSource SpinSound,
      WinSound,
      StopSound,
      CoinsSound;

    /// <summary>
    /// Optional; when set, a delayed reel in DefaultMovementWithAcceleration keeps spinning until
    /// this clip is within one second of its end, so the clip length sets that spin's length.
    /// </summary>
    [HideInInspector]
    public AudioSource SpinAccelerationSound;

    /// <summary>
    /// Per-reel flag set true once a reel has fully stopped; a delayed reel waits on the previous
    /// reel's flag.
    /// </summary>
    protected bool[] _slotStop;
    /// <summary>
    /// Scroll speed used while reels spin; the short upward kick at spin start uses a tenth of it.
    /// </summary>
    [Range(100, 2000)]
    public float RotateSpeed = 800;
    /// <summary>
    /// Extra tiles each reel scrolls after the server answers, multiplied by reel number plus one:
    /// with 8, reel 0 adds 8 tiles and reel 4 adds 40.
    /// </summary>
    [Range(4, 10)]
    public int WaterfallQuantifiers = 8;
    /// <summary>
    /// One queue of tiles per reel; AddElement recycles the head to the tail, so the tail holds the
    /// most recently placed tiles that GetActiveTiles reads.
    /// </summary>
    protected Queue<Tile>[] _elements;
    /// <summary>
    /// Visible tiles indexed [row, column], filled by GetActiveTiles once all reels stop.
    /// </summary>
    protected Tile[,] _activeTiles;
    /// <summary>
    /// Per-reel flags for delayed accelerated spins; InitSlotData sets it empty, so every reel
    /// moves linearly unless it is replaced with flags.
    /// </summary>
    protected bool[] SlotWithDelayRotation;
    private List<Tile> _fakeImages;
    /// <summary>
    /// Cell height per reel, the distance the content shifts each time a tile is recycled.
    /// </summary>
    protected float[] _tilesHeight;
    protected bool _isRotating;
    /// <summary>
    /// Current position of each reel on its symbol strip, written by GetLineElement when
    /// rewriteIndex is true and compared with StopIndex to stop a reel.
    /// </summary>
    private int[] _lineIndexes;
    public static SlotsEngine Instance
    {
        get { return _instance; }
    }
    private Animation _bigWinTextAnim;
    private string _spinDefaultText;
    /// <summary>
    /// True while a free-spin series runs; SpinClick then skips the bet check and charge, and
    /// GetLineElement reads the free-spin strips.
    /// </summary>
    private bool _isFreeSpins;

    //Local popups flag
    private bool _showingLocalPopup;

    private float _spinAudioVolume, _winAudioVolume;

    /// <summary>
    /// Handle of the running spin-sound fade, kept so SpinClick can stop it and SpinVolumeToMute
    /// does not start a second one.
    /// </summary>
    private Coroutine _spinVolumeRoutine;

    //Awake
    void Awake()
    {
        _instance = this;
        if (PlatformsHelper.IsFbLogIn() && Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogAppEvent("Enter to Slot " + GameId);
        }
        // Symbol resources for this game are loaded before InitSlotData creates tiles from Start.
        ResourcesHolder.GetSymbolsFromResources(GameId);
        _bigWinTextAnim = BigWinCoins.GetComponent<Animation>();
        BigWinShareTgl.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
        FreeSpinShareTgl.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
    }

    //Start
    protected virtual void Start()
    {
        // The three big-win buttons map to BigWinController codes 1, 2 and 3; the ad button is
        // shown only on mobile platforms.
        BigWinDoubleBtn.onClick.AddListener(delegate
        {
            BigWinController(1);
        });
        BigWinWatchAddsBtn.gameObject.SetActive(Application.isMobilePlatform);
        BigWinWatchAddsBtn.onClick.AddListener(delegate
        {
            BigWinController(2);
        });
        BigWinCollectBtn.onClick.AddListener(delegate
        {
            BigWinController(3);
        });
        FreeSpinStartBtn.onClick.AddListener(delegate
        {
            FreeSpinController(true);
        });
        FreeSpinColectBtn.onClick.AddListener(delegate
        {
            FreeSpinController(false);
        });
        // Removed again in OnDestroy so a destroyed engine receives no further destroy callbacks.
        SlotInstantiate.OnDestroyActiveSlot += SelfDestroy;
        StartCoroutine(InitSlotData());

        JackpotSignIn();
    }

    protected virtual void OnDestroy()
    {
        JackpotSignOut();
        _instance = null;
        SlotInstantiate.OnDestroyActiveSlot -= SelfDestroy;
    }

    /// <summary>
    /// Builds every reel over several frames: sizes grid cells to the reel's rect, picks a random
    /// start on the default strip, creates the tiles and the fake tile, and offsets the content. It
    /// then hides the active popup and calls FindResults once, which runs ShowResults on the
    /// current result data.
    /// </summary>
    private IEnumerator InitSlotData()
    {
        HeaderController.EnableLobbyBtn(!SlotData.Instance.IsBonusSpins);

        _spinAudioVolume = SpinSound.volume;
        _winAudioVolume = WinSound.volume;

        SlotWithDelayRotation = new bool[] { };

        _slotStop = new bool[Slots.Length];
        _lineIndexes = new int[ColomnsCount];
        _fakeImages = new List<Tile>();
        _elements = new Queue<Tile>[Slots.Length];
        _tilesHeight = new float[Slots.Length];

        int startIndex = 0;

        for (int i = 0; i < Slots.Length; i++)
        {
            GridLayoutGroup grid = Slots[i].GetComponentInChildren<GridLayoutGroup>();
            RectTransform rectTransform = Slots[i].GetComponent<RectTransform>();
            // Width fills the reel minus spacing on both sides; height splits the reel among
            // RowsCount rows after removing the gaps between them, e.g. height 600, spacing 10 and
            // 3 rows gives (600 - 20) / 3 ≈ 193.3.
            grid.cellSize = new Vector2(rectTransform.rect.width - 2 * grid.spacing.x, (rectTransform.rect.height - grid.spacing.y * (RowsCount - 1)) / RowsCount);
            _tilesHeight[i] = grid.cellSize.y;
            startIndex = Random.Range(0, SlotData.Instance.DrumsDefault[i].Length);
            _lineIndexes[i] = startIndex;
            _elements[i] = new Queue<Tile>();
            for (int j = 0; j < TilesInLine; j++)
            {
                Tile tile = Instantiate(TilePrefab, grid.transform, false).GetComponent<Tile>();
                tile.SetTileName("Tile_" + j.ToString("00"));
                // Tiles begin RowsCount positions before startIndex and wrap through
                // GetLineElement, which also moves _lineIndexes[i]. After the loop it therefore
                // points at startIndex + TilesInLine - RowsCount - 1, wrapped, not at startIndex.
                tile.InitTile(GetLineElement(i, startIndex + j - RowsCount));
                _elements[i].Enqueue(tile);
                // Yielding after each tile spreads instantiation across frames.
                yield return null;
            }
            SetFakeTile(grid, i);
            // Offsets content by minus one cell height; AddElement moves it back by one cell each
            // time it recycles a tile.
            Slots[i].content.localPosition = new Vector2(Slots[i].content.localPosition.x, Slots[i].content.localPosition.y - _tilesHeight[i]);
        }
        PopupsController.Instance.HideActivePopup(false);

        // One-line-fall reels take symbols from this server grid, so an empty RowsCount by
        // ColomnsCount grid is set before the first result pass.
        if (MovementType == MoveType.OneLineFall)
            SlotElements.Instance.elements = new Element[RowsCount, ColomnsCount];

        FindResults();
    }
    /// <summary>
    /// Add slot to jackpot subscriptions if attribute is true
    /// </summary>
    private void JackpotSignIn()
    {
        // Only games listed in SlotsWithJackpot subscribe to jackpot updates; JackpotSignOut uses
        // the same test to unsubscribe.
        if (Array.Exists(MenuModel.Instance.SlotsWithJackpot, n => n == (int)GameId))
        {
            SocketController.UpdateJackpots += SetJackpot;
        }
    }

    private void JackpotSignOut()
    {
        if (Array.Exists(MenuModel.Instance.SlotsWithJackpot, n => n == (int)GameId))
        {
            SocketController.UpdateJackpots -= SetJackpot;
        }
    }
    /// <summary>
    /// Overridden by slots that show jackpots
    /// </summary>
    /// <param name="jackpots"></param>
    protected virtual void SetJackpot(Dictionary<GameName, int> jackpots) { }

    /// <summary>
    /// Runs after each stop: fades the spin sound, waits for global popups, then handles the action
    /// in two passes. The first covers lose, win and big win. The second comes after CheckPopups
    /// has shown mini-game and level-up popups, and covers free spins, bonus and jackpot, all of
    /// which break auto spins. It ends with the PostShowResultsEffects hook, the lobby button and a
    /// completion call to SlotInterface.
    /// </summary>
    private IEnumerator ShowResults()
    {
        WinSound.volume = _winAudioVolume;
        SpinVolumeToMute(SpinSound);
        yield return new WaitWhile(CheckGlobalPopupsActivity);
        HeaderController.UpdateExpAndLevel();
        switch (SlotElements.Instance.action)
        {
            case Actions.LOSE:
                // While a mini-game or level-up is pending, the header and win sound are left
                // alone here.
                if (!CheckGlobalPopups())
                {
                    HeaderController.SetHeaderData();
                }
                break;
            case Actions.WIN:
                if (!CheckGlobalPopups())
                {
                    WinSound.Play();
                    HeaderController.SetHeaderData();
                }
                break;
            case Actions.BIGWIN:
                ShowPopups(BigWinPopup, true);
                BigWinShareTgl.isOn = true;
                BigWinWatchAddsBtn.GetComponentInChildren<Text>().text = string.Format(BigWinAdsDescriptionText, SlotElements.Instance.BigWinAdsMultiplier);
                CoinsAnimationsController.Instance.PlayBigWinAnim(true);
                // The watch-ad button is only clickable once a rewarded ad is ready.
                BigWinWatchAddsBtn.interactable = MobileAds.IsAdsReady();
                StartCoroutine(SetBigWinCaroutine());
                SlotInterface.Instance.AutoSpinsBreak();
                break;
        }
        yield return StartCoroutine(CheckPopups());
        switch (SlotElements.Instance.action)
        {
            //FreeSpins
            case Actions.FREESPIN:
                // A positive count means spins remain: a running series spins again after
                // GetSpinDelay, otherwise the start popup opens. Zero ends the series with the
                // total-won popup.
                if (SlotElements.Instance.freespinCount > 0)
                {
                    if (_isFreeSpins)
                    {
                        if (SlotElements.Instance.win > 0)
                        {
                            WinSound.Play();
                        }
                        StartCoroutine(DelayAction(GetSpinDelay(), () =>
                        {
                            // Passes freespinCount minus one, e.g. 5 remaining gives 4 as this
                            // spin starts.
                            SlotInterface.Instance.SetSpinText(false, (SlotElements.Instance.freespinCount - 1).ToString());
                            SpinClick();
                        }));
                    }
                    else
                    {
                        FreeSpinStartText.text = string.Format(FreeSpinStartDescriptionText, SlotElements.Instance.freespinCount);
                        FreeSpinShareTgl.isOn = true;
                        ShowPopups(FreeSpinStartPopup, true);
                    }
                }
                else
                {
                    FreeSpinsWonText.text = string.Format(FreeSpinWonDescriptionText, SlotElements.Instance.resultWin.ToString("#,##0"));
                    ShowPopups(FreeSpinsWonPopup, true);
                    _isFreeSpins = false;
                }
                SlotInterface.Instance.AutoSpinsBreak();
                break;
            //Bonus
            case Actions.BONUS:
                SlotInterface.Instance.AutoSpinsBreak();
                break;
            //Jackpot
            case Actions.JACKPOT:
                SlotInterface.Instance.AutoSpinsBreak();
                break;
        }
        PostShowResultsEffects();
        HeaderController.EnableLobbyBtn(!SlotData.Instance.IsBonusSpins);
        if (SlotInterface.Instance)
            SlotInterface.Instance.RotateComplete();
    }

    //Spin Click
    public virtual void SpinClick()
    {
        // Rejects a paid spin the balance cannot cover, e.g. balance 90 with TotalBet 100 opens
        // the out-of-money popup and nothing spins; free spins skip this check and the charge.
        if (MenuModel.Instance.Balance - SlotData.Instance.TotalBet < 0 && !_isFreeSpins)
        {
            HeaderController.ShowMoneyIsOverPopup();
            return;
        }
        HeaderController.EnableLobbyBtn(false);
        if (SpinEvent != null)
            SpinEvent();
        if (!_isFreeSpins)
        {
            MenuModel.Instance.Balance -= SlotData.Instance.TotalBet;
            HeaderController.ShowPigMoneyBoxCoinsAnim();
        }
        HeaderController.SetHeaderData();
        StartCoroutine(VolumeToMuteRoutine(WinSound));
        // Sent before reels move; linear and one-line movements keep spinning until
        // NetworkConnection reports the response.
        NetworkConnection.Instance.SendSpinRequest();
        _isRotating = true;
        ClearData();
        // A fade left over from the previous stop is cancelled so the new spin sound restarts at
        // its saved volume.
        if (_spinVolumeRoutine != null)
            StopCoroutine(_spinVolumeRoutine);
        _spinVolumeRoutine = null;
        //Play sound
        SpinSound.clip = SpinAudioClips[Random.Range(0, SpinAudioClips.Length)];
        SpinSound.volume = _spinAudioVolume;
        SpinSound.Play();
        for (int i = 0; i < Slots.Length; i++)
        {
            ChooseMoveType(Slots[i], i);
        }

    }

    #region Bonus Actions
    /// <summary>
    /// Big Win action: 1 - double win coins, 2 - show Ads, 3 - collect coins
    /// </summary>
    /// <param name="i"></param>
    protected virtual void BigWinController(int i)
    {
        switch (i)
        {
            case 1:
                NetworkConnection.Instance.GetPaymentId(MenuModel.Instance.Products[OfferName.BigWinDouble][0].ProductId, MenuModel.Instance.Products[OfferName.BigWinDouble][0].Url, ((int)GameId).ToString());
                break;
            case 2:
                MobileAds.ShowRewardedAd(MobileAdsReward.BigWin);
                break;
        }
        if (BigWinShareTgl.isOn)
        {
            NetworkConnection.Instance.Share(FBShareType.BigWin);
        }
        CoinsAnimationsController.Instance.PlayBigWinAnim(false);
        CoinsSound.Play();
        HeaderController.SetHeaderData(SlotElements.Instance.win, true, MenuModel.Instance.IsLevelUp, false);
        ShowPopups(BigWinPopup, false);
    }

    /// <summary>
    /// true starts the series from the start popup and spins at once. false collects resultWin from
    /// the won popup, restores the spin text and, for bonus spins, returns to the menu.
    /// </summary>
    protected virtual void FreeSpinController(bool isStart)
    {
        if (isStart)
        {
            _isFreeSpins = true;
            SlotInterface.Instance.SetSpinText(false, (SlotElements.Instance.freespinCount - 1).ToString());
            ShowPopups(FreeSpinStartPopup, false);
            SpinClick();
        }
        else
        {
            if (FreeSpinShareTgl.isOn)
            {
                NetworkConnection.Instance.Share(FBShareType.FreeSpins);
            }

            SlotInterface.Instance.SetSpinText(true, string.Empty);
            CoinsAnimationsController.Instance.PlayFreeSpinAnim();
            HeaderController.SetHeaderData(SlotElements.Instance.resultWin, true, false, false);
            ShowPopups(FreeSpinsWonPopup, false);
            CoinsSound.Play();
            _isFreeSpins = false;
            if (SlotData.Instance.IsBonusSpins)
            {
                HeaderController.BackToMenu();
            }
        }
    }
    #endregion
    /// <summary>
    /// Recycles the reel's oldest tile: shifts the content up one cell, then gives the tile the
    /// strip symbol after the reel's current position. GetLineElement advances that position with
    /// wrap-around. Movement loops call this whenever the scroll passes 0.95.
    /// </summary>
    protected virtual void AddElement(int index, int elementIndex = 0, bool isServerSymbols = false)
    {
        Slots[index].content.localPosition = new Vector2(Slots[index].content.localPosition.x, Slots[index].content.localPosition.y + _tilesHeight[index]);
        _elements[index].Enqueue(_elements[index].Dequeue().SetIndexAndReturnTile(1, GetLineElement(index, _lineIndexes[index] + 1)));
    }
    /// <summary>
    /// Adds an extra tile at the top of the grid (sibling 0) showing the symbol after the reel's
    /// position; one is added per reel in reel order, so _fakeImages[index] matches reel index.
    /// </summary>
    protected virtual void SetFakeTile(GridLayoutGroup grid, int index)
    {
        Tile tile = Instantiate(ResourcesHolder.GetPrefab("FakeTile")).GetComponent<Tile>();
        tile.transform.SetParent(grid.transform, false);
        tile.SetHeight(grid.cellSize.y);
        tile.SetSiblingIndex(0);
        _fakeImages.Add(tile);
        ChangeFakeTile(index);
    }
    /// <summary>
    /// Base order: end rotation and set the win, draw win lines on the captured tiles, then show
    /// results; overrides may delay or reorder these steps.
    /// </summary>
    protected virtual void PreShowResultsEffects()
    {
        SetWin();
        WinLine.Instance.Draw(_activeTiles, MovementType);
        FindResults();
    }
    protected virtual void FindResults()
    {
        StartCoroutine(ShowResults());
    }

    protected virtual void PostShowResultsEffects()
    {

    }

    protected virtual void ClearData()
    {
        SlotInterface.Instance.ClearData();
    }

    public virtual void SetDataAfterBonus()
    {
        CoinsSound.Play();
    }
    /// <summary>
    /// Toggles a local popup together with the shared panel and records the state in
    /// _showingLocalPopup for CheckPopups.
    /// </summary>
    protected void ShowPopups(GameObject popup, bool isActive = true)
    {
        _showingLocalPopup = isActive;
        popup.SetActive(isActive);
        PopupPanel.SetActive(isActive);
    }
    protected void SetWin()
    {
        _isRotating = false;
        SlotInterface.Instance.SetWin();
    }
    protected void PlayCoinsTextAnims(Animation anim, bool play)
    {
        if (play)
        {
            anim.PlayQueued("ShowWinLable");
        }
        else
        {
            anim.PlayQueued("HideWinLable");
        }
    }
    /// <summary>
    /// Counts the displayed big win up in 50 equal steps, one per frame, then writes the exact
    /// value, since float steps can overshoot; win 1000 shows 20, 40, … 1000. After one second the
    /// label hides. A zero win skips the count.
    /// </summary>
    IEnumerator SetBigWinCaroutine()
    {
        PlayCoinsTextAnims(_bigWinTextAnim, true);
        float delta = SlotElements.Instance.win / 50f,
          current = 0;
        while (current < SlotElements.Instance.win)
        {
            current += delta;
            BigWinCoins.text = current.ToString("#,##0");
            yield return null;
        }
        BigWinCoins.text = SlotElements.Instance.win.ToString("#,##0");
        yield return new WaitForSeconds(1f);
        PlayCoinsTextAnims(_bigWinTextAnim, false);
    }
    public void ShowPayTablePanel()
    {
        PayTablePanel.SetActive(true);
    }
    /// <summary>
    /// True when a mini-game or level-up popup is pending.
    /// </summary>
    private bool CheckGlobalPopups()
    {
        return SlotElements.StartMiniGame || MenuModel.Instance.IsLevelUp;
    }

    /// <summary>
    /// Waits until no local popup or platform dialog is open, then shows the mini-game and level-up
    /// popups and clears their flags. The open-game popup follows when OpenedSlotIndex is non-zero.
    /// It then waits until all of them are closed.
    /// </summary>
    private IEnumerator CheckPopups()
    {
        yield return new WaitWhile(() => _showingLocalPopup || PlatformsHelper.IsPlatformDialogActive);
        if (SlotElements.StartMiniGame)
        {
            PopupsController.Instance.ShowPopup(PopupName.MiniGame);
            SlotElements.StartMiniGame = false;
        }
        if (MenuModel.Instance.IsLevelUp)
        {
            MenuModel.Instance.IsLevelUp = false;
            PopupsController.Instance.ShowPopup(PopupName.LevelUp);
            if (MenuModel.Instance.OpenedSlotIndex != 0)
            {
                PopupsController.Instance.ShowPopup(PopupName.OpenGame);
            }
        }
        yield return new WaitWhile(CheckGlobalPopupsActivity);
    }
    private bool CheckGlobalPopupsActivity()
    {
        return PopupsController.Instance.Showing ||
    PlatformsHelper.IsPlatformDialogActive;
    }
    /// <summary>
    /// Treats the last RowsCount tiles of each queue as visible: row j is the tile j places from
    /// the tail, so with 3 rows and 10 tiles row 0 is element 9 and row 2 element 7.
    /// </summary>
    private void GetActiveTiles()
    {
        _activeTiles = new Tile[RowsCount, ColomnsCount];
        for (int i = 0; i < _elements.Length; i++)
        {
            for (int j = 0; j < RowsCount; j++)
            {
                _activeTiles[j, i] = _elements[i].ElementAt(_elements[i].Count - j - 1);
            }
        }
    }
    /// <summary>
    /// Returns the symbol at index on the reel's circular strip, free-spin during a series, else
    /// default. Out-of-range indexes wrap by one strip length per recursive call, e.g. length 20
    /// maps -2 to 18 and 21 to 1. With rewriteIndex it also stores the wrapped index as the reel's
    /// position.
    /// </summary>
    private int GetLineElement(int line, int index, bool rewriteIndex = true)
    {
        if (_isFreeSpins)
        {
            if (index < 0)
            {
                return GetLineElement(line, SlotData.Instance.DrumsFreeSpins[line].Length + index, rewriteIndex);
            }
            if (index >= SlotData.Instance.DrumsFreeSpins[line].Length)
            {
                return GetLineElement(line, index - SlotData.Instance.DrumsFreeSpins[line].Length, rewriteIndex);
            }
            if (rewriteIndex)
            {
                _lineIndexes[line] = index;
            }
            return SlotData.Instance.DrumsFreeSpins[line][index];
        }
        if (index < 0)
        {
            return GetLineElement(line, SlotData.Instance.DrumsDefault[line].Length + index, rewriteIndex);
        }
        if (index >= SlotData.Instance.DrumsDefault[line].Length)
        {
            return GetLineElement(line, index - SlotData.Instance.DrumsDefault[line].Length, rewriteIndex);
        }
        if (rewriteIndex)
        {
            _lineIndexes[line] = index;
        }
        return SlotData.Instance.DrumsDefault[line][index];
    }
    /// <summary>
    /// Starts one movement coroutine per reel according to MovementType; BlocksFall starts none.
    /// </summary>
    private void ChooseMoveType(ScrollRect slot, int index)
    {
        switch (MovementType)
        {
            case MoveType.Default:
                StartCoroutine(DefaultLinearMovement(slot, index, true));
                break;
            case MoveType.DefaultWithAcceleration:
                StartCoroutine(DefaultMovementWithAcceleration(slot, index));
                break;
            case MoveType.OneLineFall:
                StartCoroutine(OneLineMovement(slot, index));
                break;

            case MoveType.BlocksFall:
                break;
        }
    }

    /// <summary>
    /// Shows the symbol after the reel's position without moving it, since rewriteIndex is false.
    /// </summary>
    private void ChangeFakeTile(int index)
    {
        _fakeImages[index].SetCurrentSymbol(GetLineElement(index, _lineIndexes[index] + 1, false));
        _fakeImages[index].SetBackground();
    }
    /// <summary>
    /// Five percent of the win rounded up, at least 500: win 4000 gives 500, win 20000 gives 1000.
    /// </summary>
    protected int GetBigWinTotalShare()
    {
        int res = Mathf.CeilToInt(SlotElements.Instance.win * 0.05f);
        return res > 500 ? res : 500;
    }

    protected IEnumerator DelayAction(float dTime, Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }
    /// <summary>
    /// Starts a fade only when none is running.
    /// </summary>
    private void SpinVolumeToMute(AudioSource sound)
    {
        if (_spinVolumeRoutine == null)
            _spinVolumeRoutine = StartCoroutine(VolumeToMuteRoutine(sound));
    }
    /// <summary>
    /// Lowers volume by 0.1 per frame until silent, then stops the source and restores its volume
    /// for the next play; 0.5 takes five frames. A source that is not playing is left as is.
    /// </summary>
    private IEnumerator VolumeToMuteRoutine(AudioSource source)
    {
        if (!source.isPlaying)
            yield break;
        var startVolume = source.volume;
        while (source.volume > 0)
        {
            source.volume -= 0.1f;
            yield return null;
        }
        source.Stop();
        source.volume = startVolume;
        _spinVolumeRoutine = null;
    }
    #region Moves
    private void SelfDestroy()
    {
        Destroy(transform.root.gameObject);
    }

    //Default movement
    private IEnumerator DefaultLinearMovement(ScrollRect slot, int slotIndex, bool useDelayStart = true)
    {
        _slotStop[slotIndex] = false;
        if (useDelayStart)
            yield return new WaitForSeconds(0.15f * slotIndex);
        slot.movementType = ScrollRect.MovementType.Unrestricted;
        slot.velocity = new Vector2(0, RotateSpeed / 10);
        yield return new WaitForSeconds(0.1f);
        while (!NetworkConnection.IsGetServerRequest)
        {
            slot.velocity = new Vector2(0, -RotateSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
                AddElement(slotIndex, 0, false);
            yield return null;
        }
        int timer = (slotIndex + 1) * WaterfallQuantifiers;
        while (timer > 0)
        {
            slot.velocity = new Vector2(0, -RotateSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
            {
                AddElement(slotIndex, 0, false);
                timer--;
            }
            yield return null;
        }
        slot.movementType = ScrollRect.MovementType.Elastic;
        // Sets the reel position RowsCount before its stop index, so the next loop recycles
        // exactly RowsCount more tiles before _lineIndexes equals StopIndex, leaving the stop
        // symbols in view.
        GetLineElement(slotIndex, SlotElements.Instance.StopIndex[slotIndex] - RowsCount);
        while (SlotElements.Instance.StopIndex[slotIndex] != _lineIndexes[slotIndex])
        {
            slot.velocity = new Vector2(0, -RotateSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
                AddElement(slotIndex, 0, false);
            yield return null;
        }
        ChangeFakeTile(slotIndex);

        StopSound.Play();
        // Elastic movement lets the reel settle; the stop flag is set only once velocity reaches
        // zero.
        yield return new WaitWhile(() => slot.velocity != Vector2.zero);
        _slotStop[slotIndex] = true;
        // Only the last column triggers EndMovement, 0.3 s after it stops.
        if (slotIndex == ColomnsCount - 1)
        {
            yield return new WaitForSeconds(0.3f);
            EndMovement();
        }
    }
    //Default Movement with acceleration
    private IEnumerator DefaultMovementWithAcceleration(ScrollRect slot, int slotIndex)
    {
        _slotStop[slotIndex] = false;
        if (slotIndex > 0 && SlotWithDelayRotation.Length > slotIndex && SlotWithDelayRotation[slotIndex])
        {
            yield return new WaitWhile(() => !_slotStop[slotIndex - 1]);
            if (SlotElements.Instance.action == Actions.LOSE || SlotElements.Instance.win <= 0)
            {
                _slotStop[slotIndex] = true;
                if (slotIndex == ColomnsCount - 1)
                {
                    EndMovement();
                }
                yield break;
            }
        }
        else
        {
            StartCoroutine(DefaultLinearMovement(slot, slotIndex));
            yield break;
        }

        slot.movementType = ScrollRect.MovementType.Unrestricted;
        slot.velocity = new Vector2(0, RotateSpeed / 10);
        yield return new WaitForSeconds(0.1f);
        if (SpinAccelerationSound)
        {
            SpinVolumeToMute(SpinSound);
            SpinAccelerationSound.Play();
        }

        float minSpeed = RotateSpeed * 1.5f;
        float curSpeed = RotateSpeed * 2;
        float delta = RotateSpeed / 500;

        // Without SpinAccelerationSound this loop is skipped and the reel goes straight to its
        // stop sequence.
        while (SpinAccelerationSound && SpinAccelerationSound.isPlaying &&
          SpinAccelerationSound.time + 1f < SpinAccelerationSound.clip.length)
        {
            slot.velocity = new Vector2(0, -curSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
                AddElement(slotIndex, 0, false);
            if (curSpeed - delta > minSpeed)
                curSpeed -= delta;
            yield return null;
        }
        slot.movementType = ScrollRect.MovementType.Elastic;
        GetLineElement(slotIndex, SlotElements.Instance.StopIndex[slotIndex] - RowsCount);
        while (SlotElements.Instance.StopIndex[slotIndex] != _lineIndexes[slotIndex])
        {
            slot.velocity = new Vector2(0, -curSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
                AddElement(slotIndex, 0, false);
            yield return null;
        }
        ChangeFakeTile(slotIndex);

        StopSound.Play();
        yield return new WaitWhile(() => slot.velocity != Vector2.zero);
        _slotStop[slotIndex] = true;
        if (slotIndex == ColomnsCount - 1)
        {
            yield return new WaitForSeconds(0.3f);
            EndMovement();
        }
    }

    //One line movement
    private IEnumerator OneLineMovement(ScrollRect slot, int slotIndex)
    {
        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
            slot.velocity = new Vector2(0, -RotateSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
                AddElement(slotIndex, 0, false);
        }
        int elementIndex = RowsCount - 1;
        while (elementIndex >= 0)
        {
            yield return null;
            slot.velocity = new Vector2(0, -RotateSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
            {
                AddElement(slotIndex, elementIndex, true);
                elementIndex--;
            }
        }
        while (true)
        {
            yield return null;
            slot.velocity = new Vector2(0, -RotateSpeed);
            if (slot.verticalNormalizedPosition >= 0.95f)
                break;
        }
        yield return new WaitForSeconds(0.6f);
        if (slotIndex == ColomnsCount - 1)
        {
            yield return new WaitForEndOfFrame();
            EndMovement();
        }
    }
    /// <summary>
    /// Captures the visible tiles first, because PreShowResultsEffects draws win lines on
    /// _activeTiles.
    /// </summary>
    private void EndMovement()
    {
        GetActiveTiles();
        PreShowResultsEffects();
    }

    #endregion
}
