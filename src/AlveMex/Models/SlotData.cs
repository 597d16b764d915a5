/*
 * The open slot: its game id and bet, and what users.info-by-slot sends for it (bets, lines, reel
 * strips, perks). The total bet, which a spin takes from the balance, is the bet on each line.
 */
using System.Collections.Generic;

namespace AlveMex.Models
{
    public class SlotData
    {
        private static readonly SlotData _instance = new SlotData();

        public static SlotData Instance { get { return _instance; } }

        public int GameId;
        /// <summary>
        /// The bet on one line, one of Bets.
        /// </summary>
        public int Bet;
        public List<int> Bets = new List<int>();
        public int StartBetIndex;
        public int TotalLines;
        /// <summary>
        /// The reel strips: a symbol id per position of each reel, for ordinary and for free spins.
        /// </summary>
        public int[][] DrumsDefault;
        public int[][] DrumsFreeSpins;
        public Perks[] Perks;
        /// <summary>
        /// The slot was opened by a free-spins gift: the lobby button stays off and the last free
        /// spin returns to the lobby.
        /// </summary>
        public bool IsBonusSpins;

        public int TotalBet
        {
            get { return Bet * TotalLines; }
        }
    }
}
