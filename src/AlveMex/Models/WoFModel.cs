/*
 * The wheel of fortune: free plays and the time to the next one, and the last spin's result from
 * users.wof-data.
 */
namespace AlveMex.Models
{
    public class WoFModel
    {
        private static readonly WoFModel _instance = new WoFModel();

        public static WoFModel Instance { get { return _instance; } }

        public int WoFCount;
        /// <summary>
        /// Seconds to the next free play.
        /// </summary>
        public int TimeToWoF;

        public Actions Action;
        public int Win;
        public int TotalWin;
        /// <summary>
        /// The cell the wheel stops on.
        /// </summary>
        public int Index;
        public int Step;
    }
}
