/*
 * Relays the start of a drag on this object to a UnityEvent that can be wired up in the inspector
 * or assigned through the onBeginDrag property.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using System;

public class MobileIconsScrollTouchControll : MonoBehaviour, IBeginDragHandler
{
    [Serializable]
    public class ImageBeginDragEvent : UnityEvent<PointerEventData> { }
    [FormerlySerializedAs("onBeginDrag")]
    [SerializeField]
    private ImageBeginDragEvent m_OnBeginDrag = new ImageBeginDragEvent();

    public ImageBeginDragEvent onBeginDrag
    {
        get { return m_OnBeginDrag; }
        set { m_OnBeginDrag = value; }
    }

    /// <summary>
    /// The interface is implemented explicitly, so the event system reaches this method but callers
    /// holding the class type do not.
    /// </summary>
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        m_OnBeginDrag.Invoke(eventData);
    }
}
