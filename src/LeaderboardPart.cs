/*
 * Fills one leaderboard row, either from an item or as a blank placeholder that shows only the
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPart : MonoBehaviour
{

	public Text		Rank;
	public Text		Name;
	public Text		Level;
	public Text		Exp;

	public void ShowData(int rank, LeaderboardItem item)
	{
		Name.text = item.name;
		Level.text = item.level;
		Exp.text = item.exp_current;
		// An item rank of "-1" falls back to the row's position.
		Rank.text = item.rank == "-1" ? rank.ToString() : item.rank;
	}

	public void ShowData(int rank)
	{
		Name.text = string.Empty;
		Level.text = string.Empty;
		Exp.text = string.Empty;
		Rank.text = rank.ToString();
	}
}
