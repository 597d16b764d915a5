/*
 * Tapping the assigned button opens this app's store page, then quits.
 */
using UnityEngine;
using UnityEngine.UI;
public class UpdateApplication : MonoBehaviour
{
    public Button GoToStoreBtn;
	// Use this for initialization
	void Start ()
    {
        GoToStoreBtn.onClick.AddListener(() => 
        {
            // The store link uses the running app's own identifier.
            Application.OpenURL("market://details?id=" + Application.identifier);
            Application.Quit();
        });
	}
}
