/*
 * One symbol cell of a reel: the symbol's and background's images from ResourcesHolder, the
 * symbol's id, and its win animation. A tile stops its animation when WinLine clears the lines;
 * a copy flown away by a slot (its perks) signs out from that.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    public Image SymbolImage;
    public Image BackgroundImage;

    [HideInInspector]
    public RectTransform _rectTransform;

    private int _id;
    private Animator _animator;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _animator = GetComponent<Animator>();
        WinLine.StopAnimationEvent += StopAnimation;
    }

    private void OnDestroy()
    {
        SignOut();
    }

    public void SetTileName(string tileName)
    {
        name = tileName;
    }

    public void InitTile(int symbolId)
    {
        SetCurrentSymbol(symbolId);
        SetBackground();
    }

    /// <summary>
    /// Moves the tile to a place of its reel and shows a symbol on it: the given one, or a random
    /// one of the slot's symbols when none is given.
    /// </summary>
    public Tile SetIndexAndReturnTile(int siblingIndex, int symbolId = -1)
    {
        StopAnimation();
        SetSiblingIndex(siblingIndex);

        if (symbolId < 0)
            SymbolImage.sprite = ResourcesHolder.GetRandomSymbol(id => _id = id);
        else
            SetCurrentSymbol(symbolId);

        return this;
    }

    public void SetHeight(float height)
    {
        _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, height);
    }

    public void SetSiblingIndex(int index)
    {
        transform.SetSiblingIndex(index);
    }

    public void SetCurrentSymbol(int symbolId)
    {
        _id = symbolId;
        SymbolImage.sprite = ResourcesHolder.GetCurrentSymbol(symbolId);
    }

    /// <summary>
    /// Shows the background the slot has for this symbol, or none when the slot has none.
    /// </summary>
    public void SetBackground()
    {
        Sprite background = ResourcesHolder.GetCurrentBackground(_id);
        BackgroundImage.sprite = background;
        BackgroundImage.gameObject.SetActive(background != null);
    }

    public int GetId()
    {
        return _id;
    }

    public Tile SetTileParent(Transform parent, string tileName)
    {
        transform.SetParent(parent, false);
        name = tileName;
        return this;
    }

    public void SignOut()
    {
        WinLine.StopAnimationEvent -= StopAnimation;
    }

    public void PlayAnimation(bool isPlay, bool isLoop)
    {
        _animator.SetBool("Loop", isLoop);
        _animator.SetBool("Play", isPlay);
    }

    public void StopAnimation()
    {
        PlayAnimation(false, false);
    }
}
