/*
 * Popup that offers to leave the current slot for MenuModel's opened slot, showing that game's
 * icon. Confirming tears down the current slot and loads the new one through SlotInstantiate;
 * declining only closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AlveMex.Models;

public class OpenGame : MonoBehaviour {
    public Image Icon;
    public Button GoToNewGame;
    public Button KeepPlaying;
    public AudioClip OnClickAudio;

    private void Start() {
        GoToNewGame.onClick.AddListener(() => Controller(true));
        KeepPlaying.onClick.AddListener(() => Controller(false));
    }

    private void OnEnable() {
        // OpenedSlotIndex is treated as a GameName value, and its enum name selects the icon.
        Icon.sprite = ResourcesHolder.GetCurrentIcon(Enum.GetName(typeof(GameName), MenuModel.Instance.OpenedSlotIndex));
    }

    /// <summary>
    /// Both buttons close the popup and play the click sound; only goToNew switches games.
    /// </summary>
    private void Controller(bool goToNew) {
        PopupsController.Instance.HideActivePopup(true);
        PopupsAudioController.Instance.PlayMusic(OnClickAudio);
        if (goToNew) {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.ExitSlot);
            // GameId is set before loading begins, so the new slot's id is already in place when
            // SlotInstantiate runs.
            SlotData.Instance.GameId = MenuModel.Instance.OpenedSlotIndex;
            HeaderController.DestroyCurrentSlot();
            SlotInstantiate.Instance.LoadAsset((GameName)MenuModel.Instance.OpenedSlotIndex);
        }
    }
}
