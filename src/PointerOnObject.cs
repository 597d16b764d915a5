/*
 * Exposes pointer enter, exit and drag on a UI object as UnityEvents that can be assigned in the
 * inspector, and each handler passes the event data straight to its matching event. WebMainMenu
 * listens to enter and exit to animate a hover hint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class PointerOnObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler {

    [System.Serializable]
    public class PointerEvent : UnityEngine.Events.UnityEvent<PointerEventData> { }
    /// <summary>
    /// FormerlySerializedAs keeps listeners that were saved under the old field name when the scene
    /// or prefab loads.
    /// </summary>
    [FormerlySerializedAs("onPointerEnter")]
    [SerializeField]
    private PointerEvent m_OnPointerEnter = new PointerEvent();
    [FormerlySerializedAs("onPointerExit")]
    [SerializeField]
    private PointerEvent m_OnPointerExit = new PointerEvent();
    [FormerlySerializedAs("onDrag")]
    [SerializeField]
    private PointerEvent m_OnDrag = new PointerEvent();

    /// <summary>
    /// Assigning a new event replaces the serialized one, which drops the listeners added in the
    /// inspector.
    /// </summary>
    public PointerEvent onPointerEnter
    {
        get { return m_OnPointerEnter; }
        set { m_OnPointerEnter = value; }
    }
    public PointerEvent onPointerExit
    {
        get { return m_OnPointerExit; }
        set { m_OnPointerExit = value; }
    }

    public PointerEvent onDrag
    {
        get { return m_OnDrag; }
        set { m_OnDrag = value; }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit.Invoke(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDrag.Invoke(eventData);
    }
}
