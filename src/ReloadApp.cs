/*
 * Wires the reload button to PlatformsController.ReloadApplication.
 */
using UnityEngine;

public class ReloadApp : MonoBehaviour {
    public UIButton ReloadBtn;

    private void Start() {
        ReloadBtn.onClick.AddListener(PlatformsController.ReloadApplication);
    }
}
