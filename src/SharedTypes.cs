/*
 * Gathers definitions shared across the game: result and analytics codes, event delegate
 * signatures, and enums for wheel cells, reel motion, games, popups, offers, sharing,
 * leaderboards, platforms and ads. A payment interface and some ad SDK enums are also declared
 * here. Many enums carry explicit numbers, so their values are stable identifiers rather than
 * positions. Code that casts between them or stores them must keep these numbers unchanged.
 */
using System.Collections.Generic;

public enum Actions
{
	LOSE = -1,
	NONE = 0,
	/// <summary>
	/// WIN implicitly takes 1, so FREESPIN to JACKPOT are 2 to 6, and LOSE is the only negative
	/// value.
	/// </summary>
	WIN,
	FREESPIN,
	BONUS,
	BIGWIN,
	LASTWIN,
	JACKPOT
}

public enum AnalyticAction
{
	VipClick = 1,
	BuyCoinsClick = 2,
	PigClick = 3,
	FreeCoinsClick = 4,
	LikeClick = 5,
	OpenGamesClick = 6,
	GiftClick = 7,
	OfferClick = 8,
	ChangeIconPage = 9,
	IconsLeftArrowClick = 10,
	IconsRightArrowClick = 11,
	WoFBuyClick = 12,
	InviteFriendsClick = 13,
	ShowGifts = 14,
    OpenOneGame = 15,

	/// <summary>
	/// Values 16 to 19 and 27 to 99 are unassigned, so a new member needs an explicit number that
	/// avoids clashing with existing ones.
	/// </summary>
	ShowFriends = 20,

	MobileAdsReady = 21,
	MobileAdsNotReady = 22,
    
	ClickAndroidMarketShowPopup = 23,
	ClickIOSMarketShowPopup = 24,

    DownloadAndroid = 25,
    DownloadIOS = 26,

    ExitSlot = 100,
    
    NoInternetConnection = 200
}

public interface IConstructor
{
	UnityEngine.GameObject CretePrefab();
	UnityEngine.GameObject CretePrefab(string name);
}

public delegate void ChangeMusicVolumeEventHandler(bool isOn);
public delegate void ChageDataHandler(WoFCellType coins);
public delegate void PlayWildSoundHandler(bool isPlay);
public delegate void ResetBonusItemsHandler();
public delegate void SetResultsHandler(int itemId);
public delegate void ItemClickedeHandler(int itemId);
/// <summary>
/// Because this delegate returns a value, a multicast invocation yields only the last subscriber's
/// result.
/// </summary>
public delegate int GetItemIdHandler(BonusItem item);
public delegate void ItemsInteractableHandler(bool state);
public delegate void UpdateTimersHandler(Dictionary<PopupName, int> timers);
public delegate void NewPopupTimerHandler(PopupName name);
public delegate void X2TimeHandler(int time);
public delegate void JackpotHandler(Dictionary<GameName, int> jackpots);
public delegate void JackpotWinnerHandler(int jackpot, string name, int gameId, string userId);
public delegate void SenderGiftHandler(string name, UnityEngine.Texture avatar);
public delegate void ChangeFriendGiftStatusHandler();
public delegate void CollectGiftHandler();
public delegate void CollectGiftInProgressHandler();
public delegate void FacebookGiftsHandler(int count);
public delegate void GiftTimerHandler();
public delegate void UpdateFriendHandler(string id);
public delegate void StopAnimationEventHandler();
public delegate void RequestStatusHandler(NetworkConnection.RequestStatus requestStatus);
public delegate void UpdateDataHandler();
public delegate void ResetDataHandler();
public delegate void SpinEventHandler();
public delegate void GetTextureHandler(UnityEngine.Texture texture, int gameId, int gameType);

public enum WoFCellType
{
	/// <summary>
	/// Each value equals the number in its name, so a cast gives it directly, e.g.
	/// (int)WoFCellType._250 is 250.
	/// </summary>
	_50 = 50,
	_75 = 75,
	_100 = 100,
	_150 = 150,
	_250 = 250,
	_1000 = 1000
}

public enum MoveType
{
	Default = 0,

	/// <summary>
	/// Members after Default count up implicitly: OneLineFall is 1, DefaultWithAcceleration 2,
	/// BlocksFall 3.
	/// </summary>
	OneLineFall,

	DefaultWithAcceleration,

	BlocksFall,
}

