/*
 * Runs the gifts window. One tab shows received gifts and keeps one item view per entry in
 * SocialLoginModel.Gifts; the other lets the player pick coins or spins and send them to the
 * selected friends. Awake builds the views and wires the buttons, Start subscribes to network,
 * Facebook and item events (OnDestroy removes them), and OnEnable resets the panels and adds icons
 * for newly opened slots. When a GiftItem raises its collect event, the window switches to a game
 * picker whose icons load a game and claim the gift.
 */
using System.Collections.Generic;
using System.Linq;
using AlveMex.Models;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using UnityEngine;
using UnityEngine.UI;

public class GiftsHolder : MonoBehaviour 
{
    public GameObject GiftPrefab;
    public GameObject FriendGiftPrefab;
    public Button ShowCollectTab;
    public Button ShowSendTab;
    public GameObject CollectTab;
    public GameObject SendTab;
    public RectTransform GiftsParent;
    public RectTransform FriendsParent;
    public Button SendGiftsBtn;
    public UIToggle SelectAllFriends;
    public GameObject FriendsGiftsPanel;
    public GameObject SelectGiftTypePanel;
    public Button FreeCoinsBtn;
    public Button FreeSpinsBtn;
    public Button CloseBtn;
    [Header("Choose Game")]
    public GameObject MainPanel;
    public GameObject ChooseGamePanel;
    public ScrollRect GamesScroll;
    public Button RightArrow;
    public Button LeftArrow;
    public Button CloseGamePanelBtn;

    /// <summary>
    /// These dictionaries are static, so every instance shares them and each Awake replaces them.
    /// Gift views are keyed by gift id and friend rows by friend id.
    /// </summary>
    private static Dictionary<string, GiftItem> _gifts;
    private static Dictionary<string, GiftFriendItem> _friends;
    private static Dictionary<GameName, GameObject> _openGames; 
    /// <summary>
    /// Set by ChooseGiftType. SendGifts reads it, so a type button must have been pressed before
    /// sending.
    /// </summary>
    private static FacebookGiftType _giftType;

    // Use this for initialization
    void Awake () 
    {
        // The dictionaries must exist before the Init calls below, which add to them.
        _gifts = new Dictionary<string, GiftItem>();
        _friends = new Dictionary<string, GiftFriendItem>();
        _openGames = new Dictionary<GameName, GameObject>();

        FreeCoinsBtn.onClick.AddListener(() => { ChooseGiftType(FacebookGiftType.BonusCoins); });
        FreeSpinsBtn.onClick.AddListener(() => { ChooseGiftType(FacebookGiftType.BonusSpins); });

        CloseBtn.onClick.AddListener(CloseWindow);
        
        ShowCollectTab.onClick.AddListener(ShowCollectGiftTab);
        ShowSendTab.onClick.AddListener(ShowSendGiftsTab);

        SendGiftsBtn.onClick.AddListener(SendGifts);

        SelectAllFriends.onClick.AddListener(ActivateFriends);

        InitSendGifts();
        InitCollectGifts();
        InitOpenGamesButtons();
    }

    private void Start()
    {
        // IsAllSelected runs after each friend toggle and after a send reply, so the select-all
        // toggle follows the rows. ActivateSendBtn re-enables the button that SendGifts disabled.
        GiftFriendItem.ChangeFriendGiftStatus += IsAllSelected;
        NetworkConnection.SendGiftData += IsAllSelected;
        NetworkConnection.SendGiftData += ActivateSendBtn;

        FacebookController.AddFriendEvent += AddFriend;
        FacebookController.DeleteFriendEvent += DeleteFriend;

        NetworkConnection.GetAllGiftData += UpdateGifts;
        NetworkConnection.CollectGiftData += UpdateGifts;

        GiftItem.CollectGiftEvent += CollectFreeSpinsGift;
    }

