/*
 * Shows bonus bullets, one for each entry in the first perk list of SlotData. At start, bullets
 * already earned appear without animation. After each result, only newly gained bullets are
 * switched on, with animation. A bonus result shows a popup, requests the bonus game, waits at
 * least five seconds and for the server reply. It then clears every bullet and hands over to the
 * bonus prefab.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using AlveMex;
using AlveMex.Models;

public class WildWestEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public Text BulletsCountText;
    public GameObject[] Bullets;
    public GameObject BonusPopup;
    public GameObject BonusPrefab;

    /// <summary>
    /// How many bullets are already shown, so each call activates only the new ones.
    /// </summary>
    private int _bulletsCount;

    protected override void Start()
    {
        base.Start();
        AddBonusBullets(false);
    }

    protected override void PostShowResultsEffects()
    {
        if(SlotElements.Instance.action == Actions.BONUS)
            StartCoroutine(BonusStart());

        AddBonusBullets(true);
    }

    private void AddBonusBullets(bool WithAnim)
    {
        // Starts at the shown count: going from 2 to 4 activates indices 2 and 3. Bullets needs at
        // least as many entries as the perk count.
        for (int i = _bulletsCount; i < SlotData.Instance.Perks[0].Count; i++)
        {
            Bullets[i].SetActive(true);
            // The animator is enabled only when called after a result, so bullets shown at start
            // sit still.
            Bullets[i].GetComponent<Animator>().enabled = WithAnim;
        }

        _bulletsCount = SlotData.Instance.Perks[0].Count;
        BulletsCountText.text = _bulletsCount.ToString();
    }

    private void RemoveBonusBullets()
    {
        for (int i = 0; i < Bullets.Length; i++)
        {
            Bullets[i].SetActive(false);
            Bullets[i].GetComponent<Animator>().enabled = false;
        }

        _bulletsCount = 0;
        BulletsCountText.text = _bulletsCount.ToString();
    }

    private IEnumerator BonusStart()
    {
        ShowPopups(BonusPopup, true);
        NetworkConnection.Instance.SendBonusGameRequest();
        yield return new WaitForSeconds(5f);
        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
        }

        ShowPopups(BonusPopup, false);
        // Resets the count to 0, so the next AddBonusBullets starts again from index 0.
        RemoveBonusBullets();
        transform.root.gameObject.SetActive(false);
        Instantiate(BonusPrefab);
    }
}
