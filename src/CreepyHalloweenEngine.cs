/*
 * Drives a slot machine with one perk progress bar, a candy animation, a bonus popup and per-reel
 * wild overlays on top of SlotsEngine. On each result pass, every tile with id 13 is cloned into
 * the toolbar and each clone jumps in. The candy animation then plays and the bar is refreshed
 * from SlotData.Instance.Perks[0]. The clone coroutines share the private _symbols list, and the
 * one that empties it runs the callback, which checks for a completed perk and calls
 * base.FindResults. A completed perk shows a collect popup whose button pays out, resets the bar
 * and optionally shares.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class CreepyHalloweenEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public GameObject   BonusPrefab;
    public GameObject   BonusPopup;
    public AudioSource  WildSound;
    public GameObject[] Wilds;

    [Header("Perks")]
    public AudioSource  PerksSound;
    public GameObject   ToolbarPopup;
    public Text         ToolbarDescription;
    public Toggle       ShareToggle;
    public Button       CollectBtn;
    public RectTransform Toolbar;
    public RectTransform ToolbarFillPanel;
    public RectTransform ToolbarFill;
    public Text         ToolbarCount;
    public Text         ToolbarMoney;
    public Animator     CandyAnim;
    private List<Tile>  _symbols;
    /// <summary>
    /// Cached in Start, parallel to Wilds by index.
    /// </summary>
    private Animator[]  WildAnims;

    protected override void Start()
    {
        base.Start();
        _symbols = new List<Tile>();
        // This engine has a single perk, index 0.
        CollectBtn.onClick.AddListener(() => CollectFromToolbars(ToolbarPopup, 0));
        WildAnims = new Animator[Wilds.Length];
        for (int i = 0; i < Wilds.Length; i++)
        {
            WildAnims[i] = Wilds[i].GetComponent<Animator>();
        }
    }

    private void OnEnable()
    {
        WildEvents.PLayWildSoundEvent += PlayWildAudio;
    }

    private void OnDisable()
    {
        WildEvents.PLayWildSoundEvent -= PlayWildAudio;
    }

    protected override void PostShowResultsEffects()
    {
        if (SlotElements.Instance.action == Actions.BONUS)
        {
            StartCoroutine(BonusStart());
        }
        CheckForWilds();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CompleteAllAnimations();
    }

    protected override void FindResults()
    {
        // First pass with no tiles: set the bar from stored data and wait on any completed-perk
        // popup before the base results.
        if (_activeTiles == null)
        {
            StartCoroutine(SetStartToolbars());
            return;
        }
        StartCoroutine(SetToolbarSymbolsAnim(13, Toolbar,
            () =>
            {
                CheckToolbarPopup();
                base.FindResults();
            }));
    }

    private IEnumerator SetStartToolbars()
    {
        SetToolbar(0f);
        CheckToolbarPopup();
        // Resumes once the popup is inactive, which CollectFromToolbars requests via
        // ShowPopups(..., false).
        yield return new WaitWhile(() => ToolbarPopup.activeSelf);
        base.FindResults();
    }

    private IEnumerator SetToolbarSymbolsAnim(int symbolId, Transform parent, System.Action callback)
    {
        yield return new WaitWhile(() => PopupPanel.activeSelf);
        _symbols.Clear();
        // Skips tiles at second index 0; each match is cloned over its original, and the original
        // also plays its win animation.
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
                    _activeTiles[j, i].PlayAnimation(true, false);
                }

            }
        }

        // With matches, the last tile coroutine to finish runs the callback; with none, the
        // callback runs at once.
        if (_symbols.Count > 0)
        {
            PerksSound.Stop();
            PerksSound.Play();
            for (int i = 0; i < _symbols.Count; i++)
            {
                StartCoroutine(PlayToolbarSymbolsAnim(_symbols[i], callback));
            }
        }
        else
        {
            callback();
        }
    }

    private IEnumerator PlayToolbarSymbolsAnim(Tile tile, System.Action callback)
    {
        tile.StopAnimation();
        tile.GetComponent<Animator>().enabled = true;
        tile.GetComponent<Animator>().SetTrigger("PerkAnim");
        // Grows to 1.5 times while flying to the world origin over 1 s and pauses for 0.5 s. It
        // then shrinks to half size while jumping once to local zero over 1.5 s.
        tile._rectTransform.DOScale(1.5f, 1f);
        yield return tile._rectTransform.DOMove(Vector3.zero, 1f).WaitForCompletion();
        yield return new WaitForSeconds(.5f);
        tile._rectTransform.DOScale(.5f, 1.5f);
        // The jump height is a random 50% to 100% of the tile's height.
        yield return tile._rectTransform
            .DOLocalJump(Vector3.zero, tile._rectTransform.rect.height * Random.Range(.5f, 1f), 1, 1.5f)
            .WaitForCompletion();
        _symbols.Remove(tile);
        // Read right after the removal, so only the coroutine that empties the list sees true and
        // fires the callback.
        var last = _symbols.Count == 0;
        Destroy(tile.gameObject);
        // The candy animator is enabled only for this sequence. It plays from the start, after 1 s
        // the bar updates over 0.25 s, and then the animator is disabled again.
        CandyAnim.enabled = true;
        CandyAnim.Play("CandyAnim", 0, 0f);
        yield return new WaitForSeconds(1f);
        SetToolbar(0.25f);
        yield return new WaitForSeconds(0.25f);
        CandyAnim.enabled = false;
        if (last)
        {
            callback();
        }
    }

    private void SetToolbar(float moveTime)
    {
        // The fill moves down in proportion to progress: a panel height of 300 with Count 2 and
        // CountMax 6 gives -100.
        ToolbarFill.DOLocalMoveY(
            -1f * ToolbarFillPanel.rect.height * ((float) SlotData.Instance.Perks[0].Count /
                                                  SlotData.Instance.Perks[0].CountMax), moveTime, true);
        ToolbarCount.text = string.Format("{0}/{1}", SlotData.Instance.Perks[0].Count,
            SlotData.Instance.Perks[0].CountMax);
        // Money is prefixed with a dollar sign, and commas from the group format are swapped for
        // spaces.
        ToolbarMoney.text = string.Format("${0:#,##0}", SlotData.Instance.Perks[0].Money).Replace(',', ' ');
    }

    private void CheckToolbarPopup()
    {
        // A collected perk shows the payout popup with sharing preselected.
        if (SlotData.Instance.Perks[0].Collected)
        {
            ToolbarDescription.text =
                string.Format("{0:#,##0}", SlotData.Instance.Perks[0].CollectedCoins).Replace(',', ' ');
            CoinsAnimationsController.Instance.PlayBigWinAnim(true);
            ShowPopups(ToolbarPopup);
            ShareToggle.isOn = true;
        }
    }

    private void ResetToolbar()
    {
        // 0 is the empty position, the same offset SetToolbar gives for Count 0.
        ToolbarFill.DOLocalMoveY(0f, 0.5f, true);
        ToolbarCount.text = string.Format("{0}/{1}", 0, SlotData.Instance.Perks[0].CountMax);
        ToolbarMoney.text = "0$";
    }

    private void CollectFromToolbars(GameObject toolbarPopup, int perkId)
    {
        CoinsAnimationsController.Instance.PlayBigWinAnim(false);
        CoinsSound.Play();
        // Credits CollectedCoins to the header, then hides the popup and resets the bar before the
        // optional share.
        HeaderController.SetHeaderData(SlotData.Instance.Perks[perkId].CollectedCoins, true,
            MenuModel.Instance.IsLevelUp, false);
        ShowPopups(toolbarPopup, false);
        ResetToolbar();
        if (ShareToggle.isOn)
        {
            NetworkConnection.Instance.Share(FBShareType.Perks);
        }
    }

    private void CompleteAllAnimations()
    {
        // Snaps clone tweens to their end and destroys the clones, then finishes the fill tween.
        for (int i = 0; i < _symbols.Count; i++)
        {
            DOTween.Complete(_symbols[i]._rectTransform);
            _symbols[i].StopAnimation();
            Destroy(_symbols[i].gameObject);
        }

        DOTween.Complete(ToolbarFill.transform);
        _symbols.Clear();
    }

    private IEnumerator BonusStart()
    {
        ShowPopups(BonusPopup);
        NetworkConnection.Instance.SendBonusGameRequest();
        // The popup stays up for at least 3 s, then polls frame by frame for NetworkConnection's
        // server reply.
        yield return new WaitForSeconds(3f);
        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
        }
        ShowPopups(BonusPopup, false);
        // Deactivates the whole root hierarchy and spawns the bonus game.
        transform.root.gameObject.SetActive(false);
        Instantiate(BonusPrefab);
    }

    private void CheckForWilds()
    {
        if (_activeTiles == null)
        {
            return;
        }
        // Each flagged reel index activates its overlay, restarts Idle and sets WildNumber to the
        // wild's position.
        for (int i = 0; i < SlotElements.Instance.WildsAnimations.Length; i++)
        {
            if (SlotElements.Instance.WildsAnimations[i])
            {
                Wilds[i].SetActive(true);
                WildAnims[i].Play("Idle", 0, 0f);
                WildAnims[i].SetInteger("WildNumber", GetWildActiveTileNumber(i));
            }
        }
    }

    private int GetWildActiveTileNumber(int colomnNumber)
    {
        // Returns the first index along the first dimension holding id 10 in that column, or -1 if
        // there is none.
        for (int i = 0; i < _activeTiles.GetLength(0); i++)
        {
            if (_activeTiles[i, colomnNumber].GetId() == 10)
            {
                return i;
            }
        }
        return -1;
    }

    public void PlayWildAudio(bool isPlay)
    {
        if (isPlay)
        {
            // Skipped during big wins and while the sound is already playing.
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
        for (int i = 0; i < Wilds.Length; i++)
        {
            Wilds[i].SetActive(false);
            // Resets WildNumber to the not-found value -1.
            WildAnims[i].SetInteger("WildNumber", -1);
        }
        if (WildSound.isPlaying)
        {
            WildSound.Stop();
        }
    }
}
