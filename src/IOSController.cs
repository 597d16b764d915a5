/*
 * On enable, uses the device identifier and name as the player identity, connects to the server,
 * and flags social login done.
 */
using System.Timers;
using UnityEngine;

public class IOSController : MonoBehaviour
{
    private void OnEnable()
    {          
        SocialLoginModel.Id = SystemInfo.deviceUniqueIdentifier;
        SocialLoginModel.Name = SystemInfo.deviceName;

        NetworkConnection.Instance.Connect();

        MenuModel.Instance.IsFacebookConnect = true;
    }
}
