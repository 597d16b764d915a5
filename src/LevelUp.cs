/*
 * Level-up popup that shows the new level and the reward taken from MenuModel. Continue plays the
 * coin animation and a clip, adds the reward to the header, hides the popup and plays the coins
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUp : MonoBehaviour
{
	public Text             Level;
	public Text             Revard;

	public Button           ContinueBtn;
	public AudioClip		ContinueClip;

	// Use this for initialization
	void Start () 
	{
		ContinueBtn.onClick.AddListener(() =>
		{
		    CoinsAnimationsController.Instance.PlayFreeSpinAnim();
			PopupsAudioController.Instance.PlayMusic(ContinueClip);

            // LevelUpBonusPrev is a string, so int.Parse throws if it does not hold a whole
            // number.
            HeaderController.SetHeaderData(int.Parse(MenuModel.Instance.LevelUpBonusPrev), true, exp:false);
            PopupsController.Instance.HideActivePopup();
            SlotsEngine.Instance.CoinsSound.Play();
		});
	}

	void OnEnable()
	{
		Level.text = MenuModel.Instance.Level;
		Revard.text = "$" + MenuModel.Instance.LevelUpBonusPrev;
	}
}
