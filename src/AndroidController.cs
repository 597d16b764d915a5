/*
 * On enable, registers itself as the static instance. With LoginWithGooglePlayService off, it uses
 * the device's unique identifier as both id and name, connects through NetworkConnection and sets
 * the menu's Facebook-connect flag.
 */
using UnityEngine;

public class AndroidController : MonoBehaviour
{
    public bool LoginWithGooglePlayService;
    private static AndroidController _instance;
    public static AndroidController Instance { get { return _instance; } }
    void OnEnable()
    {
        _instance = this;
        if (LoginWithGooglePlayService)
        {
        }
        else
        {
            SocialLoginModel.Id = SystemInfo.deviceUniqueIdentifier;
            SocialLoginModel.Name = SocialLoginModel.Id;
            NetworkConnection.Instance.Connect();
            MenuModel.Instance.IsFacebookConnect = true;
        }
    }
    private void LoginCallback(bool isSucces)
    {
    }
}
