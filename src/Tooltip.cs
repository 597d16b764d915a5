/*
 * Hover tooltip that slides Panel with DOTween. On pointer enter it slides to local Y 0 and shows
 * Mask. On exit, after Timer seconds, it slides to 1.2 times the panel height. Entering again
 * during that delay stops the pending hide. Mask turns off only when the hide tween finishes and
 * no other tween is running on Panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject Mask;
    public RectTransform Panel;
    [Range(0, 10)]
    public int Timer = 3;

    AudioSource _onHoverMusic;
    Coroutine _onExitCoroutine;

    void Start()
    {
        _onHoverMusic = GetComponent<AudioSource>();
        // A zero-duration, snapped tween places the panel in its hidden spot at startup.
        Panel.DOLocalMoveY(Panel.rect.height * 1.2f, 0, true);
    }
    void OnDisable()
    {
        _onExitCoroutine = null;
    }
    void OnDestroy()
    {
        Panel.DOComplete();
    }
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
       Show(.5f);
    }
    public void Show(float time)
    {
        if (_onExitCoroutine != null)
        {
            StopCoroutine(_onExitCoroutine);
            _onExitCoroutine = null;
        }
        Mask.SetActive(true);
        Panel.DOLocalMoveY(0, time);
        if (_onHoverMusic)
        {
            _onHoverMusic.Play();
        }
    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        Hide(.5f);
        
    }
    public void Hide(float time)
    {
        // Only one hide can be pending at a time. StartCoroutine cannot run on an inactive object.
        if (_onExitCoroutine == null && gameObject.activeSelf)
            _onExitCoroutine = StartCoroutine(HideTooltip(time));
    }

    IEnumerator HideTooltip(float time)
    {
        yield return new WaitForSeconds(Timer);
        Panel.DOLocalMoveY(Panel.rect.height * 1.2f, time, true).OnComplete(() =>
        {
            // If a Show tween started meanwhile, the mask stays visible.
            if (!DOTween.IsTweening(Panel))
            {
                Mask.SetActive(false);
            }
        });
        yield return null;
        _onExitCoroutine = null;
    }
}
