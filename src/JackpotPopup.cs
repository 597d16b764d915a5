/*
 * Shows a jackpot winner's name and coins set through SetData, then removes itself. After LifeTime
 * seconds it queues the hide animation if one is assigned and waits one more second for it to
 * play. It then tells PopupsController to drop the local popup and destroys its own object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class JackpotPopup : MonoBehaviour
{
    [Range(1, 5)]
    public int LifeTime = 3;

    public Text WinnerName;
    public Text Coins;

    public Animation Anim;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(SelfDestroy());
    }

    IEnumerator SelfDestroy()
    {
        yield return new WaitForSeconds(LifeTime);

        if (Anim)
            Anim.PlayQueued("HidePopupAnim");

        yield return new WaitForSeconds(1f);
        PopupsController.Instance.DestroyLocalPopup();
        DestroyObject(gameObject);
    }

    public void SetData(int coins, string name)
    {
        WinnerName.text = name;
        Coins.text = coins.ToString("#,##0").Replace(',', ' ');
    }
}
