/*
 * A slot engine with a bonus game and wild overlays. When a result is a bonus, it shows a popup
 * and sends a bonus request. It waits at least two seconds and until the server answers. Then it
 * hides this whole hierarchy and instantiates the bonus prefab. Wild overlays and the wild sound
 * work as in the other wild engines: the sound handler is subscribed while enabled, and ClearData
 * hides the overlays and stops the sound.
 */
using System.Collections;
using UnityEngine;
using AlveMex;

public class NightRidersEngine : SlotsEngine
{
    [Header("Additional Actions")]
    public GameObject BonusPopup;
    public GameObject BonusPrefab;
    public AudioSource WildSound;
    public GameObject[] Wilds;

    private void OnEnable()
    {
        WildEvents.PLayWildSoundEvent += PlayWildAudio;
    }

    private void OnDisable()
    {
        WildEvents.PLayWildSoundEvent -= PlayWildAudio;
    }

    protected override void PostShowResultsEffects()
    {
        // The bonus check and the wild check both run on the same result.
        if(SlotElements.Instance.action == Actions.BONUS)
            StartCoroutine(BonusStart());

        CheckForWilds();
    }

    private IEnumerator BonusStart()
    {
        ShowPopups(BonusPopup, true);
        NetworkConnection.Instance.SendBonusGameRequest();
        // The fixed wait is a minimum display time for the popup. After it, the flag is polled
        // once per frame, however soon the reply came.
        yield return new WaitForSeconds(2f);
        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
        }

        ShowPopups(BonusPopup, false);
        // Deactivates the topmost ancestor and everything under it. The bonus prefab is then
        // created as a separate root object.
        transform.root.gameObject.SetActive(false);
        Instantiate(BonusPrefab);
    }

    private void CheckForWilds()
    {
        if(_activeTiles == null)
            return;
        
        // Wilds must have at least as many entries as WildsAnimations.
        for(int i = 0; i < SlotElements.Instance.WildsAnimations.Length; i++)
        {
            if(SlotElements.Instance.WildsAnimations[i])
            {
                Wilds[i].SetActive(true);
                Wilds[i].GetComponent<Animator>().Play("WildAnim", 0, 0);
            }
        }
    }

    public void PlayWildAudio(bool isPlay)
    {
        if(isPlay)
        {
            // Not played during a big win, and not restarted while already playing.
            if(SlotElements.Instance.action != Actions.BIGWIN && !WildSound.isPlaying)
                WildSound.Play();
        }
        else           
            WildSound.Stop();
    }

    protected override void ClearData()
    {
        base.ClearData();

        for(int i = 0; i < Wilds.Length; i++)
            Wilds[i].SetActive(false);

        if(WildSound.isPlaying)
            WildSound.Stop();
    }
}
