/*
 * Slide-in friends panel. On enable it snaps the panel below the mask and tweens it up over one
 * second. Any of the three close buttons slides it back down and then deactivates the object.
 * Start fills the scroll list with one FriendItem per known friend, and friends added later arrive
 * through the add-friend event. The invite button logs analytics, hides the panel and opens the
 * Facebook invite.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WebFriendsHolder : MonoBehaviour 
{
    public ScrollRect   FriendsScroll;
    public FriendItem   FriendPrefab;
    public Button       CloseBtn;
    public Button       CloseBtnCross;
    public Button       CloseBtnBg;
    public Button       InviteFriendFacebook;
    public RectTransform    Mask;
    public RectTransform    FriendsPanel;

    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so friends added while the panel is hidden
        // still get rows; the handler is removed only on destroy.
        FacebookController.AddFriendEvent += AddFriend;
    }

    private void OnEnable()
    {
        CloseBtnBg.gameObject.SetActive(true);
        // Duration 0 places the panel at once at 1.2 mask heights down; a mask 500 high gives y =
        // -600.
        FriendsPanel.DOLocalMoveY(Mask.rect.height * -1.2f, 0);
        FriendsPanel.DOLocalMoveY(0, 1f);
    }


    private void OnDestroy()
    {
        FacebookController.AddFriendEvent -= AddFriend;
    }

    private void Start () 
    {
        InviteFriendFacebook.onClick.AddListener(() =>
        {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.InviteFriendsClick);
            gameObject.SetActive(false);
            FacebookController.Instance.SendInvite();
        });

        CloseBtn.onClick.AddListener(CloseWindow);
        CloseBtnCross.onClick.AddListener(CloseWindow);
        CloseBtnBg.onClick.AddListener(CloseWindow);
        SetFriends();
	}

    private void CloseWindow()
    {
        // A close while any tween on the panel runs is ignored, so clicking during the opening
        // slide or clicking twice does not start a competing tween.
        if (!DOTween.IsTweening(FriendsPanel))
        {
            CloseBtnBg.gameObject.SetActive(false);
            FriendsPanel.DOLocalMoveY(Mask.rect.height * -1.2f, 1f).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }        
    }

    protected void SetFriends()
    {
        // Runs once from Start; rows whose id is missing from Friends destroy themselves inside
        // SetInfo.
        foreach (string id in SocialLoginModel.Friends.Keys)
        {
            Transform friend = Instantiate(FriendPrefab.gameObject).transform;
            friend.SetParent(FriendsScroll.content, false);
            friend.GetComponent<FriendItem>().SetInfo(id);
        }
    }

    /// <summary>
    /// Builds the same row as SetFriends for one id raised by the add-friend event.
    /// </summary>
    protected void AddFriend(string id)
    {
        Transform friend = Instantiate(FriendPrefab.gameObject).transform;
        friend.SetParent(FriendsScroll.content, false);
        friend.GetComponent<FriendItem>().SetInfo(id);
    }
}
