/*
 * The project's pointer toggle: a click switches it, then onClick follows; onPointerDown follows
 * the press itself. Setting isOn from code raises nothing. While not interactable it ignores the
 * pointer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIToggle : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    [SerializeField]
    private bool _isOn;
    [SerializeField]
    private bool _interactable = true;
    [SerializeField]
    private UnityEvent _onClick = new UnityEvent();
    [SerializeField]
    private UnityEvent _onPointerDown = new UnityEvent();

    public bool isOn
    {
        get { return _isOn; }
        set { _isOn = value; }
    }

    public bool interactable
    {
        get { return _interactable; }
        set { _interactable = value; }
    }

    public UnityEvent onClick { get { return _onClick; } }

    public UnityEvent onPointerDown { get { return _onPointerDown; } }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!interactable)
            return;

        isOn = !isOn;
        onClick.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!interactable)
            return;

        onPointerDown.Invoke();
    }
}
