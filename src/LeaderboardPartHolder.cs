/*
 * Refills one leaderboard tab's rows from MenuModel each time it is enabled. The tab is brought in
 * front of its siblings when its button is clicked, and on enable when it is the Day tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPartHolder : MonoBehaviour
{
    public LeaderboardTabs Tab;
    public Button TabBtn;
    public LeaderboardPart[] Parts;

    // Use this for initialization
    void Start ()
    {
        TabBtn.onClick.AddListener(() => transform.SetAsLastSibling());
    }

    void OnEnable()
    {
        if (Tab == LeaderboardTabs.Day)
            transform.SetAsLastSibling();

        FillTable();
    }

    void FillTable()
    {
        for (int i = 0; i < Parts.Length; i++)
        {
            // Rows past the end of the data show only their position, so with 3 entries and 10
            // rows, rows 4 to 10 are blank.
            if (MenuModel.Instance.Leaderboard[Tab].Length > i)
                Parts[i].ShowData(i + 1, MenuModel.Instance.Leaderboard[Tab][i]);

            else Parts[i].ShowData(i + 1);
        }
    }
}
