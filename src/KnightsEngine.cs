/*
 * Extends the slots engine with a win flag, shield-aware tiles and a bonus round. Before results
 * it draws win lines and plays the stop sound. After 0.5 s it raises the flag for a paying
 * non-LOSE spin, sets the win and finds results. A BONUS action then opens a popup, requests the
 * bonus game, waits for the server, deactivates this hierarchy and instantiates the bonus prefab.
 */
using AlveMex.Knights;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KnightsEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public Animation AutoPlayAnim;
    public Animator FlagAnim;
    public Text FlagCoins;
    public GameObject BonusPopup;
    public GameObject BonusAnim;
    public GameObject BonusPrefab;

    /// <summary>
    /// Empty override, so no fake tiles are set on any grid.
    /// </summary>
    protected override void SetFakeTile(GridLayoutGroup grid, int index)
    {
    }

    protected override void PreShowResultsEffects()
    {
        WinLine.Instance.Draw(_activeTiles, MovementType);
        StopSound.Play();
        // Win, flag and result handling wait 0.5 s after the lines are drawn and the stop sound
        // starts.
        StartCoroutine(DelayAction(0.5f, delegate
        {
            if (SlotElements.Instance.action != Actions.LOSE && SlotElements.Instance.win > 0)
                ShowWinFlag(true);
            SetWin();
            FindResults();
        }));
    }

    protected override void AddElement(int index, int elementIndex = 0, bool isServerSymbols = false)
    {
        // Shifts the reel content up by one tile height and moves the front tile to the back of
        // the queue with index 0.
        Slots[index].content.localPosition = new Vector2(Slots[index].content.localPosition.x, Slots[index].content.localPosition.y + _tilesHeight[index]);
        if (isServerSymbols)
        {
            // For server symbols the Shield flag at elements[elementIndex, index] is passed on as
            // 1 or 0.
            int shieldInt = SlotElements.Instance.elements[elementIndex, index].Shield ? 1 : 0;
            _elements[index].Enqueue(_elements[index].Dequeue().SetIndexAndReturnTile(0, shieldInt));
        }
        else
            _elements[index].Enqueue(_elements[index].Dequeue().SetIndexAndReturnTile(0));
    }

    protected override void PostShowResultsEffects()
    {
        if (SlotElements.Instance.action == Actions.BONUS)
            StartCoroutine(BonusStart());
    }

    IEnumerator BonusStart()
    {
        ShowPopups(BonusPopup, true);
        NetworkConnection.Instance.SendBonusGameRequest();
        yield return new WaitForSeconds(3f);
        // Waits at least 3 s, then polls once per frame until NetworkConnection reports a server
        // reply.
        while(!NetworkConnection.IsGetServerRequest)
            yield return null;
        GameObject bonusAnim = Instantiate(BonusAnim);
        ShowWinFlag(false);
        yield return new WaitForSeconds(1.5f);
        Destroy(bonusAnim);
        ShowPopups(BonusPopup, false);
        // The slot's whole root is deactivated before the bonus prefab is created.
        transform.root.gameObject.SetActive(false);
        Instantiate(BonusPrefab);
    }

    public override void SetDataAfterBonus()
    {
        base.SetDataAfterBonus();
        // ClearData here also hides the win flag through the override below.
        ClearData();
    }

    void ShowWinFlag(bool isShow)
    {
        FlagCoins.text = SlotElements.Instance.win.ToString("#,##0");
        FlagAnim.SetBool("Show", isShow);
    }

    protected override void ClearData()
    {
        base.ClearData();
        ShowWinFlag(false);
    }
}
