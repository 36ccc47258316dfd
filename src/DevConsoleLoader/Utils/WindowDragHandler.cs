/*
 * Moves the UI element it sits on by following one pointer's drag. OnBeginDrag claims the pointer
 * and records its local position. OnDrag shifts anchoredPosition by the movement, and OnEndDrag
 * releases the claim.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DevConsoleLoader.Utils;

public class WindowDragHandler : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
{
    private RectTransform _rect;

    /// <summary>
    /// Holds the claimed pointer id, and -98456 marks that no drag is in progress.
    /// </summary>
    private int _pointerId = -98456;

    private Vector2 _lastPointerPos;

    private void Awake()
    {
        _rect = (RectTransform)base.transform;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_pointerId != -98456)
        {
            // Clearing pointerDrag stops a second pointer's drag from reaching this handler while
            // one is active.
            eventData.pointerDrag = null;
            return;
        }
        _pointerId = eventData.pointerId;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out _lastPointerPos);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != _pointerId)
        {
            return;
        }
        Vector2 pointerPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out pointerPos);
        // pointerPos is measured in the element's own space, which moves with it, so for an
        // unscaled element the grab point stays fixed. For example, grabbed at (10,5), a pointer
        // read at (13,5) shifts it by (3,0), and the same pointer then reads (10,5) again.
        _rect.anchoredPosition += pointerPos - _lastPointerPos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != _pointerId)
        {
            return;
        }
        _pointerId = -98456;
    }
}
