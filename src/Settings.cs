/*
 * Slides a settings panel in and out with DOTween and keeps the music and sound toggles in step
 * with MenuModel. Opening and closing both go through ShowSettings, which flips isSettingsVisible,
 * and a mouse release anywhere while the panel is open closes it. CheckFullScreen is an empty hook
 * that subclasses override.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    public Button SettingsBtn;
    public GameObject SettingsTooltipMask;
    public RectTransform SettingsPanel;

    public UIToggle MusicTgl;
    public UIToggle SoundTgl;

    private bool isSettingsVisible = false;

    protected virtual void Awake()
    {
        SettingsBtn.onClick.AddListener(ShowSettings);
        MusicTgl.onClick.AddListener(() => { MusicPower(); });
        SoundTgl.onClick.AddListener(() => { SoundsPower(); });
    }

    void OnEnable()
    {
        MusicTgl.isOn = MenuModel.Instance.IsMusicOn;
        SoundTgl.isOn = MenuModel.Instance.IsSoundOn;
        // Snaps the panel to its hidden position, 1.2 panel heights up, with zero duration, so the
        // panel always starts closed.
        SettingsPanel.DOLocalMoveY(SettingsPanel.rect.height * 1.2f, 0f, true);
        isSettingsVisible = false;
        CheckFullScreen();
    }

    void MusicPower()
    {
        MenuModel.Instance.IsMusicOn = MusicTgl.isOn;
    }

    public void SoundsPower()
    {
        MenuModel.Instance.IsSoundOn = SoundTgl.isOn;
    }

    void LateUpdate()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0) && isSettingsVisible == true)
        {
            ShowSettings();
        }
    }

    void ShowSettings()
    {
        // Clicks that arrive during a slide are ignored; this also stops the LateUpdate check from
        // closing the panel in the same frame that a click opened it.
        if (DOTween.IsTweening(SettingsPanel)) { return; }
        SettingsTooltipMask.SetActive(true);
        if (isSettingsVisible)
        {
            SettingsPanel.DOLocalMoveY(SettingsPanel.rect.height * 1.2f, 0.5f, true).OnComplete(() =>
            {
                if (!DOTween.IsTweening(SettingsPanel))
                {
                    SettingsTooltipMask.SetActive(false);
                }
            });
        }
        else
        {
            SettingsPanel.DOLocalMoveY(0f, 0.5f, false);
        }
        isSettingsVisible = !isSettingsVisible;
        CheckFullScreen();
    }

    protected virtual void CheckFullScreen() { }
}
