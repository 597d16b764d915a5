/*
 * A header icon for one timer that fades in and out through its CanvasGroup with DOTween. Clicking
 * it opens the popup named by the attached TimerController. It can also show its tooltip for three
 * seconds. Init must run before the object is next enabled, because OnEnable uses the Tooltip that
 * Init caches.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class HeaderTimerItem : MonoBehaviour
{
    public TimerController Timer;
    public Button IconButton;

    private CanvasGroup _canvasGroup;
    private Tooltip _tooltip;

    public void Init()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _tooltip = GetComponent<Tooltip>();

        IconButton.onClick.AddListener(() => {PopupsController.Instance.ShowPopup(Timer.Name);});
    }

    private void OnEnable()
    {
        _tooltip.Hide(0f);
    }

    private void ChangeIconInteractable(bool isInteractable)
    {
        IconButton.interactable = isInteractable;
    }

    public PopupName GetTimerName()
    {
        return Timer.Name;
    }

    public void Activate(float time, bool showTooltip = false)
    {
        // Jumps any running fade on the group to its end before starting a new one, so two fades
        // don't run on the group at once.
        if(DOTween.IsTweening(_canvasGroup))
            DOTween.Complete(_canvasGroup);

        IconButton.interactable = true;
        gameObject.SetActive(true);
        _canvasGroup.DOFade(1f, time).OnComplete(() => { if(showTooltip) ShowTooltip(); });
    }

    public void Deactivate(float time)
    {
        if(DOTween.IsTweening(_canvasGroup))
            DOTween.Complete(_canvasGroup);

        IconButton.interactable = false;
        // The object is switched off only after the fade to zero finishes.
        _canvasGroup.DOFade(0f, time).OnComplete(() => { gameObject.SetActive(false); });
    }

    public void ShowTooltip()
    {
        StartCoroutine(ShowTooltipRoutine());
    }

    private IEnumerator ShowTooltipRoutine()
    {
        _tooltip.Show(0.5f);

        // Realtime wait, so the tooltip stays three seconds even when time scale is changed.
        yield return new WaitForSecondsRealtime(3f);
        
        _tooltip.Hide(0.5f);
    }
}
