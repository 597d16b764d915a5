/*
 * The coins effects over the header: a coins shower while a big-win or jackpot popup is up, and,
 * when its coins are collected (or free spins or a level-up bonus are paid), a flight of coins to
 * the balance (FX_CoinsMove, whose template holds the balance as its target). Also the coins
 * sound of the balance's count-up.
 */
using System.Collections;
using AlveMex.FX;
using UnityEngine;

public class CoinsAnimationsController : MonoBehaviour
{
    private static CoinsAnimationsController _instance;

    public static CoinsAnimationsController Instance { get { return _instance; } }

    public GameObject BigWinAnim;
    public GameObject JackpotAnim;

    [Header("Coins to the balance")]
    public FX_CoinsMove CoinsMove;
    [Range(0.5f, 5f)]
    public float CoinsMoveTime = 2f;

    public AudioSource CoinsSound;

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    public void PlayBigWinAnim(bool isPlay)
    {
        PlayWinAnim(BigWinAnim, isPlay);
    }

    public void PlayJackpotAnim(bool isPlay)
    {
        PlayWinAnim(JackpotAnim, isPlay);
    }

    public void PlayFreeSpinAnim()
    {
        StartCoroutine(CoinsMoveRoutine());
    }

    public void CoinsSoundPlay()
    {
        CoinsSound.Play();
    }

    /// <summary>
    /// Shows the shower while the win's popup is up; hiding it sends the coins to the balance.
    /// </summary>
    private void PlayWinAnim(GameObject anim, bool isPlay)
    {
        anim.SetActive(isPlay);

        if (!isPlay)
            StartCoroutine(CoinsMoveRoutine());
    }

    private IEnumerator CoinsMoveRoutine()
    {
        GameObject coins = Instantiate(CoinsMove.gameObject, CoinsMove.transform.parent, false);
        coins.SetActive(true);

        yield return new WaitForSeconds(CoinsMoveTime);

        Destroy(coins);
    }
}
