/*
 * One row of a leaderboard tab (users.leader-board); rank "-1" means the row's place.
 */
public class LeaderboardItem
{
    public string name;
    public string level;
    public string exp_current;
    public string rank;
}