    private void OnEnable()
    {
        // Each time the window opens, every friend is selected again, the game picker is hidden
        // and the send tab goes back to the coins-or-spins choice.
        SelectAllFriends.isOn = true;
        ActivateFriends();
        MainPanel.SetActive(true);
        ChooseGamePanel.SetActive(false);

        SelectGiftTypePanel.SetActive(true);
        FriendsGiftsPanel.SetActive(false);

        ShowOpenGames();
    }

    private void OnDestroy()
    {
        GiftFriendItem.ChangeFriendGiftStatus -= IsAllSelected;
        NetworkConnection.SendGiftData -= ActivateSendBtn;
        NetworkConnection.SendGiftData -= IsAllSelected;

        FacebookController.AddFriendEvent -= AddFriend;
        FacebookController.DeleteFriendEvent -= DeleteFriend;

        NetworkConnection.GetAllGiftData -= UpdateGifts;
        NetworkConnection.CollectGiftData -= UpdateGifts;

        GiftItem.CollectGiftEvent -= CollectFreeSpinsGift;
    }

    public void OpenWindow()
    {
        gameObject.SetActive(true);

        // The window opens on the collect tab only when at least one gift is waiting; otherwise it
        // opens on the send tab.
        if (SocialLoginModel.GiftsCount > 0)
        {
            ShowCollectGiftTab();
        }
        else
        {
            ShowSendGiftsTab();
        }
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    private void CloseWindow()
    {
        gameObject.SetActive(false);
    }

    private void ShowCollectGiftTab()
    {
        ShowCollectTab.interactable = false;
        ShowSendTab.interactable = true;

        CollectTab.SetActive(true);
        SendTab.SetActive(false);
    }

    private void ShowSendGiftsTab()
    {
        ShowCollectTab.interactable = true;
        ShowSendTab.interactable = false;

        CollectTab.SetActive(false);
        SendTab.SetActive(true);

        // Switching to the send tab always restarts at the gift-type choice.
        SelectGiftTypePanel.SetActive(true);
        FriendsGiftsPanel.SetActive(false);
    }

    private void InitSendGifts()
    {
        foreach (string user in SocialLoginModel.Friends.Keys)
        {
            Transform friend = Instantiate(FriendGiftPrefab).transform;
            friend.SetParent(FriendsParent, false);
            GiftFriendItem item = friend.GetComponent<GiftFriendItem>();
            item.Init(user);
            // Dictionary.Add throws if this id is already present. AddFriend below has the same
            // rule.
            _friends.Add(user, item);
        }

        SelectAllFriends.isOn = true;
        ActivateFriends();
    }

    private void AddFriend(string id)
    {
        Transform friend = Instantiate(FriendGiftPrefab).transform;
        friend.SetParent(FriendsParent, false);
        GiftFriendItem item = friend.GetComponent<GiftFriendItem>();
        item.Init(id);
        _friends.Add(id, item);
    }

    private void DeleteFriend(string id)
    {
        if (_friends.ContainsKey(id))
        {
            _friends.Remove(id);
        }
    }

    private void ChooseGiftType(FacebookGiftType type)
    {
        _giftType = type;

        SelectGiftTypePanel.SetActive(false);
        FriendsGiftsPanel.SetActive(true);
    }

    private void SendGifts()
    {
        // Only friends that are both Available and Active are included. If none are, nothing is
        // sent and the button stays usable.
        List<string> friends = (from f in _friends where f.Value.Available && f.Value.Active() select f.Key).ToList();
        if (friends.Count > 0)
        {
            // The button stays disabled until NetworkConnection raises SendGiftData, which calls
            // ActivateSendBtn.
            SendGiftsBtn.interactable = false;
            NetworkConnection.Instance.SendGift(_giftType, friends);
        }
    }

    private void ActivateFriends()
    {
        foreach (GiftFriendItem item in _friends.Values)
        {
            // The rows follow the select-all toggle, so turning it off clears every selection.
            item.ActivateItem(SelectAllFriends.isOn);
        }

    }

    private void IsAllSelected()
    {
        // The toggle is on when no available friend is left unselected; unavailable friends are
        // ignored. With no friends the count is 0, so the toggle turns on.
        SelectAllFriends.isOn = (from f in _friends.Values where f.Available && !f.Active() select f).Count() == 0;
    }

    private void ActivateSendBtn()
    {
        SendGiftsBtn.interactable = true;
    }

    private void InitCollectGifts()
    {
        foreach (SocialLoginModel.FacebookGift gift in SocialLoginModel.Gifts.Values)
        {
            Transform box = Instantiate(GiftPrefab).transform;
            box.SetParent(GiftsParent, false);
            GiftItem item = box.GetComponent<GiftItem>();
            item.Init(gift.GiftType, gift.GiftId, gift.SenderId);
            _gifts.Add(gift.GiftId, item);
        }
    }

    private void UpdateGifts()
    {
        // The first pass adds views for gift ids the model has that are not yet shown. The second
        // pass drops the views and entries whose ids the model no longer holds.
        foreach (SocialLoginModel.FacebookGift gift in SocialLoginModel.Gifts.Values)
        {
            if (!_gifts.ContainsKey(gift.GiftId))
            {
                Transform box = Instantiate(GiftPrefab).transform;
                box.SetParent(GiftsParent, false);
                GiftItem item = box.GetComponent<GiftItem>();
                item.Init(gift.GiftType, gift.GiftId, gift.SenderId);
                _gifts.Add(gift.GiftId, item);
            }
        }

        // The keys are copied first because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        List<string> localGifts = new List<string>(_gifts.Keys);
        foreach (string id in localGifts)
        {
            if (!SocialLoginModel.Gifts.ContainsKey(id))
            {
                Destroy(_gifts[id].gameObject);
                _gifts.Remove(id);
            }
        }
    }

    public void CollectFreeSpinsGift()
    {
        MainPanel.SetActive(false);
        ChooseGamePanel.SetActive(true);
    }

    private void InitOpenGamesButtons()
    {
        // A positive x velocity moves the content right and brings earlier icons into view. The
        // ScrollRect's inertia then slows the motion.
        LeftArrow.onClick.AddListener(() => { GamesScroll.velocity = new Vector2(750, 0); });
        RightArrow.onClick.AddListener(() => { GamesScroll.velocity = new Vector2(-750, 0); });
        // Closing the picker returns to the main panel without collecting the gift.
        CloseGamePanelBtn.onClick.AddListener(() => 
        { 
            MainPanel.SetActive(true);
            ChooseGamePanel.SetActive(false);
        });
    }

    private void ShowOpenGames()
    {
        // Icons are added only for slots not yet in _openGames, so opening the window again adds
        // only newly unlocked games.
        foreach (GameName name in MenuModel.Instance.OpenedSlots)
        {
            if (!_openGames.ContainsKey(name))
            {
                // This per-iteration copy gives each click handler its own game, not a shared loop
                // variable.
                GameName gameId = name;
                GameObject game = new GameObject();
                game.AddComponent<RectTransform>();
                game.AddComponent<Image>().sprite = ResourcesHolder.GetCurrentIcon(name, false);
                game.GetComponent<Image>().preserveAspect = true;
                var onClick = game.AddComponent<UIButton>().onClick;
                onClick.AddListener(() =>
                {
                    // The window hides first. The chosen game is then stored as an int, its
                    // graphics are set and loading starts, and finally the gift whose id is in
                    // GiftItem.SelectedGiftId is claimed for that game.
                    gameObject.SetActive(false);

                    SlotData.Instance.GameId = (int)gameId;
                    SlotInstantiate.Instance.SetGraphics(gameId);
                    SlotInstantiate.Instance.ShowGameLoading();
                    NetworkConnection.Instance.CollectGift(GiftItem.SelectedGiftId, gameId);
                });
                game.transform.SetParent(GamesScroll.content);
                _openGames.Add(name, game);
            }
        }
    }
}
