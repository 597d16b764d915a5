/*
 * Runs the wheel-of-fortune screen. Start wires the buttons and popups. SpinClick starts Rotate,
 * which spins up, requests the result from the server mid-spin, then slows the wheel to the angle
 * of WoFModel.Index. ShowResults then branches on WoFModel.Action, and OK on a win updates the
 * cells through the static ChangeCellData event. The controller also listens to SocketController
 * jackpot events. When this player is named winner during a spin, it counts the shown jackpot up
 * instead of taking server values.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlveMex.Models;

public class WoFController : MonoBehaviour
{
    /// <summary>
    /// WoFCell instances subscribe while enabled. Every raise is null-checked, so having no cells
    /// is allowed.
    /// </summary>
    public static event ChageDataHandler ChangeCellData;
    public static event ResetDataHandler ResetCellData;
    
    /// <summary>
    /// Each frame the wheel turns by Speed / Divisor degrees. Example: Speed 300 with Divisor 150
    /// turns it 2 degrees per frame.
    /// </summary>
    [Range(120, 180)]
    public int Divisor = 150;
    [Range(1, 7)]
    public int JackpotModifier = 5;
    public RectTransform Wheel;
    [Range(-5, 360)]
    public float Speed;
    public Text Jackpot;
    public Text LastWin;
    public Text TotalWin;
    public Text CoinsWin;
    public Animator CoinsAnim;
    public WoFCell[] Cells;

    [Header("Buttons")]
    public Button SpinBtn;
    public Button OkBtn;
    public Button CollectBtn;

    [Header("POPUPS")]
    [Header("Start Popup")]
    public GameObject StartPopup;
    public Button PlayBtn;
    public Button TutorialBtn;

    [Header("Lose Popup")]
    public GameObject LosePopup;
    public Button TryAgainBtn;
    public Button LobbyBtn;

    [Header("Collect Popup")]
    public GameObject CollectPopup;
    public Button CollectAndExitBtn;
    public Text WonCoins;
    public Toggle ShareToggle;
    
    [Header("Jackpot Popup")]
    public GameObject JackpotPopup;
    public Text JackpotCoins;
    public Button JackpotCollect;
    public Toggle JackpotToggle;

    [Header("Tutorial Popups")]
    public GameObject[] TutorialPages;

    [Header("Sounds")]
    public AudioSource WinSound;

    private bool _jackpotWinner;
    /// <summary>
    /// Holds the last real jackpot value, and SetFakeJackpot counts up from it while a winning spin
    /// runs.
    /// </summary>
    private int _fakeJackpot;
    private Coroutine _jackpotCoroutine;
    private float _distance;
    private bool _isTutorial;
    private bool _isRotating;

	private void Start()
	{
        HeaderController.SetMobileHeaderCamera(Camera.main);

        ShareToggle.gameObject.SetActive(PlatformsHelper.IsFbLogIn());
        JackpotToggle.gameObject.SetActive(PlatformsHelper.IsFbLogIn());

        SpinBtn.onClick.AddListener(SpinClick);
        OkBtn.onClick.AddListener(OkClick);
        CollectBtn.onClick.AddListener(() =>
        {
            NetworkConnection.Instance.WoFCollect();
            // The format "#,##0" adds thousands separators, so a total of 12500 shows as "12,500".
            WonCoins.text = string.Format("YOU WON\n{0} COINS!", WoFModel.Instance.TotalWin.ToString("#,##0"));
            CollectPopup.SetActive(true);
        });

        CollectAndExitBtn.onClick.AddListener(()=> 
        {
            HeaderController.SetHeaderData(WoFModel.Instance.TotalWin, true);

            if (ShareToggle.isOn)
            {
                NetworkConnection.Instance.Share(FBShareType.WheelOfFortune);
            }

            HeaderController.BackToMenu();
        });

        JackpotCollect.onClick.AddListener(()=> 
        {
            HeaderController.SetHeaderData(WoFModel.Instance.TotalWin, true);

            if (JackpotToggle.isOn)
            {
                NetworkConnection.Instance.Share(FBShareType.WheelOfFortuneJackpot);
            }

            HeaderController.BackToMenu();
        });

        StartPopup.SetActive(true);
        PlayBtn.onClick.AddListener(()=>
        {
            StartPopup.SetActive(false);
        });
        TutorialBtn.onClick.AddListener(()=>
        {
            StartPopup.SetActive(false);
            TutorialPages[0].SetActive(true);

            _isTutorial = true;
        });

        LobbyBtn.onClick.AddListener(()=>
        {
            HeaderController.BackToMenu();
        });
        TryAgainBtn.onClick.AddListener(()=> 
        {
            // Another round is allowed only while WoFCount is positive. Otherwise the standard
            // offer popup opens with the WoF variant.
            if(WoFModel.Instance.WoFCount > 0)
            {
                ResetData();
                LosePopup.SetActive(false);
            }
            else
            {
                PopupsController.Instance.ShowPopup(PopupName.StandardOffer, () => StandardOfferPopup.Instance.ShowWoF());
            }
        });
        
        PopupsController.Instance.HideActivePopup(false);
	}

	private void OnEnable()
	{
        SocketController.UpdateJackpots += SetJackpot;
        SocketController.JackpotWinner += CheckJackpotWinner;
        SlotInstantiate.OnDestroyActiveSlot += SelfDestroy;
    }

    private void OnDestroy()
    {
        SocketController.UpdateJackpots -= SetJackpot;
        SocketController.JackpotWinner -= CheckJackpotWinner;
        SlotInstantiate.OnDestroyActiveSlot -= SelfDestroy;
    }

    private void SetJackpot(System.Collections.Generic.Dictionary<GameName, int> jackpot)
    {
        // While this player's winning spin is running, server values are ignored so the counting
        // display is not overwritten, and the counter is started only once. Otherwise the
        // dictionary must contain a WheelOfFortune entry.
        if (_isRotating && _jackpotWinner)
        {
            if(_jackpotCoroutine == null)
            {
                _jackpotCoroutine = StartCoroutine(SetFakeJackpot());
            }

            return;
        }

        Jackpot.text = jackpot[GameName.WheelOfFortune].ToString("#,##0") + "$";
        _fakeJackpot = jackpot[GameName.WheelOfFortune];
    }

    private void CheckJackpotWinner(int jackpot, string name, int gameId, string userId)
    {
        // Only a winner event for the wheel that carries this player's session id marks the spin
        // as a jackpot win.
        if (gameId == (int)GameName.WheelOfFortune && userId == MenuModel.Instance.SessionId)
        {
            _jackpotWinner = true;
        }
    }

    /// <summary>
    /// Adds 5 every second until the spin ends, then clears the handle so a later winning spin can
    /// start a new counter.
    /// </summary>
    private IEnumerator SetFakeJackpot()
    {
        while (_isRotating)
        {
            _fakeJackpot += 5;

            Jackpot.text = _fakeJackpot.ToString("#,##0") + "$";

            yield return new WaitForSeconds(1f);
        }

        _jackpotCoroutine = null;
    }

    private void SpinClick()
    {
        WinSound.Stop();

        SpinBtn.gameObject.SetActive(false);
        CollectBtn.interactable = false;

        if (_isTutorial)
        {
            TutorialPages[0].SetActive(false);
        }
        
        StartCoroutine(Rotate());
    }

    /// <summary>
    /// The cells are updated with the type of the cell the wheel stopped on. SetData(true, true)
    /// then shows Spin again and updates the total.
    /// </summary>
    private void OkClick()
    {
        if (_isTutorial)
        {
            _isTutorial = false;
            TutorialPages[1].SetActive(true);
        }

        if (ChangeCellData != null)
        {
            ChangeCellData(Cells[WoFModel.Instance.Index].Type);
        }

        StartCoroutine(SetData(true, true));
    }

    private IEnumerator Rotate()
    {
        _isRotating = true;

        // A windup of 10 frames, each lowering Speed by 5. Starting from 0, Speed reaches -50 and
        // the wheel briefly turns the other way.
        int timer = 10;
        while (timer > 0)
        {
            Speed -= 5;
            timer--;
            yield return null;
            Wheel.Rotate(-Vector3.forward * Speed / Divisor);
        }

        while (Speed < 300)
        {
            Speed += 5;
            yield return null;
            Wheel.Rotate(-Vector3.forward * Speed / Divisor);
        }

        // Asks the server for the result once the wheel is at full speed.
        NetworkConnection.Instance.GetWofData();

        // Keeps spinning until the server has answered and the wheel is back within 10 degrees of
        // the angle it had when the request was sent.
        var pos = Vector3.forward * Wheel.localRotation.eulerAngles.z;

        while (!NetworkConnection.IsGetServerRequest || Vector3.Distance(pos, Wheel.localRotation.eulerAngles) > 10)
        {
            Wheel.Rotate(-Vector3.forward * Speed / Divisor);
            yield return null;
        }

        // Spins until the wheel is at least 120 degrees from the target, leaving room for
        // ChangeSpeed to slow it.
        while (_distance < 120)
        {
            Wheel.Rotate(-Vector3.forward * Speed / Divisor);
            yield return null;

            CheckDistance();
        }

        while (ChangeSpeed())
        {
            Wheel.Rotate(-Vector3.forward * Speed / Divisor);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        ShowResults();        
    }

    private void CheckDistance()
    {
        // The target angle is Index * 18 degrees. The absolute difference of the euler z angles
        // lies in 0–360.
        _distance = Mathf.Abs(Wheel.localRotation.eulerAngles.z - (WoFModel.Instance.Index * 18));
    }

    private bool ChangeSpeed()
    {
        CheckDistance();

        // Outside 90 degrees the speed stays as it is. Inside it, speed shrinks with distance: at
        // 60 degrees Speed is 180, at 10 degrees 10*3 = 30 is under 50 so Speed is 50, and below
        // 0.3 degrees the wheel stops.
        if (_distance < 90)
        {
            if (_distance < 0.3f)
            {
                Speed = 0;
                return false;
            }

            Speed = _distance * 3 < 50 ? _distance * 5 : _distance * 3;
        }

        return true;
    }

    private void ShowResults()
    {
        switch (WoFModel.Instance.Action)
        {
            case Actions.WIN:
                WinSound.Play();
                StartCoroutine(SetData(false, false));
                break;
            case Actions.JACKPOT:
                StartCoroutine(JackpotCoinsAnim());
                JackpotPopup.SetActive(true);
                break;
            case Actions.LOSE:
                LosePopup.SetActive(true);
                break;
            case Actions.LASTWIN:
                // On a last win, the winnings are collected right away and the collect popup is
                // shown, with no OK step.
                NetworkConnection.Instance.WoFCollect();
                WonCoins.text = string.Format("YOU WON\n{0} COINS!", WoFModel.Instance.TotalWin.ToString("#,##0"));
                CollectPopup.SetActive(true);
                break;
        }

        // Clears the spin flags after every result, which stops SetFakeJackpot at its next check.
        _isRotating = false;

        _jackpotWinner = false;
    }

    private IEnumerator SetData(bool spinVisible, bool setTotal)
    {
        CoinsWin.text = "$" + WoFModel.Instance.Win.ToString("#,##0");

        SetWin(WoFModel.Instance.Win);
        // When spinVisible is false, the win animation and OK button appear and Spin stays hidden.
        // OK later calls this with true, which restores Spin and Collect after one second.
        CoinsAnim.SetBool("IsShow", !spinVisible);

        OkBtn.gameObject.SetActive(!spinVisible);

        yield return new WaitForSeconds(1f);

        SpinBtn.gameObject.SetActive(spinVisible);
        CollectBtn.interactable = spinVisible;

        if (setTotal)
        {
            SetTotalWin(WoFModel.Instance.TotalWin);
        }
    }

    private void SetWin(int value)
    {
        LastWin.text = string.Format("LAST WIN: {0}$", value.ToString("#,##0"));
    }

    private void SetTotalWin(int value)
    {
        TotalWin.text = string.Format("TOTAL WIN: {0}$", value.ToString("#,##0"));
    }

    private void ResetData()
    {
        if(ResetCellData != null)
        {
            ResetCellData();
        }

        SetTotalWin(0);
        SetWin(0);

        SpinBtn.gameObject.SetActive(true);
        CollectBtn.interactable = false;

        _jackpotCoroutine = null;
    }

    private IEnumerator JackpotCoinsAnim()
    {
        JackpotCoins.GetComponent<Animation>().PlayQueued("ShowWinLable");
        // Counts up in 100 equal steps, one per frame. The final line then sets the exact total,
        // because float steps can overshoot it. A total of 0 skips the loop.
        float delta = WoFModel.Instance.TotalWin / 100f;
        float current = 0;
        while (current < WoFModel.Instance.TotalWin)
        {
            current += delta;
            JackpotCoins.text = string.Format("{0}$", current.ToString("#,##0"));
            yield return null;
        }

        JackpotCoins.text = string.Format("{0}$", WoFModel.Instance.TotalWin.ToString("#,##0"));
        JackpotCoins.GetComponent<Animation>().PlayQueued("HideWinLable");
    }

    private void SelfDestroy()
    {
        // Destroys the whole root hierarchy of this screen when the active slot is destroyed.
        Destroy(transform.root.gameObject);
    }
}
