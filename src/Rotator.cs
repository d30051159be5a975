/*
 * Turns pointer gestures into rotation and tap events. Each drag step reports sensivity times its
 * horizontal movement. A release counts as a tap only if the total drag stayed below tapLimit and
 * no bullet is in flight.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Rotator : InputHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [SerializeField] private float sensivity = 5f;
    [SerializeField] private float tapLimit = 15f;

    private float passedDelta;

    public event System.Action<float> EventOnRotation;
    public event System.Action EventOnTap;

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        var delta = eventData.delta;

        // Adds up the drag length in screen pixels since pointer down; e.g. steps of 6 and 10
        // reach 16, over the default limit of 15, so the release is no tap.
        passedDelta += delta.magnitude;

        EventOnRotation?.Invoke(sensivity * delta.x);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        passedDelta = 0;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if(passedDelta < tapLimit && BulletsManager.Instance.CanShot)
            EventOnTap?.Invoke();
    }
}
