/*
 * Web loading screen that loads the MainMenu scene and animates the loading text. A dot is added
 * every half second, and after the third dot all three are removed and the cycle repeats.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ViewWebLoadingApp : LoadingManager
{
	public Text		LoadingText;

	// Use this for initialization
	void		Start ()
	{
		StartCoroutine(TextAnim());
		SceneManager.LoadScene("MainMenu");
	}

	IEnumerator	TextAnim()
	{
		while (true)
		{
			for (int i = 0; i < 3; i++)
			{
				LoadingText.text += ".";
				yield return new WaitForSeconds(0.5f);
			}
			
			LoadingText.text = LoadingText.text.Replace("...", string.Empty);
			yield return new WaitForSeconds(0.5f);
		}
	}
}
