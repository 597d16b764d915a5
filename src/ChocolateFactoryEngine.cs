/*
 * Adds an animated host character, a free-spin panel and per-reel wild overlays to SlotsEngine.
 * The character's Win and BigWin flags are cleared on each spin through SpinEvent and set again by
 * win results, while free spins raise or lower the panel. Each wild overlay gets a WildNumber
 * telling its animator where the wild sits in the reel.
 */
using UnityEngine;

public class ChocolateFactoryEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public Animator         WillyWonkasPanel;
    public Animator         WillyWonka;
    public AudioSource      WildSound;
    public GameObject[]     Wilds;
    /// <summary>
    /// Cached once in Start, parallel to Wilds by index.
    /// </summary>
    private Animator[]      WildAnims;

    protected override void Start()
    {
        base.Start();
        WildAnims = new Animator[Wilds.Length];
        for (int i = 0; i < Wilds.Length; i++)
        {
            WildAnims[i] = Wilds[i].GetComponent<Animator>();
        }
    }

    private void OnEnable()
    {
        WildEvents.PLayWildSoundEvent += PlayWildAudio;
        // SpinEvent clears the win flags, so the character leaves its win state at every spin.
        SpinEvent += SpinStart;
    }
    private void OnDisable()
    {
        WildEvents.PLayWildSoundEvent -= PlayWildAudio;
        SpinEvent -= SpinStart;
    }

    private void SpinStart()
    {
        WillyWonka.SetBool("BigWin", false);
        WillyWonka.SetBool("Win", false);
    }

    protected override void PostShowResultsEffects()
    {
        switch (SlotElements.Instance.action)
        {
            case Actions.WIN:
                WillyWonka.SetBool("Win", true);
                break;
        }
        CheckForWilds();
    }

    protected override void BigWinController(int i)
    {
        base.BigWinController(i);
        WillyWonka.SetBool("BigWin", true);
    }

    protected override void FreeSpinController(bool isStart)
    {
        base.FreeSpinController(isStart);
        WillyWonka.SetBool("FreeSpins", isStart);
        if (isStart)
        {
            WillyWonkasPanel.SetTrigger("Up");
        }
        else
        {
            WillyWonkasPanel.SetTrigger("Down");
        }
    }

    private void CheckForWilds()
    {
        if (_activeTiles == null)
        {
            return;
        }
        for (int i = 0; i < SlotElements.Instance.WildsAnimations.Length; i++)
        {
            if (SlotElements.Instance.WildsAnimations[i])
            {
                Wilds[i].SetActive(true);
                // Restarts Idle, then WildNumber selects the variant from the wild's position.
                WildAnims[i].Play("Idle", 0, 0f);
                WildAnims[i].SetInteger("WildNumber", GetWildActiveTileNumber(i));
            }
        }
    }

    private int GetWildActiveTileNumber(int colomnNumber)
    {
        // Returns the first index along the first dimension whose tile in the given column has id
        // 10, e.g. 1 when only the second tile matches, or -1 when none does.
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
            // -1 is the same value GetWildActiveTileNumber returns when no wild is found.
            WildAnims[i].SetInteger("WildNumber", -1);
        }
        if (WildSound.isPlaying)
        {
            WildSound.Stop();
        }
    }
}
