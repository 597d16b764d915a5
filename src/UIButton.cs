/*
 * The project's pointer button. onClick follows a click; onPointerDown follows the press itself,
 * for actions a browser allows only inside the press (opening a window). The pointer over it
 * raises it a little, also when a bigger item around it passes the pointer on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    private const float _hoverScale = 1.05f;

    [SerializeField]
    private UnityEvent _onClick = new UnityEvent();
    [SerializeField]
    private UnityEvent _onPointerDown = new UnityEvent();

    private Vector3 _normalScale;
    private bool _isPointerOver;

    public UnityEvent onClick { get { return _onClick; } }

    public UnityEvent onPointerDown { get { return _onPointerDown; } }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        onPointerDown.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_isPointerOver)
            return;

        _isPointerOver = true;
        _normalScale = transform.localScale;
        transform.localScale = _normalScale * _hoverScale;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_isPointerOver)
            return;

        _isPointerOver = false;
        transform.localScale = _normalScale;
    }
}
