/*
 * Downloads a slot game's asset bundle and instantiates its prefab while a loading popup shows
 * progress. LoadAsset sets the loading graphics, requests slot data from the server and starts
 * LoadingAsset. That coroutine fetches the "Games" manifest for version hashes, loads the bundle
 * from cache or network and loads the prefab. It then waits for the server response before
 * instantiating the game and switching the header to game view; graphics are cleared on disable.
 */
using System;
using System.Collections;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.UI;

public class SlotInstantiate : MonoBehaviour {

    private static SlotInstantiate _instance;

    /// <summary>
    /// Raised by DestroyActiveSlot when it has subscribers.
    /// </summary>
    public static Action OnDestroyActiveSlot;

    public GameObject PopupsHolder;
    public GameObject LoadingPanel;

    public Image ProgressBar;
    public Image SlotBackground;
    public Image SlotIcon;
    public Text ProgressTxt;

    public Material BackgroundMaterial;
    public Camera PopupsCamera;

    private AssetBundleManifest _slotManifest;
    private Animation _iconAnim;
    private Material _backMaterial;

    /// <summary>
    /// The download and unpack phases are kept separately and summed into the bar.
    /// </summary>
    private float _loadingProgress;
    private float _unpackingProgress;
    private AssetBundle _loadedBundle;

    /// <summary>
    /// The {0} placeholder takes a lowercase game name, or "Games" for the manifest bundle.
    /// </summary>
    private const string _assetsUrl = "https://assets.example/slots/GoldenGame/prod/Assets/Android/Games/{0}";


    public static SlotInstantiate Instance {
        get { return _instance; }
    }

    private void Awake() {
        _instance = this;
        _iconAnim = SlotIcon.GetComponent<Animation>();

        // A copy keeps SetTexture from altering the shared material asset.
        if (BackgroundMaterial) {
            SlotBackground.material = new Material(BackgroundMaterial);
            _backMaterial = SlotBackground.material;
        }

        HeaderController.OnSetLobbyView += UnloadLoadedBundle;
    }

    private void OnDisable() {
        ClearGraphics();
    }

    private void OnDestroy() {
        HeaderController.OnSetLobbyView -= UnloadLoadedBundle;
    }

    public void ShowGameLoading() {
        PopupsController.Instance.ShowLocalPopup(PopupName.SlotLoading, LoadingPanel);
    }

    public void LoadAsset(GameName gameName) {
        SetGraphics(gameName);
        // Bundle names are the lowercase GameName names.
        StartCoroutine(LoadingAsset(Enum.GetName(typeof(GameName), gameName).ToLower()));
        // The slot data request runs alongside the download, and LoadingAsset waits on
        // IsGetServerRequest before instantiating.
        NetworkConnection.Instance.GetSlotData();
    }

    private IEnumerator LoadingAsset(string assetName) {
        bool isCached = false;

        _loadingProgress = 0;
        _unpackingProgress = 0;

        // The panel is shown through the popup queue unless it is already up.
        if (!LoadingPanel.activeSelf) {
            PopupsController.Instance.ShowLocalPopup(PopupName.SlotLoading, LoadingPanel);
        }
        HeaderController.SetMobileHeaderCamera(PopupsCamera);
        SetProgressInfo(0);
        SetPlayIconAnim(true);
        // The whole menu hierarchy is hidden while the slot loads.
        MainMenuController.Instance.transform.root.gameObject.SetActive(false);
        yield return null;

        // The manifest bundle is fetched again on every load.
        using (WWW www = new WWW(string.Format(_assetsUrl, "Games"))) {
            while (!www.isDone) {
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error)) {
                PopupsController.Instance.ShowLostConnection();
                yield break;
            }

            _slotManifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

            yield return null;
            www.assetBundle.Unload(false);
        }

        // Caching must be ready before cached versions can be queried or loaded.
        while (!Caching.ready) {
            yield return null;
        }

        // Whether the bundle is cached decides how the bar splits between download and unpacking.
        isCached = Caching.IsVersionCached(string.Format(_assetsUrl, assetName), _slotManifest.GetAssetBundleHash(assetName));

