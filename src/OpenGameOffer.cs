/*
 * Shows the icon of MenuModel's BuyGame each time the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenGameOffer : MonoBehaviour {
    public Image Icon;

    private void OnEnable() {
        Icon.sprite = ResourcesHolder.GetCurrentIcon(MenuModel.Instance.BuyGame);
    }
}
