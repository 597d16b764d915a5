/*
 * Shows one slot game's icon in the lobby. SetInfo binds a GameName; the icon then becomes either
 * a disabled coming-soon tile or a normal tile that is checked against the opened slots, signed up
 * for jackpot updates and given a cycling type badge. Clicking an unlocked icon stores the game id
 * and loads its asset, while clicking the lock panel opens the offer to buy that game. Every
 * NetworkConnection.UpdateData event rechecks the lock state, and OnDestroy releases the jackpot
 * subscription taken in SetInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Icon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image IconType;
    [Header("Jackpot")]
    public GameObject JackpotPanel;
    public Text JackpotCounter;
    public AudioSource OnHoverSound;
    [Header("Lock Panel")]
    public GameObject LockPanel;
    [Header("Icon Textures")]
    public Sprite BonusGameImg;
    public Sprite FeaturesGameImg;
    public Sprite NewGameImg;

    /// <summary>
    /// Stays None until SetInfo runs; MobileIcon checks for None to skip work on unbound icons.
    /// </summary>
    protected GameName _iconGameName = GameName.None;
    protected Button _iconBtn;
    protected Image _iconImage;
    protected bool _isLocked;
    /// <summary>
    /// Badge types still to show; ChangeIconType rotates them from front to back.
    /// </summary>
    private Queue<GameType> _typesQueue;

    protected virtual void Awake()
    {
        _iconImage = GetComponent<Image>();
        _iconBtn = _iconImage.GetComponent<Button>();
        _typesQueue = new Queue<GameType>();
        _iconBtn.onClick.AddListener(
            () =>
                {
                    SlotData.Instance.GameId = (int) _iconGameName;
                    SlotInstantiate.Instance.LoadAsset(_iconGameName);
            });
        LockPanel.GetComponent<Button>().onClick.AddListener(() =>
           {
               NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.OpenOneGame);
               MenuModel.Instance.BuyGame = _iconGameName;
               PopupsController.Instance.ShowPopup(PopupName.OpenGameOffer, null);
           });
        // Subscribed in Awake and removed only in OnDestroy, so lock updates also reach icons
        // whose object is inactive.
        NetworkConnection.UpdateData += CheckIconLock;
    }

    protected virtual void OnEnable()
    {
        _iconImage = GetComponent<Image>();
        CheckIconLock();
        // Restarts the badge cycle from whatever the queue holds now; it exits at once if SetType
        // has not filled the queue yet.
        StartCoroutine(ChangeIconType());
    }

    void OnDisable()
    {
        _iconImage = null;
    }

    private void OnDestroy()
    {
        NetworkConnection.UpdateData -= CheckIconLock;
        JackpotSignOut();
    }

    public virtual bool SetInfo(GameName name)
    {
        _iconGameName = name;
        // A coming-soon slot gets the alternate icon, loses its lock panel for good and stays
        // non-interactive; returning false tells overrides to skip the rest of their setup.
        if(IsComingSoon())
        {
            _iconImage.sprite = ResourcesHolder.GetCurrentIcon(_iconGameName, true);
            Destroy(LockPanel.gameObject);
            _iconBtn.interactable = false;
            _isLocked = false;
            return false;
        }
        CheckIconLock();
        JackpotSignIn();
        SetType();
        return true;
    }

    protected bool IsComingSoon()
    {
        return Array.Exists(MenuModel.Instance.ComingSoonSlots, slot => slot == _iconGameName);
    }

    protected virtual void CheckIconLock()
    {
        _isLocked = !MenuModel.Instance.OpenedSlots.Contains(_iconGameName);
        if(LockPanel) LockPanel.SetActive(_isLocked);
        _iconBtn.interactable = !_isLocked;
    }

    private void SetType()
    {
        foreach (var key in MenuModel.Instance.SlotsTypes.Keys)
        {
            // A game listed under several types enqueues each of them; for example, New plus Bonus
            // gives a two-badge cycle.
            if (Array.Exists(MenuModel.Instance.SlotsTypes[key], p => p == _iconGameName))
            {
                _typesQueue.Enqueue(key);
            }
        }
        StartCoroutine(ChangeIconType());
    } 

    /// <summary>
    /// Shows the front type for ten seconds, then moves it to the back. With one type, the dequeue
    /// empties the queue and the loop ends with that badge still visible. With New and Bonus, the
    /// badge alternates every ten seconds without end.
    /// </summary>
    private IEnumerator ChangeIconType()
    {
        if(_typesQueue.Count == 0) yield break;
        IconType.gameObject.SetActive(true);
        while (true)
        {
            var type = _typesQueue.Peek();
            IconType.sprite = GetTypeSprite(type);

            yield return new WaitForSeconds(10.0f);

            _typesQueue.Dequeue();
            if(_typesQueue.Count == 0) yield break;
            _typesQueue.Enqueue(type);
        }
    }

    private Sprite GetTypeSprite(GameType type)
    {
        switch (type)
        {
            case GameType.New:
                return NewGameImg;
            case GameType.Feature:
                return FeaturesGameImg;
            case GameType.Bonus:
                return BonusGameImg;
            default:
                return null;
        }
    }

    private void JackpotSignIn()
    {
        // SlotsWithJackpot holds numeric ids, so the enum is cast to int before comparing.
        if(Array.Exists(MenuModel.Instance.SlotsWithJackpot, n => n == (int) _iconGameName))
        {
            SocketController.UpdateJackpots += SetJackpot;
            JackpotPanel.SetActive(true);
        }
    }

    private void JackpotSignOut()
    {
        // Uses the same test as JackpotSignIn, so the handler is removed only for games that added
        // it.
        if (Array.Exists(MenuModel.Instance.SlotsWithJackpot, n => n == (int) _iconGameName))
        {
            SocketController.UpdateJackpots -= SetJackpot;
            JackpotPanel.SetActive(false);
        }
    }

    private void SetJackpot(Dictionary<GameName, int> jackpots)
    {
        if(jackpots.ContainsKey(_iconGameName) && JackpotCounter)
        {
            // Formats with group separators, then replaces commas with spaces; for example,
            // 1234567 becomes "1 234 567$" where the group separator is a comma.
            JackpotCounter.text = string.Format("{0}$", jackpots[_iconGameName].ToString("#,##0").Replace(',', ' '));
        }
    }

    /// <summary>
    /// Empty hover hooks for subclasses to override.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }
}