public enum GameName
{
	None = -1,
	Knights = 1,
	Cats = 2,
	Pirates = 3,
	FrozenQueen = 4,
	NightRiders = 5,
	Malibu = 6,
	Rapunzel = 7,
	Maya = 8,
	Dragons = 9,
	Farm = 10,
	WildWest = 11,
	Vampires = 12,
	Disco80s = 13,
	Sakura = 14,
	Elves = 15,
	Chicago = 16,
	Aquarium = 17,
	ChocolateFactory = 18,
	FunnyPets = 19,
	CreepyHalloween = 20,
	/// <summary>
	/// Slot themes use 1 to 20, while WheelOfFortune and ComingSoon sit in separate hundreds
	/// ranges, and None is -1.
	/// </summary>
	WheelOfFortune = 201,
	ComingSoon = 301
}

public enum PopupName
{
	None = 0,
	LevelUp = 1,
	OpenGame = 2,
	StandardOffer = 3,
	OneTimeOffer = 4,
	SpecialOffer = 5,
	DailyOffer = 6,
	OpenGameOffer = 7,
	PigMoneyBox = 8,
	DailyBonusStartShare = 9,
	DailyBonusEndShare = 10,
	LowMoneyLevelShare = 11,
	Leaderboard = 12,
	Tutorial = 13,
	VipX2 = 14,
	CouponPrize = 15,
	Gifts = 16,
	RegistrationBonus = 17,
	MiniGame = 18,
	VipBomb = 19,
	HotPrice = 20,
	SlotsUnlocked = 21,
	WelcomeBackBonus = 22,
	WheelOfFortunePopup = 23,
    DownloadMobileVersions = 24,

    /// <summary>
    /// Values do not follow declaration order: Information is 99 yet precedes NoMoreMoney to RateUs
    /// at 51 to 54, and SlotLoading is 101.
    /// </summary>
    Information = 99,

	NoMoreMoney = 51,
	ConnectToFB = 52,
	ContactUs = 53,
	RateUs = 54,

    SlotLoading = 101
}

public enum OfferName
{
	/// <summary>
	/// Numbering differs from PopupName, where StandardOffer is 3, so the two enums cannot be cast
	/// into each other.
	/// </summary>
	StandardOffer = 1,
	StandardGames = 2,

	OneTimeOffer = 3,
	SpecialOffer = 4,
	DailyOffer = 5,
	OpenGameOffer = 6,

	PigMoneyBox = 7,
	WheelOfForune = 8,

	VipX2 = 9,
	BigWinDouble = 10,
	VipBomb = 11,
	HotPrice = 12,
    PigX2 = 13
}

public enum GameType
{
	New = 1,
	Feature = 2,
	Default = 3,
	ComingSoon = 4,
	Bonus = 5
}

public enum FacebookGiftType
{
    BonusCoins = 1,
    BonusSpins = 2
}

public enum FBShareType
{
	BigWin = 1,
	LevelUp = 2,
	DailyBonusStart = 3,
	DailyBonusEnd = 4,
	LowMoneyLevel = 5,
	WheelOfFortune = 6,
	WheelOfFortuneJackpot = 7,
	Coupon = 8,
	MiniGame = 9,
	FreeSpins = 10,
	Jackpot = 11,
	Bonus = 12,
	Perks = 13
}

public enum LeaderboardTabs
{
	Day = 1,
	Week = 2,
	Month = 3,
	Top = 4
}

public enum Platform
{
	WebGL = 1,
	Android = 2,
	IOS = 3
}

public enum MobilePlatformLogin
{
    None = -1,
    Facebook = 1,
    Android = 2,
    IOS = 3
}

public enum MobileAdsName
{
	UnityAds = 1,
	AdMob = 2,
	ChartBoost = 3,
	Vungle = 4,
	AdColony = 5
}

public enum MobileAdsReward
{
	BigWin = 1,
	NoMoreMoney = 2
}

public static class GPGSIds
{
	public const string leaderboard_leaderboard = "YOUR_LEADERBOARD_ID";
}

namespace AlveMex.Payment
{
	public interface IPayments
	{
		void Pay(string requestId, string productId);
	}
}

namespace AlveMex.FX
{
    /// <summary>
    /// Distinct from the global MoveType of the same name; referring to this one needs its
    /// namespace.
    /// </summary>
    public enum MoveType
    {
        Pyramid = 1,
        Wawe = 2,
        River = 3
    }
}

namespace ChartboostSDK
{
	public enum CBClickError
	{
		/// <summary>
		/// Members take implicit values 0 to 3, as CBStatusBarBehavior's take 0 to 2.
		/// </summary>
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	}

	public enum CBLevelType
	{
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA = 2,
		CHARACTER_LEVEL = 3,
		OTHER_SEQUENTIAL = 4,
		OTHER_NONSEQUENTIAL = 5
	}

	public enum CBStatusBarBehavior
	{
		Ignore,
		RespectButtons,
		Respect
	}
}
