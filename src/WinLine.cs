/*
 * Shows a spin's win lines on the reels' visible tiles. Draw first puts the server's symbols on
 * the tiles of a slot whose reels fall line by line, then shows all win lines together and each
 * in turn, WinLineTime apiece, playing their symbols' animations, until the next spin clears them.
 * It raises the wild sound while the spin's wilds play.
 */
using System;
using System.Collections;
using UnityEngine;

public class WinLine : MonoBehaviour
{
    private static WinLine _instance;

    public static WinLine Instance { get { return _instance; } }

    public static event StopAnimationEventHandler StopAnimationEvent;

    [Range(0.5f, 5f)]
    public float WinLineTime = 1.5f;

    /// <summary>
    /// The picture of each of the slot's lines, by line number from 1.
    /// </summary>
    public GameObject[] Lines = new GameObject[0];

    private Tile[,] _tiles;
    private Coroutine _drawRoutine;

    private void Awake()
    {
        _instance = this;
    }

    private void OnEnable()
    {
        SlotsEngine.SpinEvent += Clear;
    }

    private void OnDisable()
    {
        SlotsEngine.SpinEvent -= Clear;
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// <param name="tiles">The visible tiles by [row, reel].</param>
    public void Draw(Tile[,] tiles, MoveType moveType)
    {
        Clear();
        _tiles = tiles;

        if (moveType == MoveType.OneLineFall)
            SetServerSymbols();

        if (Array.IndexOf(SlotElements.Instance.WildsAnimations, true) >= 0)
            WildEvents.PlayWildSound(true);

        if (SlotElements.Instance.winLines.Count > 0)
            _drawRoutine = StartCoroutine(DrawLines());
    }

    private void SetServerSymbols()
    {
        Element[,] elements = SlotElements.Instance.elements;

        for (int row = 0; row < _tiles.GetLength(0); row++)
        {
            for (int reel = 0; reel < _tiles.GetLength(1); reel++)
            {
                Element element = elements[row, reel];
                if (element == null)
                    continue;

                _tiles[row, reel].SetCurrentSymbol(element.ElementId);
                if (element.Animated)
                    _tiles[row, reel].PlayAnimation(true, true);
            }
        }
    }

    private IEnumerator DrawLines()
    {
        int count = SlotElements.Instance.winLines.Count;

        for (int i = 0; i < count; i++)
            ShowLine(i, true);
        yield return new WaitForSeconds(WinLineTime);
        for (int i = 0; i < count; i++)
            ShowLine(i, false);

        while (true)
        {
            for (int i = 0; i < count; i++)
            {
                ShowLine(i, true);
                yield return new WaitForSeconds(WinLineTime);
                ShowLine(i, false);
            }
        }
    }

    private void ShowLine(int index, bool isShow)
    {
        SlotElements results = SlotElements.Instance;
        int[] rows = results.winLines[index];
        int[] counted = results.WinElementsCountInLine[index];

        for (int reel = 0; reel < rows.Length && reel < counted.Length; reel++)
        {
            if (counted[reel] == 0)
                continue;
            if (isShow)
                _tiles[rows[reel], reel].PlayAnimation(true, false);
            else
                _tiles[rows[reel], reel].StopAnimation();
        }

        int number = results.WinLinesNumber[index];
        if (number >= 1 && number <= Lines.Length)
            Lines[number - 1].SetActive(isShow);
    }

    /// <summary>
    /// Hides the lines and stops every tile's and wild's animation.
    /// </summary>
    private void Clear()
    {
        if (_drawRoutine != null)
        {
            StopCoroutine(_drawRoutine);
            _drawRoutine = null;
        }

        for (int i = 0; i < Lines.Length; i++)
            Lines[i].SetActive(false);

        if (StopAnimationEvent != null)
            StopAnimationEvent();

        WildEvents.PlayWildSound(false);
    }
}
