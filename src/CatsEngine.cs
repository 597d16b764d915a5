/*
 * Tailors the base reel engine for a game without a fake tile. Win lines are drawn at once. After
 * 0.8 s the stop sound plays and, on a non-losing positive win, a coin tree shows the win. After 1
 * s the win is settled and result handling starts. Clearing data hides the tree again.
 */
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class CatsEngine : SlotsEngine
{
  [Header("Additional Actions")]
  public Animation AutoPlayAnim;
  public Animator TreeAnim;
  public Text TreeCoins;

  //Set Fake Tile (Cats doesn't have fake tiles)
  protected override void SetFakeTile(GridLayoutGroup grid, int index)
  {
    return;
  }

  //Set win param and start check win(override)
  protected override void PreShowResultsEffects()
  {
    WinLine.Instance.Draw(_activeTiles, MovementType);
    // Both delays start together, so the tree appears 0.2 s before SetWin and FindResults run.
    StartCoroutine(DelayAction(0.8f, () =>
    {
      StopSound.Play();
      if (SlotElements.Instance.action != Actions.LOSE && SlotElements.Instance.win > 0)
      {
        ShowWinTree(true);
      }
    }));
    StartCoroutine(DelayAction(1f, () =>
    {
      SetWin();
      FindResults();
    }));

  }
  protected override void AddElement(int index, int elementIndex = 0, bool isServerSymbols = false)
  {
    Slots[index].content.localPosition = new Vector2(Slots[index].content.localPosition.x, Slots[index].content.localPosition.y + _tilesHeight[index]);

    if (isServerSymbols)
    {
      // Shield comes from the server grid at row elementIndex, column index.
      var shield = SlotElements.Instance.elements[elementIndex, index].Shield ? 1 : 0;
      _elements[index].Enqueue(_elements[index].Dequeue().SetIndexAndReturnTile(0, shield));
    }
    else
      _elements[index].Enqueue(_elements[index].Dequeue().SetIndexAndReturnTile(0));
  }
  private void ShowWinTree(bool isShow)
  {
    TreeCoins.text = SlotElements.Instance.win.ToString("#,##0");
    TreeAnim.SetBool("Show", isShow);
  }

  protected override void ClearData()
  {
    base.ClearData();
    ShowWinTree(false);
  }
}
