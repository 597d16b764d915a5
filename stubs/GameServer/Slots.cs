// Stand-in for the game server's slot machines: the slot table, the reel strips and the plain rules
// that turn a spin's stops into symbols, win lines, wilds, free spins, bonus, jackpot and perks.
//
// Slot table (every slot: 5 reels x 3 rows, 20 paylines; symbol ids 0..Symbols-1, i.e. the sprites
// "<Game>_0" .. "<Game>_<Symbols-1>"; 0..9 are plain symbols paying more with a higher id, 10 is the
// wild, 11 the scatter that gives free spins; 12 is the bonus symbol (bonus games) or the jackpot
// symbol (jackpot games); 13 and 14 are perk symbols):
//
//   game (id)              symbols  12 is    perks (symbol, CountMax)        movement     bonus choices
//   Knights (1)            13       bonus    -                               OneLineFall  5
//   Cats (2)               12       -        -                               OneLineFall  -
//   Pirates (3)            13       bonus    -                               reels        5
//   FrozenQueen (4)        12       -        -                               reels        -
//   NightRiders (5)        13       bonus    -                               reels        5
//   Malibu (6)             12       -        -                               reels        -
//   Rapunzel (7)           12       -        -                               reels        -
//   Maya (8)               12       -        -                               reels        -
//   Dragons (9)            13       jackpot  -                               reels        -
//   Farm (10)              13       jackpot  -                               reels        -
//   WildWest (11)          14       -        bullets (13, 5): full = bonus   reels        5
//   Vampires (12)          13       jackpot  -                               reels        -
//   Disco80s (13)          12       -        -                               reels        -
//   Sakura (14)            12       -        -                               reels        -
//   Elves (15)             13       jackpot  -                               reels        -
//   Chicago (16)           15       bonus    left (13, 20), right (14, 20)   reels        5
//   ChocolateFactory (18)  12       -        -                               reels        -
//   CreepyHalloween (20)   14       bonus    candy (13, 20)                  reels        5
//   Aquarium (17), FunnyPets (19): coming soon, no machine. WheelOfFortune (201): see Game.cs.
//
// Rows: row r of reel c shows strip[c][(stop[c] - r) mod length] (the order in which the client's
// reels bring symbols in: row 0 is the last one, at the top). Reply "line_lenti" holds the stops;
// "data" (OneLineFall games only) holds every cell {x: reel, y: row, element_id, animated,
// djokerTransform, shield} with 0/1 flags: animated = counted in a win line or a trigger,
// djokerTransform = a wild counted in a win line, shield = a special symbol (id 11 and up).
// A win line of n >= 3 equal symbols from the left (the wild stands for symbols 0..9; a line of
// wilds pays as id 10) pays bet per line * (id + 1) * (2, 5, 20 for 3, 4, 5 symbols).
// 3+ scatters anywhere: 10/15/20 free spins. 3+ bonus symbols anywhere: bonus round. The jackpot
// symbol on all 5 reels: the game's jackpot. Perk symbols count on reels 2..5 only.
// Win reply arrays, one entry per winning line: win_lines = the line's row per reel,
// win_elements_count = 1 per reel whose cell counts in the win else 0, win_lines_numbers = the
// payline's number (1..20); wild_animation = per reel, a wild of that reel counts in a win.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public enum SlotMove { Reels, OneLineFall }

    public class PerkConfig
    {
        public int Symbol;
        public int CountMax;
    }

    public class SlotConfig
    {
        public const int Wild = 10, Scatter = 11, Special = 12;

        public int Id;
        public string Name;
        public int Reels = 5, Rows = 3;
        public int Symbols = 12;
        public bool Bonus, Jackpot;
        public PerkConfig[] Perks = new PerkConfig[0];
        public bool BonusFromPerk;
        public SlotMove Move = SlotMove.Reels;
        public int BonusChoices = 5;
        public int[][] Strips, FreeStrips;

        public static readonly int[][] Paylines =
        {
            new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 },
            new[] { 2, 1, 0, 1, 2 }, new[] { 0, 0, 1, 2, 2 }, new[] { 2, 2, 1, 0, 0 }, new[] { 1, 0, 0, 0, 1 },
            new[] { 1, 2, 2, 2, 1 }, new[] { 1, 0, 1, 2, 1 }, new[] { 1, 2, 1, 0, 1 }, new[] { 0, 1, 0, 1, 0 },
            new[] { 2, 1, 2, 1, 2 }, new[] { 1, 1, 0, 1, 1 }, new[] { 1, 1, 2, 1, 1 }, new[] { 0, 1, 1, 1, 0 },
            new[] { 2, 1, 1, 1, 2 }, new[] { 0, 2, 0, 2, 0 }, new[] { 2, 0, 2, 0, 2 }, new[] { 0, 2, 2, 2, 0 },
        };

        public int Lines { get { return Paylines.Length; } }

        public static readonly Dictionary<int, SlotConfig> All = Build();

        /// <summary>Game ids in lobby order, the two coming-soon ones last.</summary>
        public static readonly int[] Order = { 20, 18, 16, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 17, 19 };
        public static readonly int[] ComingSoon = { 17, 19 };

        /// <summary>The level a slot opens at.</summary>
        public static readonly Dictionary<int, int> Levels = new Dictionary<int, int>
        {
            { 1, 1 }, { 2, 1 }, { 3, 1 }, { 4, 2 }, { 5, 3 }, { 6, 4 }, { 7, 5 }, { 8, 6 }, { 9, 7 }, { 10, 8 },
            { 11, 9 }, { 12, 10 }, { 13, 11 }, { 14, 12 }, { 15, 13 }, { 16, 14 }, { 17, 30 }, { 18, 15 },
            { 19, 30 }, { 20, 16 },
        };

        private static Dictionary<int, SlotConfig> Build()
        {
            var list = new List<SlotConfig>
            {
                new SlotConfig { Id = 1, Name = "Knights", Symbols = 13, Bonus = true, Move = SlotMove.OneLineFall },
                new SlotConfig { Id = 2, Name = "Cats", Move = SlotMove.OneLineFall },
                new SlotConfig { Id = 3, Name = "Pirates", Symbols = 13, Bonus = true },
                new SlotConfig { Id = 4, Name = "FrozenQueen" },
                new SlotConfig { Id = 5, Name = "NightRiders", Symbols = 13, Bonus = true },
                new SlotConfig { Id = 6, Name = "Malibu" },
                new SlotConfig { Id = 7, Name = "Rapunzel" },
                new SlotConfig { Id = 8, Name = "Maya" },
                new SlotConfig { Id = 9, Name = "Dragons", Symbols = 13, Jackpot = true },
                new SlotConfig { Id = 10, Name = "Farm", Symbols = 13, Jackpot = true },
                new SlotConfig { Id = 11, Name = "WildWest", Symbols = 14, BonusFromPerk = true,
                    Perks = new[] { new PerkConfig { Symbol = 13, CountMax = 5 } } },
                new SlotConfig { Id = 12, Name = "Vampires", Symbols = 13, Jackpot = true },
                new SlotConfig { Id = 13, Name = "Disco80s" },
                new SlotConfig { Id = 14, Name = "Sakura" },
                new SlotConfig { Id = 15, Name = "Elves", Symbols = 13, Jackpot = true },
                new SlotConfig { Id = 16, Name = "Chicago", Symbols = 15, Bonus = true,
                    Perks = new[] { new PerkConfig { Symbol = 13, CountMax = 20 }, new PerkConfig { Symbol = 14, CountMax = 20 } } },
                new SlotConfig { Id = 18, Name = "ChocolateFactory" },
                new SlotConfig { Id = 20, Name = "CreepyHalloween", Symbols = 14, Bonus = true,
                    Perks = new[] { new PerkConfig { Symbol = 13, CountMax = 20 } } },
            };
            foreach (var s in list)
            {
                s.Strips = s.MakeStrips(false);
                s.FreeStrips = s.MakeStrips(true);
            }
            return list.ToDictionary(s => s.Id);
        }

        public bool IsBonusGame { get { return Bonus || BonusFromPerk; } }

        /// <summary>
        /// Each strip holds the plain symbols 0..9 twice, the wild once (twice on free-spin strips),
        /// and every special symbol of the game once, shuffled with a seed from the game and reel.
        /// Free-spin strips leave out the bonus and jackpot symbols.
        /// </summary>
        private int[][] MakeStrips(bool free)
        {
            var strips = new int[Reels][];
            for (int c = 0; c < Reels; c++)
            {
                var cells = new List<int>();
                for (int s = 0; s < 10; s++) { cells.Add(s); cells.Add(s); }
                cells.Add(Wild);
                if (free) cells.Add(Wild);
                cells.Add(Scatter);
                if ((Bonus || Jackpot) && !free) cells.Add(Special);
                foreach (var p in Perks) cells.Add(p.Symbol);
                var rng = new Random(Id * 100 + c + (free ? 50 : 0));
                strips[c] = cells.OrderBy(x => rng.Next()).ToArray();
            }
            return strips;
        }

        public int[,] Window(int[] stops, bool free)
        {
            var strips = free ? FreeStrips : Strips;
            var w = new int[Rows, Reels];
            for (int c = 0; c < Reels; c++)
            {
                int len = strips[c].Length;
                for (int r = 0; r < Rows; r++)
                    w[r, c] = strips[c][(((stops[c] - r) % len) + len) % len];
            }
            return w;
        }

        public static int LinePay(int symbol, int count, int betPerLine)
        {
            int k = count == 3 ? 2 : count == 4 ? 5 : 20;
            return betPerLine * (symbol + 1) * k;
        }
    }

    public class PaylineWin
    {
        public int Number;
        public int[] Rows;
        public int[] Counted;
        public int Coins;
    }

    /// <summary>What one spin's symbols give, before balance and state are touched.</summary>
    public class SpinResult
    {
        public int[] Stops;
        public int[,] Cells;
        public bool[,] Animated, WildUsed;
        public List<PaylineWin> Lines = new List<PaylineWin>();
        public int LineWin;
        public int Scatters, BonusSymbols, JackpotReels;
        public int[] PerkCounts;
        public bool[] WildAnimation;

        public static SpinResult Evaluate(SlotConfig g, int[] stops, bool free, int betPerLine)
        {
            var r = new SpinResult { Stops = stops, Cells = g.Window(stops, free) };
            r.Animated = new bool[g.Rows, g.Reels];
            r.WildUsed = new bool[g.Rows, g.Reels];
            r.WildAnimation = new bool[g.Reels];
            r.PerkCounts = new int[g.Perks.Length];

            for (int l = 0; l < SlotConfig.Paylines.Length; l++)
            {
                var rows = SlotConfig.Paylines[l];
                int target = -1, count = 0;
                for (int c = 0; c < g.Reels; c++)
                {
                    int s = r.Cells[rows[c], c];
                    if (target < 0 && s == SlotConfig.Wild) { count++; continue; }
                    if (target < 0 && s < 10) { target = s; count++; continue; }
                    if (target >= 0 && (s == target || s == SlotConfig.Wild)) { count++; continue; }
                    break;
                }
                if (target < 0) target = SlotConfig.Wild;
                if (count < 3) continue;

                var line = new PaylineWin { Number = l + 1, Rows = (int[])rows.Clone(), Counted = new int[g.Reels] };
                line.Coins = SlotConfig.LinePay(target, count, betPerLine);
                for (int c = 0; c < count; c++)
                {
                    line.Counted[c] = 1;
                    r.Animated[rows[c], c] = true;
                    if (r.Cells[rows[c], c] == SlotConfig.Wild)
                    {
                        r.WildUsed[rows[c], c] = true;
                        r.WildAnimation[c] = true;
                    }
                }
                r.Lines.Add(line);
                r.LineWin += line.Coins;
            }

            var jackpotReels = new bool[g.Reels];
            for (int row = 0; row < g.Rows; row++)
            {
                for (int c = 0; c < g.Reels; c++)
                {
                    int s = r.Cells[row, c];
                    if (s == SlotConfig.Scatter) r.Scatters++;
                    if (s == SlotConfig.Special && g.Bonus) r.BonusSymbols++;
                    if (s == SlotConfig.Special && g.Jackpot) jackpotReels[c] = true;
                    for (int p = 0; p < g.Perks.Length; p++)
                        if (c > 0 && s == g.Perks[p].Symbol) r.PerkCounts[p]++;
                }
            }
            r.JackpotReels = jackpotReels.Count(x => x);

            for (int row = 0; row < g.Rows; row++)
            {
                for (int c = 0; c < g.Reels; c++)
                {
                    int s = r.Cells[row, c];
                    if ((s == SlotConfig.Scatter && r.Scatters >= 3) || (s == SlotConfig.Special && g.Bonus && r.BonusSymbols >= 3)
                        || (s == SlotConfig.Special && g.Jackpot && r.JackpotReels == g.Reels))
                        r.Animated[row, c] = true;
                }
            }
            return r;
        }

        public int FreeSpinsWon
        {
            get { return Scatters >= 5 ? 20 : Scatters == 4 ? 15 : Scatters == 3 ? 10 : 0; }
        }
    }
}
