/*
 * Level tooltip that also fills, on hover, the experience gained in this level (ExpCurr − ExpMin),
 * the experience still needed (ExpMax − ExpCurr) and the level-up reward, each with thousands
 * grouping as in "12,345".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TooltipLevel : Tooltip
{
    public Text ExpCurrent;
    public Text ExpToLevel;
    public Text Revard;
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        ExpCurrent.text = (MenuModel.Instance.ExpCurr - MenuModel.Instance.ExpMin).ToString("#,##0");
        ExpToLevel.text = (MenuModel.Instance.ExpMax - MenuModel.Instance.ExpCurr).ToString("#,##0");
        Revard.text = "$" + MenuModel.Instance.LevelUpBonus.ToString("#,##0");
    }


}