        GameObject asset;
        using (WWW loadAsset = WWW.LoadFromCacheOrDownload(string.Format(_assetsUrl, assetName), _slotManifest.GetAssetBundleHash(assetName))) {
            while (!loadAsset.isDone) {
                SetProgressInfo(loadAsset.progress, isCached, true);
                yield return null;
            }
            yield return null;

            if (!string.IsNullOrEmpty(loadAsset.error)) {
                PopupsController.Instance.ShowLostConnection();
                DebugLogs.DebuggerLineAdd(loadAsset.error, true, true);
                yield break;
            }

            AssetBundleRequest request = loadAsset.assetBundle.LoadAssetWithSubAssetsAsync(assetName);

            while (!request.isDone) {
                SetProgressInfo(request.progress, isCached, false);
                yield return null;
            }

            asset = request.asset as GameObject;
            loadAsset.assetBundle.Unload(false);
            _loadedBundle = loadAsset.assetBundle;
        }

        SetProgressInfo(1);
        SetPlayIconAnim(false);

        // Blocks until NetworkConnection flags that the server response has arrived.
        yield return new WaitWhile(() => !NetworkConnection.IsGetServerRequest);
        Instantiate(asset);
        asset = null;

        // Every game except WheelOfFortune also gets the shared mobile interface.
        if (SlotData.Instance.GameId != (int)GameName.WheelOfFortune) {
            Instantiate(ResourcesHolder.GetPrefab("MobileSlotInterface"));
        }

        HeaderController.SetGameView();
    }

    private void SetPlayIconAnim(bool animPlay) {
        if (animPlay) {
            _iconAnim.PlayQueued(_iconAnim.clip.name);
        } else {
            // Stopping can leave the icon mid-scale, so its scale is reset.
            _iconAnim.Stop();
            SlotIcon.transform.localScale = Vector2.one;
        }
    }

    /// <summary>
    /// When not cached, each phase fills half the bar, so download at 0.8 and unpacking at 0.5 give
    /// 0.4 + 0.25 = 65%; when cached, each phase's raw progress is used.
    /// </summary>
    private void SetProgressInfo(float progress, bool isCached, bool isLoading) {
        if (isLoading) {
            if (isCached) {
                _loadingProgress = progress;
            } else {
                _loadingProgress = progress / 2;
            }
        } else {
            if (isCached) {
                _unpackingProgress = progress;
            } else {
                _unpackingProgress = progress / 2;
            }
        }

        SetProgressInfo(_loadingProgress + _unpackingProgress);
    }

    private void SetProgressInfo(float progress) {
        // The "00" format pads the number, so 0.05 gives "05%" and 1 gives "100%".
        ProgressTxt.text = string.Format("{0}%", (progress * 100).ToString("00"));
        ProgressBar.fillAmount = progress;
    }

    public void SetGraphics(GameName name) {
        SlotIcon.sprite = ResourcesHolder.GetCurrentIcon(name);
        ProgressBar.sprite = SlotsHolder.GetLoadingFill(name);
        SlotBackground.sprite = SlotsHolder.GetLoadingBackground(name);

        if (_backMaterial) {
            // Mirrors the background sprite's texture into the material copy.
            _backMaterial.SetTexture("_Text1", SlotBackground.sprite.texture);
        }
    }

    /// <summary>
    /// Subscribed to HeaderController.OnSetLobbyView in Awake; it drops the bundle reference and
    /// forces a garbage collection.
    /// </summary>
    public void UnloadLoadedBundle() {
        if (_loadedBundle != null) {
            _loadedBundle.Unload(true);
            _loadedBundle.Unload(false);
            _loadedBundle = null;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Dropping the sprite references before UnloadUnusedAssets lets their textures be freed.
    /// </summary>
    private void ClearGraphics() {
        SlotIcon.sprite = null;
        ProgressBar.sprite = null;
        SlotBackground.sprite = null;

        if (_backMaterial) {
            _backMaterial.SetTexture("_Text1", null);
        }

        Resources.UnloadUnusedAssets();
    }

    public static void DestroyActiveSlot() {
        if (OnDestroyActiveSlot != null) {
            OnDestroyActiveSlot();
        }
    }
}
