/*
 * Binds one offer tile to a ProductItem and starts a payment request when the tile is bought.
 * OffersHolder fills it through SetValues, which stores the product id and url that SendPayment
 * later passes to NetworkConnection. Pointer enter and exit on the tile are relayed to BuyBtn, so
 * hovering anywhere on the tile highlights the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OfferItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    public bool SimulateButton;
    public bool IsHasDescription;

    /// <summary>
    /// Count and Price are written only when IsHasDescription is set; otherwise SetValues leaves
    /// them untouched.
    /// </summary>
    [ConditionalHide("IsHasDescription", true)]
    public Text Count;

    [ConditionalHide("IsHasDescription", true)]
    public Text Price;

    public UIButton BuyBtn;
    public AudioClip BuyBtnAudio;

    private string _url;
    private string _id;

    private void Start() {
        BuyBtn.onClick.AddListener(SendPayment);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        BuyBtn.OnPointerEnter(eventData);
    }

    public void OnPointerExit(PointerEventData eventData) {
        BuyBtn.OnPointerExit(eventData);
    }

    /// <summary>
    /// With SimulateButton set, a click anywhere on the tile buys; without it, only BuyBtn's own
    /// listener does.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (SimulateButton) {
            SendPayment();
        }
    }

    /// <summary>
    /// Plays the sound and closes the active popup before requesting the payment id.
    /// </summary>
    private void SendPayment() {
        PopupsAudioController.Instance.PlayMusic(BuyBtnAudio);
        PopupsController.Instance.HideActivePopup(true);
        // The cast turns the BuyGame enum into its numeric value, which is sent as text.
        NetworkConnection.Instance.GetPaymentId(_id, _url, ((int) MenuModel.Instance.BuyGame).ToString());
    }

    public void SetValues(ProductItem item) {
        _url = item.Url;
        _id = item.ProductId;

        if (IsHasDescription) {
            // int.Parse throws on a non-numeric Quantity; "1500000" is shown as "1,500,000".
            Count.text = int.Parse(item.Quantity).ToString("#,##0");
            Price.text = item.Price + "$";
        }
    }
}
