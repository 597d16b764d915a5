// Stand-in for the game server's rules: one answer per action the client's NetworkConnection sends,
// with the fields its callbacks read, from plain state per player (balance, level and experience,
// daily bonus, wheel of fortune, gifts, friends, opened slots, free spins, bonus rounds, perks,
// jackpots, offers, payments). A request without a known token is answered 101 (lost connection);
// a join whose build_version is below MinBuildVersion 102 (update application); an unknown action
// 100 (do nothing).
//
// Numbers: a new player has StartCoins and level 1; level L starts at 250 * (L - 1) * L experience
// (one experience per coin bet) and pays LevelUpBonus * L on reaching it; bets per line are
// 1, 2, 5, 10, 20, plus 50 (level 3), 100 (level 5), 200 (level 8), 500 (level 12); a spin's total
// bet is bet per line * 20 lines; a win of BigWinFactor times the total bet or more is a big win.
// Daily bonus: steps 1..5, DailyBonusStep * step coins, one step per DailyInterval, missing two
// intervals starts over. Wheel: one free game per WheelInterval; 20 cells, cell i of type
// 50, 75, 100, 150, 250, 1000 (i mod 6); see WheelSpin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        public const int StartCoins = 50000, WelcomeBackCoins = 10000, CouponCoins = 10000;
        public const int NoMoreMoneyCoins = 5000, FacebookLoginCoins = 25000, ShareCoins = 1000;
        public const int GiftCoins = 1000, GiftSpins = 7, LevelUpBonus = 1000, DailyBonusStep = 2000;
        public const int JackpotSeed = 100000, WheelJackpotSeed = 50000, BigWinFactor = 10, BigWinAdsMultiplier = 2;
        public const int StartBetIndex = 2, WheelGame = 201, MiniGameSpins = 50;
        public static readonly TimeSpan DailyInterval = TimeSpan.FromHours(24), WheelInterval = TimeSpan.FromHours(4);
        public static readonly TimeSpan GiftInterval = TimeSpan.FromHours(24), WelcomeBackAfter = TimeSpan.FromDays(3);
        public static readonly TimeSpan VipX2Time = TimeSpan.FromDays(7);

        private enum Act { LOSE = -1, NONE = 0, WIN = 1, FREESPIN = 2, BONUS = 3, BIGWIN = 4, LASTWIN = 5, JACKPOT = 6 }

        private static readonly int[] BaseBets = { 1, 2, 5, 10, 20 };
        private static readonly Dictionary<int, int> BetLevels = new Dictionary<int, int> { { 50, 3 }, { 100, 5 }, { 200, 8 }, { 500, 12 } };
        private static readonly int[] JackpotGames = { 9, 10, 12, 15 };
        private static readonly int[] WheelTypes = { 50, 75, 100, 150, 250, 1000 };
        /// <summary>The analytics actions the join lists (the client sends only these); tests may change it.</summary>
        public int[] AnalyticActions { get; set; } = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 20, 21, 22, 23, 24, 25, 26, 100, 200 };
        /// <summary>Header offers and how long each runs before it starts again (UpdateTimers).</summary>
        private static readonly Dictionary<int, TimeSpan> Offers = new Dictionary<int, TimeSpan>
        {
            { 5, TimeSpan.FromDays(2) }, { 6, TimeSpan.FromDays(1) }, { 20, TimeSpan.FromHours(6) },
        };

        /// <summary>Players by user id (Facebook or device id; a device player signing in with Facebook is kept under both).</summary>
        public Dictionary<string, Player> Players { get; } = new Dictionary<string, Player>();
        /// <summary>Players by session id (the token each join hands out).</summary>
        public Dictionary<string, Player> Sessions { get; } = new Dictionary<string, Player>();
        /// <summary>Unopened gifts by the recipient's user id.</summary>
        public Dictionary<string, List<Gift>> Gifts { get; } = new Dictionary<string, List<Gift>>();
        /// <summary>Jackpots by game id (Dragons, Farm, Vampires, Elves, and 201 the wheel).</summary>
        public Dictionary<int, int> Jackpots { get; } = new Dictionary<int, int>
        {
            { 9, JackpotSeed }, { 10, JackpotSeed }, { 12, JackpotSeed }, { 15, JackpotSeed }, { WheelGame, WheelJackpotSeed },
        };
        public List<Preorder> Preorders { get; } = new List<Preorder>();
        public bool Sale { get; set; }
        /// <summary>The coins a new player starts with.</summary>
        public int NewPlayerCoins { get; set; } = StartCoins;

        private int _ids;

        private Dictionary<string, object> Dispatch(string action, JsonData d)
        {
            int forced = TakeForcedStatus(action);
            if (forced != 0 && forced != 1) return Status(forced);
            if (action == "users.join-to-game") return Join(d);

            string token = Str(d, "token");
            Player p;
            if (token == null || !Sessions.TryGetValue(token, out p))
                // a device may register its push id before it has signed in
                return action == "users.push-notification" ? Ok() : Status(101);
            Refresh(p);
            switch (action)
            {
                case "users.payment-products": return Products(p);
                case "users.get-daily-bonus-data": return DailyData(p, Ok());
                case "users.daily-bonus-get-coins": return CollectDaily(p);
                case "users.all-gifts": return GiftLists(p, Ok());
                case "users.collect-gift": return CollectGift(p, d);
                case "users.send-gift": return SendGift(p, d);
                case "users.get-friends-data": return FriendsData(p);
                case "users.get-adds": return Adds(p);
                case "users.update-data": return UpdateData(p);
                case "users.info-by-slot": return SlotInfo(p, Int(d, "id_slot"));
                case "users.sign_in_game": return Spin(p, d, token);
                case "users.play-bonus-game": return BonusPick(p);
                case "users.mini_game": return Ok("balance", p.Balance, "MiniGame", new Dictionary<string, object>());
                case "users.leader-board": return Leaderboard(p);
                case "users.payment-preorder": return Preorder(p, d);
                case "users.payment-verification": return Verify(p, d);
                case "users.get-sharelink": return ShareLink(Int(d, "type"));
                case "users.share-coins": return ShareReward(p, Int(d, "type"));
                case "users.wof-data": return WheelSpin(p, token);
                case "users.wof-collect": return WheelCollect(p);
                case "users.ads-reward": return AdsReward(p, Int(d, "reward"));
                case "users.push-notification":
                    p.PushId = Str(d, "id");
                    return Ok();
                case "users.push-notification-message": return PushMessage(p, d);
                case "users.feedback":
                case "users.rateus-mark":
                    return Ok();
                default: return Status(100);
            }
        }

        private static Dictionary<string, object> Status(int status)
        {
            return new Dictionary<string, object> { { "status", status } };
        }

        private static Dictionary<string, object> Ok(params object[] pairs)
        {
            var r = Status(1);
            for (int i = 0; i + 1 < pairs.Length; i += 2) r[(string)pairs[i]] = pairs[i + 1];
            return r;
        }

        private int Seconds(DateTime until)
        {
            return Math.Max(0, (int)Math.Ceiling((until - Now).TotalSeconds));
        }

        /// <summary>Timers that ran out while nobody asked: the wheel refills, the daily streak breaks.</summary>
        private void Refresh(Player p)
        {
            if (p.WheelCount <= 0 && Now >= p.WheelNext)
            {
                p.WheelCount = 1;
                p.PendingPopups.Add(23);
            }
            if (p.DailyStep > 0 && Now - p.DailyLast > DailyInterval + DailyInterval) p.DailyStep = 0;
            foreach (var offer in Offers)
                if (!p.OfferEnds.ContainsKey(offer.Key)) p.OfferEnds[offer.Key] = Now + offer.Value;
        }

        #region Levels
        public static int LevelStart(int level) { return 250 * (level - 1) * level; }

        private static List<int> Bets(int level)
        {
            return BaseBets.Concat(BetLevels.Where(b => b.Value <= level).Select(b => b.Key)).ToList();
        }

        private static List<int> OpenedSlots(Player p)
        {
            return SlotConfig.Order.Where(g => !SlotConfig.ComingSoon.Contains(g) && (SlotConfig.Levels[g] <= p.Level || p.BoughtSlots.Contains(g))).ToList();
        }

        private void AddExperience(Player p, int exp)
        {
            string day = Now.ToString("yyyy-MM-dd"), month = Now.ToString("yyyy-MM");
            string week = ISOWeek.GetYear(Now) + "-" + ISOWeek.GetWeekOfYear(Now);
            if (p.DayKey != day) { p.DayKey = day; p.DayExp = 0; }
            if (p.WeekKey != week) { p.WeekKey = week; p.WeekExp = 0; }
            if (p.MonthKey != month) { p.MonthKey = month; p.MonthExp = 0; }
            p.DayExp += exp;
            p.WeekExp += exp;
            p.MonthExp += exp;
            p.Experience += exp;
            while (p.Experience >= LevelStart(p.Level + 1))
            {
                p.Level++;
                p.Balance += LevelUpBonus * p.Level;
            }
        }
        #endregion

        #region Join, products, data
        private Dictionary<string, object> Join(JsonData d)
        {
            if (VersionBelow(Str(d, "build_version"), MinBuildVersion)) return Status(102);
            string userId = Str(d, "user_id");
            if (string.IsNullOrEmpty(userId)) userId = "guest-" + (++_ids);
            bool facebook = Int(d, "mobile_platform_login") == 1;
            string lastId = Str(d, "last_mobile_login_id");

            Player p;
            bool isNew = false;
            if (!Players.TryGetValue(userId, out p))
            {
                if (facebook && !string.IsNullOrEmpty(lastId) && Players.TryGetValue(lastId, out p))
                {
                    // The Facebook id becomes the player's id: friends' gifts go to it, his gifts come from it.
                    Players[userId] = p;
                    p.UserId = userId;
                }
                else
                {
                    p = new Player { UserId = userId, Balance = NewPlayerCoins, Created = Now, LastSeen = Now, Name = "Guest" };
                    Players[userId] = p;
                    isNew = true;
                }
            }
            if (!string.IsNullOrEmpty(Str(d, "name"))) p.Name = Str(d, "name");
            if (Has(d, "friends") && d["friends"].IsArray)
                p.Friends = Enumerable.Range(0, d["friends"].Count).Select(i => d["friends"][i].ToString()).ToList();

            var popups = new List<int>();
            if (isNew) popups.Add(17);
            else if (Now - p.LastSeen >= WelcomeBackAfter)
            {
                p.Balance += WelcomeBackCoins;
                popups.Add(22);
            }
            int coupon = 0;
            string code = CouponCode(Str(d, "coupon_id"));
            if (code != null && p.UsedCoupons.Add(code))
            {
                coupon = CouponCoins;
                p.Balance += coupon;
                popups.Add(15);
            }
            if (facebook && !p.FacebookRewarded)
            {
                p.FacebookRewarded = true;
                p.Balance += FacebookLoginCoins;
            }
            p.LastSeen = Now;
            string token = Guid.NewGuid().ToString("N");
            Sessions[token] = p;
            Refresh(p);

            return Ok("token", token, "balance", p.Balance, "level", p.Level,
                "current_level_start_exp", LevelStart(p.Level), "experience", p.Experience,
                "next_level_exp", LevelStart(p.Level + 1), "level_up_bonus", LevelUpBonus * (p.Level + 1),
                "coupon_coins", coupon, "start_coins", isNew ? NewPlayerCoins : 0, "welcome_back_bonus", popups.Contains(22) ? WelcomeBackCoins : 0,
                "nomoremoney", NoMoreMoneyCoins, "wof_count", p.WheelCount, "time_to_wof", TimeToWheel(p),
                "ban", p.Banned ? 1 : 0, "send_analitics_actions", AnalyticActions,
                "slots_order", SlotConfig.Order, "jackpot_games", JackpotGames, "opened_slots", OpenedSlots(p),
                "coming_soon_slots", SlotConfig.ComingSoon, "start_show_popups", popups,
                "rewarded_coins_for_login_to_fb", p.FacebookRewarded ? 0 : FacebookLoginCoins, "ads_priority", new[] { 1, 2, 3, 4, 5 },
                "new_slots", new[] { 20, 18 }, "bonus_game", new[] { 1, 3, 5, 11, 16, 20 },
                "feature_slots", new[] { 2, 8, 9, 10, 12, 15 }, "debug_mode", false,
                "slots_levels", SlotConfig.Levels.ToDictionary(l => l.Key.ToString(), l => l.Value),
                "big_icon", new Dictionary<string, object>
                {
                    { "texture_url", Address + "/images/big_icon/creepyhalloween.png" }, { "game_id", 20 }, { "game_type", 1 },
                });
        }

        private static bool VersionBelow(string version, string min)
        {
            Func<string, string> full = v => string.IsNullOrEmpty(v) ? "0.0" : v.Contains('.') ? v : v + ".0";
            Version a, b;
            return Version.TryParse(full(version), out a) && Version.TryParse(full(min), out b) && a < b;
        }

        private static string CouponCode(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            int i = url.IndexOf("coupon=", StringComparison.OrdinalIgnoreCase);
            if (i < 0) return null;
            string code = url.Substring(i + 7).Split('&', '#')[0];
            return code.Length == 0 ? null : code;
        }

        private int TimeToWheel(Player p)
        {
            return p.WheelCount > 0 ? 0 : Seconds(p.WheelNext);
        }

        private class Product
        {
            public string Id, Kind, Quantity, Price;
        }

        private static readonly Dictionary<string, Product[]> ProductTable = new Dictionary<string, Product[]>
        {
            { "standart_coins", Items("coins", "Coins", "20000:1.99", "60000:4.99", "150000:9.99", "350000:19.99", "1000000:49.99", "2500000:99.99") },
            { "standart_games", Items("games", "Game", "10000:2.99", "30000:5.99", "60000:9.99") },
            { "wheel_of_fortune", Items("wheel", "Wheel", "1:0.99", "3:2.49", "5:3.99") },
            { "special", Items("special", "Coins", "300000:4.99", "800000:9.99", "2000000:19.99") },
            { "daily", Items("daily", "Coins", "100000:1.99", "250000:3.99", "600000:7.99") },
            { "one_time", Items("one_time", "Coins", "500000:2.99") },
            { "open_game", Items("open_game", "Game", "10000:2.99") },
            { "pig_money_box", Items("pig_money_box", "Piggy", "0:2.99") },
            { "big_win", Items("big_win", "BigWin", "1:0.99") },
            { "vip_x2", Items("vip_x2", "VipX2", "7:4.99") },
            { "vip_bomb", Items("vip_bomb", "Coins", "1500000:9.99") },
            { "pig_x2", Items("pig_x2", "PigX2", "0:4.99") },
            { "hot_price", Items("hot_price", "Coins", "400000:3.99") },
        };

        private static readonly string[] ListProducts = { "standart_coins", "standart_games", "wheel_of_fortune", "special", "daily" };

        private static Product[] Items(string id, string kind, params string[] rows)
        {
            return rows.Select((r, i) => new Product
            {
                Id = rows.Length == 1 ? id : id + "_" + (i + 1), Kind = kind,
                Quantity = r.Split(':')[0], Price = r.Split(':')[1],
            }).ToArray();
        }

        private Dictionary<string, object> ProductJson(Product item, Player p)
        {
            string quantity = item.Kind == "Piggy" || item.Kind == "PigX2" ? p.PiggyBank.ToString() : item.Quantity;
            return new Dictionary<string, object>
            {
                { "ProductId", item.Id }, { "Url", "com.example.slots." + item.Id }, { "Quantity", quantity }, { "Price", item.Price },
            };
        }

        private Dictionary<string, object> Products(Player p)
        {
            var r = Ok("sale", Sale);
            foreach (var row in ProductTable)
            {
                var items = row.Value.Select(i => ProductJson(i, p)).ToList();
                r[row.Key] = ListProducts.Contains(row.Key) ? items : (object)items[0];
            }
            r["PopupsManifest"] = Address + "/Popups/Popups.manifest";
            r["PopupsAddress"] = PopupNames.ToDictionary(n => n.Key.ToString(),
                n => PopupViews.Contains(n.Key) ? Address + "/Popups/" + n.Value : "None");
            return r;
        }

        private int DailyAmount(Player p)
        {
            return DailyBonusStep * (p.DailyStep % 5 + 1);
        }

        private Dictionary<string, object> DailyData(Player p, Dictionary<string, object> r)
        {
            r["daily_bonus"] = DailyAmount(p);
            r["daily_bonus_step"] = p.DailyStep;
            r["daily_bonus_time"] = Seconds(p.DailyNext);
            return r;
        }

        private Dictionary<string, object> CollectDaily(Player p)
        {
            if (Now >= p.DailyNext)
            {
                p.Balance += DailyAmount(p);
                p.DailyStep = p.DailyStep % 5 + 1;
                p.DailyLast = Now;
                p.DailyNext = Now + DailyInterval;
            }
            return DailyData(p, Ok("balance", p.Balance));
        }

        private Dictionary<string, object> UpdateData(Player p)
        {
            var show = p.PendingPopups.Distinct().ToList();
            p.PendingPopups.Clear();
            return Ok("balance", p.Balance, "daily_bonus_time", Seconds(p.DailyNext), "daily_bonus_sum", DailyAmount(p),
                "wof_count", p.WheelCount, "time_to_wof", TimeToWheel(p), "piggy_bank", p.PiggyBank,
                "open_games", OpenedSlots(p), "show_popups", show);
        }

        private Dictionary<string, object> Adds(Player p)
        {
            return Ok("time_to_gift", Seconds(p.ShareGiftNext), "offer_popups", Offers.Keys.ToArray(),
                "offer_adds_urls", Offers.Keys.Select(o => Address + "/images/offers/" + PopupNames[o].ToLowerInvariant() + ".png").ToArray());
        }
        #endregion

        #region Gifts and friends
        private List<Gift> InboxOf(string userId)
        {
            List<Gift> list;
            if (!Gifts.TryGetValue(userId, out list)) Gifts[userId] = list = new List<Gift>();
            return list;
        }

        private Dictionary<string, object> GiftLists(Player p, Dictionary<string, object> r)
        {
            var inbox = InboxOf(p.UserId);
            foreach (int type in new[] { 1, 2 })
                r[type.ToString()] = inbox.Where(g => g.Type == type)
                    .Select(g => new Dictionary<string, object> { { "GiftId", g.GiftId }, { "SenderId", g.SenderId } }).ToList();
            return r;
        }

        private Dictionary<string, object> CollectGift(Player p, JsonData d)
        {
            var inbox = InboxOf(p.UserId);
            var gift = inbox.FirstOrDefault(g => g.GiftId == Str(d, "giftId"));
            if (gift != null)
            {
                inbox.Remove(gift);
                int game = Int(d, "game_id", -1);
                if (gift.Type == 1) p.Balance += GiftCoins;
                else if (SlotConfig.All.ContainsKey(game))
                {
                    FreeSpinRun run;
                    if (!p.FreeSpins.TryGetValue(game, out run))
                        p.FreeSpins[game] = run = new FreeSpinRun { Bet = BaseBets[StartBetIndex] };
                    run.Left += GiftSpins;
                    run.FromGift = true;
                }
            }
            return GiftLists(p, Ok("balance", p.Balance));
        }

        private Dictionary<string, object> SendGift(Player p, JsonData d)
        {
            int type = Int(d, "type", 1);
            var times = new Dictionary<string, int>();
            if (Has(d, "friendsIds") && d["friendsIds"].IsArray)
            {
                for (int i = 0; i < d["friendsIds"].Count; i++)
                {
                    string friend = d["friendsIds"][i].ToString();
                    DateTime sent;
                    if (!p.GiftSentAt.TryGetValue(friend, out sent) || sent + GiftInterval <= Now)
                    {
                        GiveGift(friend, p.UserId, type);
                        p.GiftSentAt[friend] = Now;
                    }
                    times[friend] = Seconds(p.GiftSentAt[friend] + GiftInterval);
                }
            }
            return Ok("time_to_gift", times);
        }

        /// <summary>A gift of type (1 coins, 2 spins) from sender into the inbox of user id to, told to his sockets
        /// (tests call it with the state locked, through WithState, as a friend's send would).</summary>
        public void GiveGift(string to, string sender, int type)
        {
            var inbox = InboxOf(to);
            inbox.Add(new Gift { GiftId = "gift-" + (++_ids), SenderId = sender, Type = type });
            Player player;
            if (Players.TryGetValue(to, out player))
                foreach (var s in SocketsOf(player))
                    Send(s, new Dictionary<string, object> { { "event", 4 }, { "facebook_gifts_count", inbox.Count } });
        }

        private Dictionary<string, object> FriendsData(Player p)
        {
            var levels = new Dictionary<string, int>();
            var times = new Dictionary<string, int>();
            foreach (var f in p.Friends)
            {
                Player friend;
                levels[f] = Players.TryGetValue(f, out friend) ? friend.Level : 1;
                DateTime sent;
                times[f] = p.GiftSentAt.TryGetValue(f, out sent) ? Seconds(sent + GiftInterval) : 0;
            }
            return Ok("friends_levels", levels, "time_to_gift", times);
        }

        private Dictionary<string, object> Leaderboard(Player me)
        {
            string day = Now.ToString("yyyy-MM-dd"), month = Now.ToString("yyyy-MM");
            string week = ISOWeek.GetYear(Now) + "-" + ISOWeek.GetWeekOfYear(Now);
            return Ok("day", Board(me, p => p.DayKey == day ? p.DayExp : 0),
                "week", Board(me, p => p.WeekKey == week ? p.WeekExp : 0),
                "month", Board(me, p => p.MonthKey == month ? p.MonthExp : 0),
                "top", Board(me, p => p.Experience));
        }

        /// <summary>The ten best by the score, and the asking player with his rank when he is not among them.</summary>
        private List<Dictionary<string, object>> Board(Player me, Func<Player, long> score)
        {
            var ranked = Players.Values.Distinct().OrderByDescending(score).ThenBy(p => p.Name).ToList();
            var rows = new List<Dictionary<string, object>>();
            for (int i = 0; i < ranked.Count; i++)
            {
                if (i >= 10 && ranked[i] != me) continue;
                rows.Add(new Dictionary<string, object>
                {
                    { "name", ranked[i].Name }, { "level", ranked[i].Level.ToString() },
                    { "exp_current", score(ranked[i]).ToString() }, { "rank", (i + 1).ToString() },
                });
            }
            return rows;
        }
        #endregion

        #region Slots
        private PerkState[] PerksOf(Player p, SlotConfig g)
        {
            PerkState[] perks;
            if (!p.Perks.TryGetValue(g.Id, out perks))
                p.Perks[g.Id] = perks = g.Perks.Select(x => new PerkState()).ToArray();
            return perks;
        }

        private static List<Dictionary<string, object>> PerksJson(SlotConfig g, PerkState[] perks, int[] shownCount, int[] collected)
        {
            return g.Perks.Select((c, i) => new Dictionary<string, object>
            {
                { "Count", shownCount != null ? shownCount[i] : perks[i].Count }, { "CountMax", c.CountMax },
                { "Money", collected != null && collected[i] > 0 ? collected[i] : perks[i].Money },
                { "Collected", collected != null && collected[i] > 0 }, { "CollectedCoins", collected != null ? collected[i] : 0 },
            }).ToList();
        }

        private Dictionary<string, object> SlotInfo(Player p, int gameId)
        {
            SlotConfig g;
            if (gameId == WheelGame) WheelCollect(p);
            if (!SlotConfig.All.TryGetValue(gameId, out g))
                return Ok("start_bet_index", 0, "total_lines", 0, "multipliers", Bets(p.Level), "lenti", new int[0][],
                    "lenti_free_spin", new int[0][], "perks", new object[0], "is_bonus_spins", false, "action", 0, "count_free_spiin", 0);
            FreeSpinRun run;
            p.FreeSpins.TryGetValue(gameId, out run);
            bool free = run != null && run.Left > 0;
            return Ok("start_bet_index", StartBetIndex, "total_lines", g.Lines, "multipliers", Bets(p.Level),
                "lenti", g.Strips, "lenti_free_spin", g.FreeStrips, "perks", PerksJson(g, PerksOf(p, g), null, null),
                "is_bonus_spins", free && run.FromGift, "action", free ? (int)Act.FREESPIN : (int)Act.NONE,
                "count_free_spiin", free ? run.Left : 0);
        }

        private Dictionary<string, object> Spin(Player p, JsonData d, string token)
        {
            SlotConfig g;
            if (!SlotConfig.All.TryGetValue(Int(d, "id_game"), out g)) return Status(100);
            int bet = Math.Max(1, Int(d, "bet_coins", 1));
            FreeSpinRun run;
            p.FreeSpins.TryGetValue(g.Id, out run);
            bool free = run != null && run.Left > 0;
            if (free) bet = run.Bet;
            int total = bet * g.Lines;
            bool paid = free || p.Balance >= total;

            var strips = free ? g.FreeStrips : g.Strips;
            int[] forced = _nextStops.Count > 0 ? _nextStops.Dequeue() : new int[0];
            int[] stops = Enumerable.Range(0, g.Reels).Select(c =>
                c < forced.Length ? ((forced[c] % strips[c].Length) + strips[c].Length) % strips[c].Length : _random.Next(strips[c].Length)).ToArray();
            var res = SpinResult.Evaluate(g, stops, free, bet);

            int oldLevel = p.Level;
            int win = paid ? res.LineWin : 0;
            var perks = PerksOf(p, g);
            int[] shown = perks.Select(x => x.Count).ToArray();
            int[] collected = new int[perks.Length];
            Act action;
            bool miniGame = false;
            if (!paid) action = Act.LOSE;
            else if (free)
            {
                run.Left += res.FreeSpinsWon - 1;
                action = Act.FREESPIN;
            }
            else
            {
                p.Balance -= total;
                miniGame = NextMiniGame || ++p.Spins % MiniGameSpins == 0;
                NextMiniGame = false;
                AddExperience(p, total);
                p.PiggyBank += total / 20;
                if (g.Jackpot) Jackpots[g.Id] += total / 50;
                Jackpots[WheelGame] += total / 100;

                bool perkBonus = false;
                for (int i = 0; i < perks.Length; i++)
                {
                    perks[i].Count += res.PerkCounts[i];
                    perks[i].Money += res.PerkCounts[i] * total;
                    shown[i] = Math.Min(perks[i].Count, g.Perks[i].CountMax);
                    if (perks[i].Count < g.Perks[i].CountMax) continue;
                    if (g.BonusFromPerk) perkBonus = true;
                    else
                    {
                        collected[i] = perks[i].Money;
                        p.Balance += perks[i].Money;
                    }
                    perks[i].Count = 0;
                    perks[i].Money = 0;
                }

                bool jackpot = g.Jackpot && res.JackpotReels == g.Reels;
                bool bonus = (g.Bonus && res.BonusSymbols >= 3) || perkBonus;
                if (jackpot)
                {
                    int amount = Jackpots[g.Id];
                    win += amount;
                    Jackpots[g.Id] = JackpotSeed;
                    JackpotWon(p, token, g.Id, amount);
                }
                if (bonus) p.Bonus = new BonusRound { Game = g.Id, Bet = bet };
                if (res.FreeSpinsWon > 0) p.FreeSpins[g.Id] = run = new FreeSpinRun { Left = res.FreeSpinsWon, Bet = bet };
                action = jackpot ? Act.JACKPOT : bonus ? Act.BONUS : res.FreeSpinsWon > 0 ? Act.FREESPIN
                    : win >= BigWinFactor * total ? Act.BIGWIN : win > 0 ? Act.WIN : Act.LOSE;
            }
            if (p.VipX2Until > Now) win *= 2;
            p.Balance += win;
            p.LastWin = win;

            int freeLeft = action == Act.FREESPIN ? run.Left : 0, freeWon = 0;
            if (free)
            {
                run.Won += win;
                freeWon = run.Won;
                if (run.Left <= 0) p.FreeSpins.Remove(g.Id);
            }

            var opened = SlotConfig.Levels.Where(l => l.Value > oldLevel && l.Value <= p.Level && !SlotConfig.ComingSoon.Contains(l.Key)).Select(l => l.Key).ToList();
            var newBets = BetLevels.Where(b => b.Value > oldLevel && b.Value <= p.Level).Select(b => b.Key).ToList();

            var r = Ok("coins_win", win, "action", (int)action, "freespin_count", freeLeft, "coins_win_free_spin", freeWon,
                "bigwin_ads_multiplier", BigWinAdsMultiplier, "balance", p.Balance, "current_level_start_exp", LevelStart(p.Level),
                "exp_current", p.Experience, "next_level_exp", LevelStart(p.Level + 1), "perks", PerksJson(g, perks, shown, collected),
                "piggy_bank", p.PiggyBank, "level", p.Level, "level_up_bonus", LevelUpBonus * (p.Level + 1),
                "opened_slots", opened.Count > 0 ? (object)opened : 0, "multipliers", newBets, "line_lenti", stops);

            if (g.Move == SlotMove.OneLineFall)
            {
                var cells = new List<Dictionary<string, object>>();
                for (int row = 0; row < g.Rows; row++)
                    for (int c = 0; c < g.Reels; c++)
                        cells.Add(new Dictionary<string, object>
                        {
                            { "x", c }, { "y", row }, { "element_id", res.Cells[row, c] }, { "animated", res.Animated[row, c] ? 1 : 0 },
                            { "djokerTransform", res.WildUsed[row, c] ? 1 : 0 }, { "shield", res.Cells[row, c] >= SlotConfig.Scatter ? 1 : 0 },
                        });
                r["data"] = cells;
            }
            if (miniGame) r["MiniGame"] = new Dictionary<string, object>();
            if (paid)
            {
                r["win_lines"] = res.Lines.Select(l => l.Rows).ToList();
                r["win_elements_count"] = res.Lines.Select(l => l.Counted).ToList();
                r["win_lines_numbers"] = res.Lines.Select(l => l.Number).ToList();
                r["wild_animation"] = res.WildAnimation;
            }
            return r;
        }

        private void JackpotWon(Player p, string token, int gameId, int amount)
        {
            var message = new Dictionary<string, object>
            {
                { "event", 2 }, { "jackpot", amount }, { "name", p.Name }, { "gameId", gameId }, { "session_id", token },
            };
            foreach (var s in _sockets.ToList()) Send(s, message);
            // The winner's jackpot restarts at once, told right after the winner (a wheel still turning counts up).
            foreach (var s in _sockets.ToList()) Send(s, JackpotsMessage());
        }

        /// <summary>
        /// One pick of the bonus round the last BONUS spin opened; the client asks before each pick.
        /// Up to five rounds: a win pays total bet * (round + 1) * (1..3) and the fifth win ends it
        /// (LASTWIN); a loss ends it. OtherCoins: what the other choices held (0 = game over).
        /// </summary>
        private Dictionary<string, object> BonusPick(Player p)
        {
            var b = p.Bonus;
            if (b == null)
                return Ok("Balance", p.Balance, "Action", (int)Act.LOSE, "Coins", 0, "Result", 0, "step", 0, "OtherCoins", new int[4]);
            var g = SlotConfig.All[b.Game];
            int total = b.Bet * g.Lines, step = b.Step;
            bool won = NextBonusPicks.Count > 0 ? NextBonusPicks.Dequeue() : _random.NextDouble() < 0.75;
            int coins = won ? total * (step + 1) * _random.Next(1, 4) : 0;
            Act action = !won ? Act.LOSE : step >= 4 ? Act.LASTWIN : Act.WIN;
            b.Total += coins;
            b.Step++;
            p.Balance += coins;
            if (action != Act.WIN) p.Bonus = null;
            var others = Enumerable.Range(0, g.BonusChoices - 1)
                .Select(i => _random.NextDouble() < 0.3 ? 0 : total * (step + 1) * _random.Next(1, 4)).ToArray();
            return Ok("Balance", p.Balance, "Action", (int)action, "Coins", coins, "Result", b.Total, "step", step, "OtherCoins", others);
        }
        #endregion

        #region Wheel of fortune
        /// <summary>
        /// A wheel game starts with a free game (WoFCount) and goes on spin by spin: the cell's type
        /// wins type * 3^step and goes bankrupt; landing on a bankrupt type loses everything (LOSE);
        /// the fifth win ends the game (LASTWIN, then users.wof-collect); from step 4 the 1000 cell
        /// wins the wheel jackpot (JACKPOT, paid at once). WIN waits for more spins or wof-collect.
        /// </summary>
        private Dictionary<string, object> WheelSpin(Player p, string token)
        {
            if (p.Wheel != null && p.Wheel.Finished) WheelCollect(p);
            int index = NextWheelIndex ?? _random.Next(20);
            NextWheelIndex = null;
            Act action;
            int win = 0, total = 0, step = 0;
            if (p.Wheel == null && p.WheelCount <= 0)
                action = Act.LOSE;
            else
            {
                if (p.Wheel == null)
                {
                    p.WheelCount--;
                    if (p.WheelCount == 0) p.WheelNext = Now + WheelInterval;
                    p.Wheel = new WheelGame();
                }
                var w = p.Wheel;
                int type = WheelTypes[index % WheelTypes.Length];
                if (type == 1000 && w.Step >= 4 && !w.Bankrupt.Contains(type))
                {
                    action = Act.JACKPOT;
                    win = Jackpots[WheelGame];
                    Jackpots[WheelGame] = WheelJackpotSeed;
                    w.TotalWin += win;
                    p.Balance += w.TotalWin;
                    JackpotWon(p, token, WheelGame, win);
                    p.Wheel = null;
                }
                else if (w.Bankrupt.Contains(type))
                {
                    action = Act.LOSE;
                    w.TotalWin = 0;
                    p.Wheel = null;
                }
                else
                {
                    win = type * (int)Math.Pow(3, w.Step);
                    w.TotalWin += win;
                    w.Bankrupt.Add(type);
                    w.Step++;
                    w.Finished = w.Step >= 5;
                    action = w.Finished ? Act.LASTWIN : Act.WIN;
                }
                total = w.TotalWin;
                step = w.Step;
            }
            return Ok("Action", (int)action, "Win", win, "TotalWin", total, "Index", index, "step", step,
                "wof_count", p.WheelCount, "time_to_wof", TimeToWheel(p), "Balance", p.Balance);
        }

        private Dictionary<string, object> WheelCollect(Player p)
        {
            if (p.Wheel != null) p.Balance += p.Wheel.TotalWin;
            p.Wheel = null;
            return Ok("balance", p.Balance);
        }
        #endregion

        #region Payments, shares, ads, push
        private Dictionary<string, object> Preorder(Player p, JsonData d)
        {
            var order = new Preorder { RequestId = ++_ids, ProductId = Str(d, "product_id"), SlotId = Str(d, "slot_id"), Buyer = p };
            Preorders.Add(order);
            return Ok("request_id", order.RequestId);
        }

        /// <summary>
        /// Credits the preorder named by a request id among the info's values (else the buyer's
        /// latest unpaid one): coins, a game, wheel games, VIP x2, the big win again, the piggy bank.
        /// </summary>
        private Dictionary<string, object> Verify(Player p, JsonData d)
        {
            var mine = Preorders.Where(o => o.Buyer == p && !o.Paid).ToList();
            var values = new List<string>();
            if (Has(d, "info") && d["info"].IsObject)
                foreach (var k in d["info"].Keys) if (d["info"][k] != null) values.Add(d["info"][k].ToString());
            var order = mine.LastOrDefault(o => values.Contains(o.RequestId.ToString())) ?? mine.LastOrDefault();
            // A payment dialog's error answer (cancelled or failed order) pays for nothing.
            if (Has(d, "info") && d["info"].IsObject && d["info"].Keys.Contains("error_code")) order = null;
            bool vip = false;
            if (order != null)
            {
                order.Paid = true;
                var item = ProductTable.Values.SelectMany(x => x).FirstOrDefault(x => x.Id == order.ProductId);
                int quantity;
                int.TryParse(item == null ? "0" : item.Quantity, out quantity);
                int slot;
                switch (item == null ? "" : item.Kind)
                {
                    case "Coins": p.Balance += quantity; break;
                    case "Game":
                        p.Balance += quantity;
                        if (int.TryParse(order.SlotId, out slot)) p.BoughtSlots.Add(slot);
                        break;
                    case "Wheel": p.WheelCount += quantity; break;
                    case "BigWin": p.Balance += p.LastWin; break;
                    case "Piggy": p.Balance += p.PiggyBank; p.PiggyBank = 0; break;
                    case "PigX2": p.Balance += 2 * p.PiggyBank; p.PiggyBank = 0; break;
                    case "VipX2":
                        vip = true;
                        p.VipX2Until = (p.VipX2Until > Now ? p.VipX2Until : Now) + VipX2Time;
                        p.VipX2Sent = true;
                        foreach (var s in SocketsOf(p)) Send(s, X2Message(p));
                        break;
                }
            }
            return Ok("vip_x2", vip ? 1 : 0);
        }

        private Dictionary<string, object> ShareLink(int type)
        {
            return Ok("ShareData", new Dictionary<string, object>
            {
                { "ShareMethod", 1 }, { "Link", Address + "/share/" + type }, { "Title", "Slots" },
                { "Caption", "Come and play" }, { "Description", "Shared from the slots game" },
                { "PictureUrl", Address + "/images/share/" + type + ".png" },
            });
        }

        private Dictionary<string, object> ShareReward(Player p, int type)
        {
            p.Balance += ShareCoins;
            if (type == 5) p.ShareGiftNext = Now + GiftInterval;
            return Ok("balance", p.Balance);
        }

        private Dictionary<string, object> AdsReward(Player p, int reward)
        {
            if (reward == 1) p.Balance += p.LastWin * (BigWinAdsMultiplier - 1);
            if (reward == 2) p.Balance += NoMoreMoneyCoins;
            return Ok("balance", p.Balance, "ads_priority", new[] { 1, 2, 3, 4, 5 });
        }

        /// <summary>An opened push message pays its "coins" value, or CouponCoins.</summary>
        private Dictionary<string, object> PushMessage(Player p, JsonData d)
        {
            int coins = Has(d, "data") ? Int(d["data"], "coins", CouponCoins) : CouponCoins;
            p.Balance += coins;
            return Ok("balance", p.Balance, "coupon_coins", coins);
        }
        #endregion

        #region Socket messages
        private void OnSocketMessage(SocketClient client, string text)
        {
            _socketMessages.Add(text);
            JsonData m;
            try { m = JsonMapper.ToObject(text); }
            catch (Exception) { return; }
            string token = Str(m, "id") ?? "";
            Player p;
            if (!Sessions.TryGetValue(token, out p)) return;
            int ev = Int(m, "eventId");
            if (ev == 1)
            {
                foreach (var other in _sockets.Where(s => s != client && s.Player == p && s.Token != token).ToList())
                    Send(other, new Dictionary<string, object> { { "event", 6 } });
                client.Player = p;
                client.Token = token;
                Send(client, JackpotsMessage());
                if (p.VipX2Until > Now) Send(client, X2Message(p));
                SendTimers(client);
            }
            else if (ev == 2)
            {
                client.Player = p;
                client.Token = token;
                Send(client, X2Message(p));
            }
        }

        private Dictionary<string, object> JackpotsMessage()
        {
            return new Dictionary<string, object> { { "event", 1 }, { "jackpots", Jackpots.ToDictionary(j => j.Key.ToString(), j => j.Value) } };
        }

        private Dictionary<string, object> X2Message(Player p)
        {
            return new Dictionary<string, object> { { "event", 3 }, { "time", Seconds(p.VipX2Until) } };
        }

        /// <summary>
        /// The player's popup timers (offers, VIP x2). An offer that ran out starts again: "update"
        /// makes the client refresh its popup data, "new_timer" names it, and update-data shows it.
        /// </summary>
        private void SendTimers(SocketClient client)
        {
            var p = client.Player;
            Refresh(p);
            var timers = new Dictionary<string, int>();
            bool update = false;
            int newTimer = 0;
            foreach (var offer in Offers)
            {
                if (p.OfferEnds[offer.Key] <= Now)
                {
                    p.OfferEnds[offer.Key] = Now + offer.Value;
                    p.PendingPopups.Add(offer.Key);
                    update = true;
                    newTimer = offer.Key;
                }
                timers[offer.Key.ToString()] = Seconds(p.OfferEnds[offer.Key]);
            }
            timers["14"] = Seconds(p.VipX2Until);
            if (p.VipX2Sent && p.VipX2Until <= Now)
            {
                p.VipX2Sent = false;
                foreach (var s in SocketsOf(p)) Send(s, X2Message(p));
            }
            Send(client, new Dictionary<string, object> { { "event", 5 }, { "timers", timers }, { "update", update }, { "new_timer", newTimer } });
        }
        #endregion
    }
}
