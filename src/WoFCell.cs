/*
 * One cell of the wheel, whose coin value starts at the integer value of its WoFCellType. It
 * listens to WoFController's static events while enabled. On a change event, the cell of the
 * landed type goes bankrupt and every other live cell triples its coins. The reset event restores
 * the base value and hides the bankrupt overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WoFCell : MonoBehaviour
{
    public WoFCellType Type;
    public Text Coins;
    public int DefaultCoins;

    private Image _cellImg;
    private int _currentCoins;
    private bool _isBankrupt;

	private void Awake()
	{
        _cellImg = GetComponent<Image>();
        _currentCoins = (int)Type;

        ResetData();
	}

    private void OnEnable()
    {
        WoFController.ChangeCellData += SetData;
        WoFController.ResetCellData += ResetData;
    }

    private void OnDisable()
    {
        WoFController.ChangeCellData -= SetData;
        WoFController.ResetCellData -= ResetData;
    }

    /// <summary>
    /// Bankrupt cells ignore further changes. From Step 4 on, the _1000 cell only shows "Jackpot".
    /// Example: a base-100 cell that is not hit twice shows 300, then 900.
    /// </summary>
    public void SetData(WoFCellType type)
    {
        if (_isBankrupt) { return; }

        if(Type == WoFCellType._1000 && AlveMex.Models.WoFModel.Instance.Step >= 4)
        {
            Coins.text = "Jackpot";
            return;
        }

        if (Type == type)
        {
            SetBanckrupt();
        }
        else
        {
            MultiplyCoins();
        }
    }

    private void MultiplyCoins()
    {
        _currentCoins *= 3;

        Coins.text = _currentCoins.ToString();
    }

    public void SetBanckrupt()
    {
        _currentCoins = 0;
        _isBankrupt = true;

        _cellImg.enabled = true;
        // Fades the overlay image's alpha from 0 to 1 over half a second with DOTween.
        _cellImg.DOColor(new Color(_cellImg.color.r, _cellImg.color.g, _cellImg.color.b, 1f), 0.5f);
    }

    public void ResetData()
    {
        Coins.text = ((int)Type).ToString();
        // The overlay becomes transparent and disabled again, so the next SetBanckrupt fades it in
        // from zero.
        _cellImg.color = new Color(_cellImg.color.r, _cellImg.color.g, _cellImg.color.b, 0f);
        _cellImg.enabled = false;
        _currentCoins = (int)Type;

        _isBankrupt = false;
    }
}
