/*
 * Drives a header strip that rotates through offer banners, shows a countdown for the offer on
 * screen, and on desktop also wires the like, games and gift buttons. OnEnable subscribes to the
 * ad-data and timer events and calls SetOffer, which restarts the SetOfferData coroutine. That
 * coroutine downloads each banner once through GetOfferTexture, caches it in _offers keyed by
 * popup name, and flips the image with a rotation tween every seven seconds. The rotation loop,
 * the timer event and the offer button all share _popupName and _timers, so a click opens
 * whichever offer is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class HeaderAdds : MonoBehaviour
{
    public bool IsMobile;
    public RawImage OfferImg;
    public Button OfferBtn;
    public Text OfferTimer;
    public UIButton LikeBtn;
    public Button BuyGamesBtn;
    public Button GetGiftBtn;
    public Animation GiftAnim;
    /// <summary>
    /// Popup of the banner currently shown; the offer button reads it to choose what to open, and
    /// SetOfferTimer reads it to choose which countdown to print.
    /// </summary>
    private PopupName _popupName;
    /// <summary>
    /// Index into AddsData.Instance.OfferAddsPopups; GetOfferTexture uses the same index into
    /// OfferAddsUrls, so the two arrays are read in parallel.
    /// </summary>
    private int _offerIndex;
    private RectTransform _offerRect;
    private Coroutine _setOfferDataCoroutine;

    /// <summary>
    /// Downloaded banner textures keyed by popup, so each banner is fetched only once per rotation
    /// run.
    /// </summary>
    private Dictionary<PopupName, Texture2D> _offers;
    /// <summary>
    /// Seconds left per popup, replaced as a whole by each SocketController.UpdateTimers event.
    /// </summary>
    private Dictionary<PopupName, int> _timers; 

    private void Awake()
    {
        _offers = new Dictionary<PopupName, Texture2D>();
        _timers = new Dictionary<PopupName, int>();
        _offerRect = OfferImg.rectTransform;
        OfferBtn.onClick.AddListener(() =>
                                         {
                                             NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.OfferClick);
                                             // Until the first texture is cached, _popupName still
                                             // holds its default value, so the click only sends
                                             // analytics.
                                             if (_offers.Count > 0)
                                             {
                                                 PopupsController.Instance.ShowPopup(_popupName, null);
                                             }
                                         });
        if(!IsMobile)
        {
            LikeBtn.onPointerDown.AddListener(
                () =>
                    {
                        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.LikeClick);
                        BrowserController.OpenUrlInNewWindow("https://www.facebook.com/ExampleStudioPage/");
                    });
            BuyGamesBtn.onClick.AddListener(
                () =>
                    {
                        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.OpenGamesClick);
                        PopupsController.Instance.ShowPopup(PopupName.StandardOffer, () => StandardOfferPopup.Instance.ShowGames());
                    });
            GetGiftBtn.onClick.AddListener(
                () =>
                    {
                        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.GiftClick);
                        PopupsController.Instance.ShowPopup(PopupName.LowMoneyLevelShare, null);
                    });
        }
        
    }

    private void OnEnable()
    {
        NetworkConnection.GetAddsData += SetOffer;
        SocketController.UpdateTimers += SetTimers;
        // The gift countdown loop only runs on desktop, where the gift button is wired.
        if(!IsMobile) StartCoroutine(CheckTimeToGift());
        // Also called directly, so ad data that arrived before this subscription is still shown.
        SetOffer();
    }

    private void OnDisable()
    {
        NetworkConnection.GetAddsData -= SetOffer;
        SocketController.UpdateTimers -= SetTimers;
    }

    private void SetTimers(Dictionary<PopupName, int> timers)
    {
        _timers = timers;
        SetOfferTimer();
    }

    /// <summary>
    /// While AddsData.Instance.GiftTime is positive, counts it down by one each second with the
    /// gift button locked and its animation off. At zero it re-enables both, then rechecks every
    /// second, so a GiftTime set later locks the button again.
    /// </summary>
    private IEnumerator CheckTimeToGift()
    {
        while (true)
        {
            if (AddsData.Instance.GiftTime > 0)
            {
                GetGiftBtn.interactable = false;
                GiftAnim.enabled = false;
            }
            while (AddsData.Instance.GiftTime > 0)
            {
                yield return new WaitForSeconds(1);
                AddsData.Instance.GiftTime--;
            }
            GiftAnim.enabled = true;
            GetGiftBtn.interactable = true;
            yield return new WaitForSeconds(1);
        }
    }

    private void SetOffer()
    {
        // A restart mid-rotation clears the cache and the index, so the new popup list is read
        // from its start.
        if (_setOfferDataCoroutine != null)
        {
            StopCoroutine(_setOfferDataCoroutine);
            _offers.Clear();
            _offerIndex = 0;
        }
        _setOfferDataCoroutine = StartCoroutine(SetOfferData());
    }

    private IEnumerator SetOfferData()
    {
        // With no popups the coroutine ends and the banner keeps whatever texture it already had.
        if (AddsData.Instance.OfferAddsPopups == null || AddsData.Instance.OfferAddsPopups.Length == 0) yield break;
        while (true)
        {
            if (!_offers.ContainsKey(AddsData.Instance.OfferAddsPopups[_offerIndex]))
            {
                yield return StartCoroutine(GetOfferTexture());
            }
            // Turns the image edge-on at 90 degrees, swaps texture and popup while it is hidden,
            // then turns it back to 0 over another quarter second.
            yield return _offerRect.DOLocalRotate(Vector3.up*90, 0.25f).WaitForCompletion();
            OfferImg.texture = _offers[AddsData.Instance.OfferAddsPopups[_offerIndex]];
            _popupName = AddsData.Instance.OfferAddsPopups[_offerIndex];
            // Cleared first because SetOfferTimer returns early for a popup with no timer entry,
            // which would otherwise leave the previous countdown showing.
            OfferTimer.text = string.Empty;
            SetOfferTimer();
            yield return _offerRect.DOLocalRotate(Vector3.up*0, 0.25f).WaitForCompletion();
            // A single offer is shown once and never flipped again.
            if (AddsData.Instance.OfferAddsPopups.Length == 1) yield break;
            yield return new WaitForSeconds(7.0f);
            _offerIndex++;
            if (_offerIndex >= AddsData.Instance.OfferAddsPopups.Length)
            {
                _offerIndex = 0;
            }
        }
    }

    private void SetOfferTimer()
    {
        if(!_timers.ContainsKey(_popupName)) return;
        // Prints the span as clock time by building a DateTime from its ticks. HH wraps at 24
        // hours, so days are printed separately: for example, 93784 seconds gives "1 Day" above
        // "02:03:04".
        var timeLeft = TimeSpan.FromSeconds(_timers[_popupName]);
        if(timeLeft.Days > 0)
        OfferTimer.text = string.Format("{1} {2}\n{0:HH:mm:ss}", new DateTime(timeLeft.Ticks), timeLeft.Days, timeLeft.Days > 1 ? "Days" : "Day");
        else OfferTimer.text = string.Format(@"{0:HH:mm:ss}", new DateTime(timeLeft.Ticks));
    }

    private IEnumerator GetOfferTexture()
    {
        using (var www = new WWW(AddsData.Instance.OfferAddsUrls[_offerIndex]))
        {
            yield return www;
            // Adds or overwrites, so a repeated download for the same popup replaces the cached
            // texture instead of throwing on a duplicate key.
            if (!_offers.ContainsKey(AddsData.Instance.OfferAddsPopups[_offerIndex]))
            {
                _offers.Add(AddsData.Instance.OfferAddsPopups[_offerIndex], www.texture);
            }
            else
            {
                _offers[AddsData.Instance.OfferAddsPopups[_offerIndex]] = www.texture;
            }
        }
    }
}
