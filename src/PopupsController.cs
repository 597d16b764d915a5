/*
 * Shows popups one at a time from a queue, downloading each popup prefab from an asset bundle the
 * first time it is needed. ShowPopup enqueues a name and starts its download. ShowPopupsQueue
 * waits for the prefab, instantiates it under PopupsHolder and runs its callback, then waits until
 * that copy is destroyed or deactivated, usually through HideActivePopup, before showing the next.
 * Downloads share one lazily loaded bundle manifest for version hashes, while lost-connection and
 * another-device popups bypass the queue.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using AlveMex.Models;
using UnityEngine;

public class PopupsController : MonoBehaviour {

    private static PopupsController _instance;

    public GameObject PopupsHolder;
    public GameObject LoadingAppGO;
    public GameObject PopupsLoadingAnimGO;
    public GameObject WaitForLoading;
    public GameObject LostConnection;
    public GameObject AnotherDeviceConnection;

    /// <summary>
    /// Holds loaded prefabs, or scene objects registered by ShowLocalPopup, by name; the queue
    /// shows copies of them.
    /// </summary>
    private Dictionary<PopupName, GameObject> _popups;
    /// <summary>
    /// Pending names with optional callbacks, in request order; a name queued twice is shown twice.
    /// </summary>
    private Queue<KeyValuePair<PopupName, Action>> _popupsKeysQueue;
    private PopupName _activePopupName;
    private GameObject _activePopupObj;

    /// <summary>
    /// Set while LoadManifest runs, so concurrent downloads wait for it instead of fetching the
    /// manifest again.
    /// </summary>
    private bool _loadingManifest;
    private AssetBundleManifest _bundleManifest;
    /// <summary>
    /// Holds one download coroutine per name; DownloadPopup starts no other while an entry exists.
    /// </summary>
    private Dictionary<PopupName, Coroutine> _loadingRoutines;
    /// <summary>
    /// Used as a set of names whose bundle is being fetched; the values are never read.
    /// </summary>
    private Dictionary<PopupName, string> _downloadingPopup;

    /// <summary>
    /// If one of these popups is active, ClearPopupsList leaves its object in place.
    /// </summary>
    private readonly List<PopupName> _staticPopups = new List<PopupName>() { 
        PopupName.CouponPrize,
        PopupName.DailyBonusEndShare,
        PopupName.DailyBonusStartShare,
        PopupName.Gifts,
        PopupName.Leaderboard,
        PopupName.LevelUp,
        PopupName.LowMoneyLevelShare,
        PopupName.OpenGame,
        PopupName.OpenGameOffer,
        PopupName.SlotLoading,
        PopupName.Tutorial,
        PopupName.MiniGame
    };

    public static PopupsController Instance {
        get { return _instance; }
    }

    [HideInInspector]
    public bool Showing {
        get; private set;
    }

    private void Awake() {
        _instance = this;
        _popupsKeysQueue = new Queue<KeyValuePair<PopupName, Action>>();
        _popups = new Dictionary<PopupName, GameObject>();
        _downloadingPopup = new Dictionary<PopupName, string>();
        _loadingRoutines = new Dictionary<PopupName, Coroutine>();
        Showing = false;

        // These are static events, so they are removed again in OnDestroy so they no longer reach
        // a destroyed instance.
        SocketController.AnotherDeviceConnected += ShowAnotherDeviceConnection;
        NetworkConnection.RequestStatusEvent += ShowLostConnection;
    }

    private void OnDestroy() {
        SocketController.AnotherDeviceConnected -= ShowAnotherDeviceConnection;
        NetworkConnection.RequestStatusEvent -= ShowLostConnection;
    }

    /// <summary>
    /// With isDownload, the caches are reset and the start popups are only prefetched; otherwise
    /// they are queued for display.
    /// </summary>
    public void ShowStartPopups(bool isDownload) {
        if (isDownload) {
            ClearPopupsList();
        }

        foreach (int name in MenuModel.Instance.StartPopups) {
            if (isDownload) {
                DownloadPopup((PopupName)name);
            } else {
                ShowPopup((PopupName)name);
            }
        }
    }

    /// <summary>
    /// Acts on the last object the queue showed; the queue moves on once that object is destroyed
    /// or inactive.
    /// </summary>
    public void HideActivePopup(bool isDestroy = true) {
        if (isDestroy) {
            Destroy(_activePopupObj);
        } else {
            _activePopupObj.SetActive(false);
        }
    }

    /// <summary>
    /// Registers the given object once per name, either as is or as a hidden copy under
    /// PopupsHolder, then queues it like a downloaded popup.
    /// </summary>
    public void ShowLocalPopup(PopupName name, GameObject popup, bool isInstantiate = false, Action callback = null) {
        if (!_popups.ContainsKey(name)) {
            if (!isInstantiate) {
                _popups.Add(name, popup);
            } else {
                _popups.Add(name, Instantiate(popup, PopupsHolder.transform, false));
                _popups[name].SetActive(false);
            }
        }
        ShowPopup(name, callback);
    }

    /// <summary>
    /// Only drops the registry entry so the next ShowLocalPopup registers afresh; no object is
    /// destroyed.
    /// </summary>
    public void DestroyLocalPopup() {
        if (_popups.Keys.Contains(_activePopupName)) {
            _popups.Remove(_activePopupName);
        }
    }

    public void ShowPopups(PopupName[] popups, Action callback = null) {
        for (int i = 0; i < popups.Length; i++) {
            ShowPopup(popups[i], callback);
        }
    }

    /// <summary>
    /// A coroutine is started only when none is running; a running one picks up new entries from
    /// the queue.
    /// </summary>
    public void ShowPopup(PopupName name, Action callback = null) {
        PopupsHolder.SetActive(true);
        _popupsKeysQueue.Enqueue(new KeyValuePair<PopupName, Action>(name, callback));
        DownloadPopup(name);

        if(!Showing) {
            StartCoroutine(ShowPopupsQueue());
        }
    }

    private IEnumerator ShowPopupsQueue() {
        Showing = true;
        // Yielding one frame lets further ShowPopup calls in the same frame join the queue before
        // the first popup is shown.
        yield return null;

        while (_popupsKeysQueue.Count > 0) {
            yield return new WaitWhile(() => PlatformsHelper.IsPlatformDialogActive);

            KeyValuePair<PopupName, Action> popupWithCallback = _popupsKeysQueue.Dequeue();
            _activePopupName = popupWithCallback.Key;

            // A name with address "None" and nothing registered has no source, so it is skipped.
            if (!_popups.ContainsKey(_activePopupName) && MenuModel.Instance.PopupsAddress[_activePopupName].Equals("None")) {
                continue;
            }

            // Continues once the prefab is present or its download is no longer marked as in
            // progress.
            yield return new WaitUntil(() => _popups.ContainsKey(_activePopupName) || !_downloadingPopup.ContainsKey(_activePopupName));

            // SlotLoading is the registered scene panel itself, so it is activated rather than
            // copied.
            if (_activePopupName == PopupName.SlotLoading) {
                _popups[_activePopupName].SetActive(true);
                _activePopupObj = _popups[_activePopupName];
            } else if (_popups.ContainsKey(_activePopupName) && _popups[_activePopupName] != null) {
                _activePopupObj = Instantiate(_popups[_activePopupName], PopupsHolder.transform, false);
                PopupsLoadingAnimGO.SetActive(false);
            } else {
                continue;
            }

            // The callback runs at the end of the frame, after the copy's Awake and OnEnable have
            // run.
            yield return new WaitForEndOfFrame();
            if(popupWithCallback.Value != null) {
                popupWithCallback.Value();
            }

            // CheckPopupStatus returns false for a destroyed object, which ends the wait.
            yield return new WaitWhile(() => CheckPopupStatus(_activePopupObj));

            PopupsLoadingAnimGO.SetActive(true);

            if (_popupsKeysQueue.Count > 0) {
                // Leaves a half-second gap between consecutive popups.
                yield return new WaitForSeconds(0.5f);
            }
        }

        Showing = false;
        PopupsLoadingAnimGO.SetActive(true);
        PopupsHolder.SetActive(false);
    }

    private bool CheckPopupStatus(GameObject popup) {
        if (popup == null) {
            return false;
        }

        return popup.activeSelf;
    }

    public void DownloadPopup(PopupName name) {
        if(!_loadingRoutines.ContainsKey(name)) {
            _loadingRoutines.Add(name, StartCoroutine(LoadingPopup(name)));
        }
    }

    private IEnumerator LoadingPopup(PopupName name) {
        if (name == PopupName.None || _popups.ContainsKey(name) || _downloadingPopup.ContainsKey(name) || MenuModel.Instance.PopupsAddress[name] == "None") {
            yield break;
        }

        _downloadingPopup.Add(name, string.Empty);

        // For example, "a/Popups/Menu/DailyBonus" splits into "a" and "Menu/DailyBonus"; the last
        // part becomes "menu/dailybonus", giving the url "a/Popups/menu/dailybonus". That
        // lowercase name keys the manifest hash, and its last segment, "dailybonus", names the
        // asset.
        string[] addressParts = MenuModel.Instance.PopupsAddress[name].Split(new string[] { "/Popups/" }, StringSplitOptions.RemoveEmptyEntries);
        string popupName = addressParts.Last().ToLower();
        addressParts[addressParts.Length-1] = popupName;
        string url = string.Join("/Popups/", addressParts);

        // The manifest is fetched once and shared; if the fetch fails it stays null and this
        // download gives up.
        if(_bundleManifest == null) {
            if(!_loadingManifest) {
                yield return StartCoroutine(LoadManifest());
            } else {
                yield return new WaitWhile(() => _loadingManifest);
            }
            if (_bundleManifest == null) {
                yield break;
            }
        }

        // With the manifest hash, a cached bundle of the same version is reused instead of
        // downloaded.
        using (WWW loadAsset = WWW.LoadFromCacheOrDownload(url, _bundleManifest.GetAssetBundleHash(popupName))) {
            yield return loadAsset;

            if (!string.IsNullOrEmpty(loadAsset.error)) {
                ShowLostConnection();
                DebugLogs.DebuggerLineAdd(string.Format("Popup {0} EROR: {1}", name, loadAsset.error), false, true, true);
                yield break;
            }

            _popups.Add(name, (GameObject)loadAsset.assetBundle.LoadAssetWithSubAssetsAsync(popupName.Split('/').Last()).asset);

            _downloadingPopup.Remove(name);
            _loadingRoutines.Remove(name);
            // Unload(false) frees the bundle but keeps the prefab already loaded from it.
            loadAsset.assetBundle.Unload(false);
        }
    }

    private IEnumerator LoadManifest() {
        _loadingManifest = true;
        // The manifest bundle's url is the manifest file's url with ".manifest" removed.
        using (WWW www = new WWW(MenuModel.Instance.PopupsManifestUrl.Replace(".manifest", string.Empty))) {
            yield return www;

            if (!string.IsNullOrEmpty(www.error)) {
                ShowLostConnection();
                _loadingManifest = false;
                yield break;
            }

            _bundleManifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

            yield return null;
            www.assetBundle.Unload(false);
        }
        _loadingManifest = false;
    }

    public void ShowLostConnection() {
        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.NoInternetConnection);
        PopupsHolder.SetActive(true);
        Instantiate(LostConnection, PopupsHolder.transform, false);
    }

    /// <summary>
    /// Handler for RequestStatusEvent; statuses other than LostConnection are ignored.
    /// </summary>
    private void ShowLostConnection(NetworkConnection.RequestStatus requestStatus) {
        if(requestStatus == NetworkConnection.RequestStatus.LostConnection) {
            ShowLostConnection();
        }
    }

    public void ShowAnotherDeviceConnection() {
        PopupsHolder.SetActive(true);
        Instantiate(AnotherDeviceConnection, PopupsHolder.transform, false);
    }

    /// <summary>
    /// The holder is not toggled while the queue is showing popups.
    /// </summary>
    public void SetPopupsActivity(bool isOn) {
        if (!Showing && !LoadingAppGO) {
            PopupsHolder.SetActive(isOn);
        }
    }

    /// <summary>
    /// Stops every running download and empties the queue and caches, so later requests download
    /// afresh.
    /// </summary>
    public void ClearPopupsList() {
        if (!_staticPopups.Contains(_activePopupName)) {
            Destroy(_activePopupObj);
        }

        foreach (PopupName name in _loadingRoutines.Keys) {
            if(_loadingRoutines[name] != null) {
                StopCoroutine(_loadingRoutines[name]);
            }
        }

        _loadingRoutines.Clear();
        _downloadingPopup.Clear();
        _popupsKeysQueue.Clear();
        _popups.Clear();
    }
}
