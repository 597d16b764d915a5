/*
 * Chooses which login object to show from the stored platform login, and switches between Facebook
 * and Android login. Each switch stores the new platform through PlatformsHelper and then reloads
 * the start scene, so Start applies the new choice on the next load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlatformsController : MonoBehaviour
{
    #region Public Variables

    private static PlatformsController _instance;
    public static PlatformsController Instance
    {
        get { return _instance; }
    }

    public GameObject FacebookLoginGO;
    public GameObject AndroidLoginGO;
    public GameObject IOSLoginGO;

    #endregion

    #region Private Methods

    void Start()
    {
        _instance = this;
        ActivatedPlatformLogin();
    }

    void ActivatedPlatformLogin()
    {
        if (PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Android)
        {
            AndroidLoginGO.SetActive(true);
        }
        else
        {
            FacebookLoginGO.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// The first call only reveals the Facebook login object; a call made while it is already shown
    /// starts Facebook initialisation.
    /// </summary>
    public void TryFacebookLogin()
    {
        if (FacebookLoginGO.activeSelf)
        {
            FacebookController.Instance.FBInit();
        }
        else
        {
            FacebookLoginGO.SetActive(true);
        }
    }

    public void FacebookLoginCanceled()
    {
        FacebookLoginGO.SetActive(false);
        FacebookLogOut();
    }

    public void ChangePlatformToFacebook()
    {
        PlatformsHelper.SetPlatformLogin(MobilePlatformLogin.Facebook);
        ReloadApplication();
    }

    public void FacebookLogOut()
    {
        FacebookController.Instance.LogOut();
        PlatformsHelper.SetPlatformLogin(MobilePlatformLogin.Android);
        ReloadApplication();
    }

    /// <summary>
    /// Deactivates every active camera and destroys the whole hierarchy that holds the network
    /// connection before the start scene is loaded again.
    /// </summary>
    public static void ReloadApplication()
    {
        Resources.UnloadUnusedAssets();
        Camera[] cameras = FindObjectsOfType<Camera>();
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].gameObject.SetActive(false);
        }
        Destroy(NetworkConnection.Instance.transform.root.gameObject);
        SceneManager.LoadScene("MobileStartPoint");
    }
}
