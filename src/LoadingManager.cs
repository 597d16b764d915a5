/*
 * Base controller for the loading scene, reachable through the static Instance set in Awake. Once
 * MenuModel reports both network and Facebook connected, StartPoint runs a coroutine that waits
 * for the main menu to be Loaded. The coroutine then spawns the header, shows the start popups,
 * switches the header to lobby view, turns popups off and destroys the loader.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class LoadingManager : MonoBehaviour
{
    private static LoadingManager _instance;

    public Camera Camera;
    public GameObject HeaderPrefab;

    private Coroutine _startApp;

    private string _headerName = "MobileHeaderCanvas";

    public static LoadingManager Instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;
        _startApp = null;
        MenuModel.Instance.CheckSound();
    }

    public virtual void StartPoint()
    {
        // The _startApp check keeps repeated calls from starting a second entry coroutine.
        if (MenuModel.Instance.IsNetworkConnect && MenuModel.Instance.IsFacebookConnect && _startApp == null)
            _startApp = StartCoroutine(EnterToApp());
    }

    IEnumerator EnterToApp()
    {
        yield return new WaitUntil(() => MainMenuController.Loaded);

        Instantiate(HeaderPrefab);

        PopupsController.Instance.ShowStartPopups(false);
        HeaderController.SetLobbyView();

        PopupsController.Instance.SetPopupsActivity(false);
        Destroy(gameObject);
    }
}
