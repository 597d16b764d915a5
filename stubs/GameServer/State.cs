// Stand-in for the game server's records: what the server stand-in keeps per player, per gift, per
// payment and per received request (tests read these through GameServer.Server).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public class Player
    {
        public string UserId;
        public string Name;
        public int Balance;
        public int Level = 1;
        public int Experience;
        public bool Banned;
        public DateTime Created, LastSeen;

        public int DailyStep;
        public DateTime DailyNext, DailyLast;

        public int WheelCount = 1;
        public DateTime WheelNext;
        public WheelGame Wheel;

        public HashSet<int> BoughtSlots = new HashSet<int>();
        public List<string> Friends = new List<string>();
        public Dictionary<string, DateTime> GiftSentAt = new Dictionary<string, DateTime>();
        public DateTime ShareGiftNext;

        public Dictionary<int, FreeSpinRun> FreeSpins = new Dictionary<int, FreeSpinRun>();
        public Dictionary<int, PerkState[]> Perks = new Dictionary<int, PerkState[]>();
        public BonusRound Bonus;
        public int LastWin;
        public int Spins;
        public int PiggyBank;
        public DateTime VipX2Until;
        public bool VipX2Sent;

        public Dictionary<int, DateTime> OfferEnds = new Dictionary<int, DateTime>();
        public List<int> PendingPopups = new List<int>();
        public HashSet<string> UsedCoupons = new HashSet<string>();
        public bool FacebookRewarded;
        public string PushId;

        public long DayExp, WeekExp, MonthExp;
        public string DayKey, WeekKey, MonthKey;
    }

    public class FreeSpinRun
    {
        public int Left;
        public int Bet;
        public int Won;
        public bool FromGift;
    }

    public class PerkState
    {
        public int Count;
        public int Money;
    }

    public class BonusRound
    {
        public int Game;
        public int Bet;
        public int Step;
        public int Total;
    }

    public class WheelGame
    {
        public int Step;
        public int TotalWin;
        public bool Finished;
        public HashSet<int> Bankrupt = new HashSet<int>();
    }

    public class Gift
    {
        public string GiftId;
        public string SenderId;
        public int Type;
    }

    public class Preorder
    {
        public int RequestId;
        public string ProductId;
        public string SlotId;
        public Player Buyer;
        public bool Paid;
    }

    public class ReceivedRequest
    {
        public string Action;
        public string Json;
        public JsonData Data;
        public bool Encrypted;
        public int Status;
        public DateTime Time;
    }
}
