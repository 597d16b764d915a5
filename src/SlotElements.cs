/*
 * The last spin's results from users.sign_in_game: action, wins, free spins, where each reel
 * stops, the symbols placed by the server, and the win lines WinLine shows.
 */
using System.Collections.Generic;

public class SlotElements
{
    private static readonly SlotElements _instance = new SlotElements();

    public static SlotElements Instance { get { return _instance; } }

    /// <summary>
    /// The last spin started the mini game; SlotsEngine shows its popup and clears the flag.
    /// </summary>
    public static bool StartMiniGame;

    public Actions action;
    public int win;
    /// <summary>
    /// The coins won by a whole run of free spins.
    /// </summary>
    public int resultWin;
    public int freespinCount;
    public float BigWinAdsMultiplier;

    /// <summary>
    /// The server's symbols by [row, column], for slots whose reels fall line by line.
    /// </summary>
    public Element[,] elements;
    /// <summary>
    /// The strip position each reel stops at.
    /// </summary>
    public int[] StopIndex;

    /// <summary>
    /// Each win line: the row of its symbol on every reel.
    /// </summary>
    public List<int[]> winLines = new List<int[]>();
    /// <summary>
    /// For each win line, a flag per reel: 1 where the line's symbol counts in the win, else 0.
    /// </summary>
    public int[][] WinElementsCountInLine = new int[0][];
    /// <summary>
    /// The number of each win line among the slot's lines, from 1.
    /// </summary>
    public int[] WinLinesNumber = new int[0];
    /// <summary>
    /// A flag per reel whose wild plays its animation.
    /// </summary>
    public bool[] WildsAnimations = new bool[0];

    /// <summary>
    /// Forgets the last spin's results (a slot is being opened).
    /// </summary>
    public void ClearData()
    {
        StartMiniGame = false;
        action = Actions.NONE;
        win = 0;
        resultWin = 0;
        freespinCount = 0;
        BigWinAdsMultiplier = 0;
        elements = null;
        StopIndex = null;
        winLines.Clear();
        WinElementsCountInLine = new int[0][];
        WinLinesNumber = new int[0];
        WildsAnimations = new bool[0];
    }
}
