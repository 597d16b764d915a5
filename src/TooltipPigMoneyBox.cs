/*
 * On hover, shows the first PigMoneyBox product's Quantity, parsed from text to int and formatted
 * with thousands grouping.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TooltipPigMoneyBox : Tooltip
{
    public Text Coins;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        Coins.text = int.Parse(MenuModel.Instance.Products[OfferName.PigMoneyBox][0].Quantity).ToString("#,##0");
    }
}
