/*
 * Joins the slots, the popups and the headers. Slots and popups tell it what changed; the headers
 * (ViewHeaderBase and the mobile and web headers), SlotInstantiate and ResourcesHolder follow its
 * events. BackToMenu leaves the open slot for the lobby.
 */
using UnityEngine;

public delegate void ChangeHeaderDataHandler(int coins, bool isAnimBalance, bool isUpdateFromCoins, bool playCoinsSound);
public delegate void HeaderEventHandler();
public delegate void LobbyBtnHandler(bool isInteractable);
public delegate void HeaderCameraHandler(Camera camera);

public static class HeaderController
{
    public static event ChangeHeaderDataHandler OnChangeHeaderData;
    public static event HeaderEventHandler OnChangeExperience;
    public static event LobbyBtnHandler OnDisableLobbyBtn;
    public static event HeaderCameraHandler OnChangeHeaderCamera;
    public static event HeaderEventHandler OnPlayPigAnim;
    public static event HeaderEventHandler OnSetGameView;
    public static event HeaderEventHandler OnSetLobbyView;

    /// <summary>
    /// Shows the balance. With isAnimBalance the headers count up by coins, to the balance or,
    /// with isUpdateFromCoins, to the shown balance plus coins; exp plays the coins sound with it
    /// (a caller that plays its own sound passes false).
    /// </summary>
    public static void SetHeaderData(int coins = 0, bool isAnimBalance = false, bool isUpdateFromCoins = false, bool exp = true)
    {
        if (OnChangeHeaderData != null)
            OnChangeHeaderData(coins, isAnimBalance, isUpdateFromCoins, exp);
    }

    public static void UpdateExpAndLevel()
    {
        if (OnChangeExperience != null)
            OnChangeExperience();
    }

    public static void EnableLobbyBtn(bool isEnable)
    {
        if (OnDisableLobbyBtn != null)
            OnDisableLobbyBtn(isEnable);
    }

    public static void SetMobileHeaderCamera(Camera camera)
    {
        if (OnChangeHeaderCamera != null)
            OnChangeHeaderCamera(camera);
    }

    public static void ShowPigMoneyBoxCoinsAnim()
    {
        if (OnPlayPigAnim != null)
            OnPlayPigAnim();
    }

    /// <summary>
    /// Opens the store: the standard offer on its coins tab.
    /// </summary>
    public static void ShowBuyCoinsPopup()
    {
        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.BuyCoinsClick);
        PopupsController.Instance.ShowPopup(PopupName.StandardOffer,
            () => { StandardOfferPopup.Instance.ShowCoins(); });
    }

    public static void ShowMoneyIsOverPopup()
    {
        PopupsController.Instance.ShowPopup(PopupName.NoMoreMoney);
    }

    public static void SetGameView()
    {
        if (OnSetGameView != null)
            OnSetGameView();
    }

    public static void SetLobbyView()
    {
        if (OnSetLobbyView != null)
            OnSetLobbyView();
    }

    /// <summary>
    /// Destroys the open slot (or wheel) and its interface.
    /// </summary>
    public static void DestroyCurrentSlot()
    {
        SlotInstantiate.DestroyActiveSlot();
    }

    /// <summary>
    /// Leaves the open slot: destroys it, shows the lobby that SlotInstantiate hid, switches the
    /// headers to the lobby view (which also unloads the slot's bundle and symbols) and asks the
    /// server for the player's data after the slot.
    /// </summary>
    public static void BackToMenu()
    {
        DestroyCurrentSlot();
        MainMenuController.Instance.transform.root.gameObject.SetActive(true);
        SetLobbyView();
        NetworkConnection.Instance.GetUpdatedData(exitFromSlot: true);
    }
}
