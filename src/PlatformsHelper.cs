/// <summary>
/// Keeps the chosen login platform in PlayerPrefs under "MobilePlatformLogin". On first use the
/// static constructor stores Android when no value is saved, then loads the saved value as
/// CurrentPlatformLogin and resets LastPlatformLogin to None. SetPlatformLogin saves the new value,
/// moves the previous current platform into LastPlatformLogin and copies SocialLoginModel.Id into
/// LastMobileId. BuildPlatfrom is set only to Android, and IsFbLogIn compares the current platform
/// with Facebook.
/// </summary>
public static class PlatformsHelper
{
    static PlatformsHelper()
    {
        GetPlatformLogin();
        GetBuildingPlatform();
    }
    public static MobilePlatformLogin CurrentPlatformLogin { get; private set; }
    public static MobilePlatformLogin LastPlatformLogin { get; private set; }

    public static Platform BuildPlatfrom { get; private set; }

    static void GetPlatformLogin()
    {
        if (!UnityEngine.PlayerPrefs.HasKey("MobilePlatformLogin"))
            SetPlatformLogin(MobilePlatformLogin.Android);
        LastPlatformLogin = MobilePlatformLogin.None;
        CurrentPlatformLogin = (MobilePlatformLogin)UnityEngine.PlayerPrefs.GetInt("MobilePlatformLogin");
    }

    static void GetBuildingPlatform()
    {
        BuildPlatfrom = Platform.Android;
    }

    public static void SetPlatformLogin(MobilePlatformLogin platform)
    {
        UnityEngine.PlayerPrefs.SetInt("MobilePlatformLogin", (int)platform);
        LastPlatformLogin = CurrentPlatformLogin;
        SocialLoginModel.LastMobileId = SocialLoginModel.Id;
        CurrentPlatformLogin = platform;
    }
    public static bool IsFbLogIn()
    {
        return CurrentPlatformLogin == MobilePlatformLogin.Facebook;
    }
    public static bool IsPlatformDialogActive = false;
}
