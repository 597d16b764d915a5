/*
 * The player's state: NetworkConnection fills it from the server's answers and every view reads
 * it. The music and sound switches are the player's settings, kept in PlayerPrefs; a change of
 * the music switch is announced through ChangeMusicVolume so that each Music source follows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuModel
{
    private const string _musicKey = "IsMusicOn";
    private const string _soundKey = "IsSoundOn";

    private static readonly MenuModel _instance = new MenuModel();

    public static MenuModel Instance { get { return _instance; } }

    public static event ChangeMusicVolumeEventHandler ChangeMusicVolume;

    private bool _isMusicOn = true;
    private bool _isSoundOn = true;

    // Session
    public string SessionId;
    public bool IsNetworkConnect;
    public bool IsFacebookConnect;
    public bool IsBanned;
    public bool DebugMode;
    public AnalyticAction[] SendAnaliticsAction;

    // Player
    public int Balance;
    public string Level;
    public int ExpMin;
    public int ExpCurr;
    public int ExpMax;
    public bool IsLevelUp;
    public int LevelUpBonus;
    /// <summary>
    /// The level-up bonus as the server sent it before the last level up: the LevelUp popup
    /// credits this one.
    /// </summary>
    public string LevelUpBonusPrev;
    public bool IsVipX2;

    // Rewards
    public int CouponCoins;
    public int RegistrationCoins;
    public int WelcomeBackCoins;
    public int NoMoreMoneyMobileAdsReward;
    public int MobileFacebookLoginReward;
    public MobileAdsName[] MobileAdsPriority;

    // Daily bonus
    public int DailyBonus;
    public int DailyBonusStep;
    public int DailyBonusTime;

    // Slots
    public GameName[] SlotsOrder;
    public int[] SlotsWithJackpot;
    public List<GameName> OpenedSlots = new List<GameName>();
    /// <summary>
    /// The game the last spin opened, 0 when it opened none.
    /// </summary>
    public int OpenedSlotIndex;
    public GameName[] ComingSoonSlots;
    public Dictionary<GameType, GameName[]> SlotsTypes = new Dictionary<GameType, GameName[]>();
    /// <summary>
    /// The level each game opens at, keyed by the game's number as text.
    /// </summary>
    public Dictionary<string, int> SlotsLevels = new Dictionary<string, int>();
    /// <summary>
    /// The locked game whose offer the player opened last; an offer bought from there opens it.
    /// </summary>
    public GameName BuyGame = GameName.None;

    // Store and popups
    public Dictionary<OfferName, ProductItem[]> Products = new Dictionary<OfferName, ProductItem[]>();
    public bool IsSale;
    public int[] StartPopups;
    public string PopupsManifestUrl;
    public Dictionary<PopupName, string> PopupsAddress = new Dictionary<PopupName, string>();
    public Dictionary<LeaderboardTabs, LeaderboardItem[]> Leaderboard = new Dictionary<LeaderboardTabs, LeaderboardItem[]>();

    public bool IsMusicOn
    {
        get { return _isMusicOn; }
        set
        {
            _isMusicOn = value;
            PlayerPrefs.SetInt(_musicKey, value ? 1 : 0);

            if (ChangeMusicVolume != null)
                ChangeMusicVolume(value);
        }
    }

    public bool IsSoundOn
    {
        get { return _isSoundOn; }
        set
        {
            _isSoundOn = value;
            PlayerPrefs.SetInt(_soundKey, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Reads the saved music and sound settings (both on the first time) and applies the music one.
    /// </summary>
    public void CheckSound()
    {
        _isSoundOn = PlayerPrefs.GetInt(_soundKey, 1) == 1;
        IsMusicOn = PlayerPrefs.GetInt(_musicKey, 1) == 1;
    }
}
