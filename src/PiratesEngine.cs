/*
 * A slot engine that, on a bonus result, plays a bonus animation and popup and requests the bonus
 * game. It waits at least 2.7 s and for the server reply, then hides this hierarchy and creates
 * the bonus prefab.
 */
using System.Collections;
using UnityEngine;
using AlveMex;

public class PiratesEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public Animator BonusAnim;
    public GameObject BonusPopup;
	public GameObject BonusPrefab;

    protected override void PostShowResultsEffects()
    {
        if(SlotElements.Instance.action == Actions.BONUS)
            StartCoroutine(BonusStart());
    }

    private IEnumerator BonusStart()
    {
        BonusAnim.SetTrigger("StartBonus");
		ShowPopups(BonusPopup, true);
		NetworkConnection.Instance.SendBonusGameRequest();
		yield return new WaitForSeconds(2.7f);
		// Polled every frame after the fixed wait, so the popup shows for at least 2.7 s.
		while(!NetworkConnection.IsGetServerRequest)
		{
			yield return null;
		}

		ShowPopups(BonusPopup, false);
		transform.root.gameObject.SetActive(false);
		Instantiate(BonusPrefab);
    }
}
