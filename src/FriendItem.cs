/*
 * One row of the friends list. SetInfo stores a friend id and fills name, picture and level from
 * the shared friends dictionary. Ids containing "None" produce an empty row that ignores later
 * events. While it exists, the row refreshes its level on every friends-data event and destroys
 * itself when its friend is deleted or no longer in the dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendItem: MonoBehaviour
{
    public Text Name;
    public Text Level;
    public RawImage Picture;
    public bool OutputFirstName;
    private string _friendId;

    private void Start()
    {
        // These static events are subscribed in Start and removed in OnDestroy, so destroyed rows
        // drop out of both events.
        NetworkConnection.FriendsData += SetLevel;
        FacebookController.DeleteFriendEvent += SelfDestroy;
    }

    private void OnDestroy()
    {
        NetworkConnection.FriendsData -= SetLevel;
        FacebookController.DeleteFriendEvent -= SelfDestroy;
    }

    public void SetInfo(string friendId)
    {
        _friendId = friendId;
        // Any id containing "None" counts as a placeholder: its texts are cleared, no lookup
        // happens, and SetLevel and SelfDestroy return early for it.
        if (_friendId.Contains("None"))
        {
            Name.text = string.Empty;
            Level.text = string.Empty;
            return;
        }
        
        if (SocialLoginModel.Friends.ContainsKey(_friendId))
        {
            Picture.gameObject.SetActive(true);
            // OutputFirstName is set per instance in the inspector and picks a short or full name.
            if (OutputFirstName)
            {
                Name.text = SocialLoginModel.Friends[_friendId].FirstName;
            }
            else
            {
                  Name.text = SocialLoginModel.Friends[_friendId].Name;
            }
            Picture.texture = SocialLoginModel.Friends[_friendId].Picture;
            SetLevel();
        }
        else Destroy(gameObject);
    }

    private void SetLevel()
    {
        if (_friendId.Contains("None"))
        {
            return;
        }
        if (SocialLoginModel.Friends.ContainsKey(_friendId))
        {
            // Level is stored as a string, so the text shows it unchanged.
            Level.text = SocialLoginModel.Friends[_friendId].Level.ToString();
        }
        else Destroy(gameObject);
    }

    private void SelfDestroy(string id)
    {
        if (_friendId.Contains("None"))
        {
            return;
        }
        if (_friendId == id)
        {
            Destroy(gameObject);
        }
    }
}
