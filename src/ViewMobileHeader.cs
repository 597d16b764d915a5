/*
 * Mobile header that extends the base view with a lobby button for leaving a game, a VIP button,
 * and a panel that counts down the VipX2 bonus. On Awake it points its canvas at the main camera
 * and then follows later camera changes. It swaps the lobby and VIP buttons on game and lobby view
 * events and refreshes the countdown from the socket timer event. OnDestroy removes every
 * subscription made in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewMobileHeader : ViewHeaderBase
{
    public Canvas RootCanvas;
    public Button LobbyBtn;
    public Button VipBtn;

    [Header("X2 Info")] 
    public GameObject X2Panel;
    public Text X2TimeText;

    public void SetMobileHeaderCamera(Camera cam)
    {
        RootCanvas.worldCamera = cam;
    }

    protected override void Awake()
    {
        // The base Awake runs first, so the shared header wiring and subscriptions are already in
        // place.
        base.Awake();

        LobbyBtn.onClick.AddListener(HeaderController.BackToMenu);
        VipBtn.onClick.AddListener(
            () =>
                {
                    NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.VipClick);
                    PopupsController.Instance.ShowPopup(PopupName.VipX2, null);
                });

        // The canvas starts on the main camera; HeaderController.OnChangeHeaderCamera can point it
        // at another camera later.
        SetMobileHeaderCamera(Camera.main);

        HeaderController.OnDisableLobbyBtn += DisableLobbyBtn;
        HeaderController.OnChangeHeaderCamera += SetMobileHeaderCamera;

        HeaderController.OnSetGameView += SetGameView;
        HeaderController.OnSetLobbyView += SetLobbyView;

        SocketController.UpdateTimers += ShowX2Info;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        HeaderController.OnChangeHeaderCamera -= SetMobileHeaderCamera;
        HeaderController.OnDisableLobbyBtn -= DisableLobbyBtn;

        HeaderController.OnSetGameView -= SetGameView;
        HeaderController.OnSetLobbyView -= SetLobbyView;

        SocketController.UpdateTimers -= ShowX2Info;
    }

    private void DisableLobbyBtn(bool isInteractable)
    {
        // Passes the flag straight through: true makes the button clickable and false disables it.
        LobbyBtn.interactable = isInteractable;
    }

    private void SetGameView()
    {
        LobbyBtn.gameObject.SetActive(true);
        VipBtn.gameObject.SetActive(false);
    }

    private void SetLobbyView()
    {
        LobbyBtn.gameObject.SetActive(false);
        VipBtn.gameObject.SetActive(true);
    }

    private void ShowX2Info(Dictionary<PopupName, int> timers)
    {
        // Shows the panel only while a positive VipX2 timer exists; a missing or zero entry hides
        // it.
        if(timers.ContainsKey(PopupName.VipX2) && timers[PopupName.VipX2] > 0)
        {
            if (!X2Panel.activeSelf) X2Panel.SetActive(true);
            // For example, 90061 seconds gives "1 Day 01:01:01"; any other day count, including 0,
            // uses "Days".
            X2TimeText.text = System.TimeSpan.FromSeconds(timers[PopupName.VipX2]).Days + " " + (System.TimeSpan.FromSeconds(timers[PopupName.VipX2]).Days != 1 ? "Days" : "Day") + " " +
                              string.Format(@"{0:HH:mm:ss}", new System.DateTime(System.TimeSpan.FromSeconds(timers[PopupName.VipX2]).Ticks));
        }
        else if (X2Panel.activeSelf) X2Panel.SetActive(false);
    }
}
