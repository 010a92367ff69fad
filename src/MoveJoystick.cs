/*
 * Drives an on-screen joystick. A press or drag moves the knob toward the pointer, clamped within
 * movementRange of the background's centre, and publishes the pointer's direction in the static
 * direction and angle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveJoystick : MonoBehaviour , IPointerUpHandler, IDragHandler, IPointerDownHandler
{
    public int movementRange;
    public RectTransform buttonBack;
    public RectTransform buttonKnob;
    /// <summary>
    /// Static, so all joystick instances share one direction and angle.
    /// </summary>
    public static Vector2 direction;
    public static float angle;


    /// <summary>
    /// Angle keeps its last value.
    /// </summary>
    public void Reset()
    {
        this.buttonKnob.transform.position = this.buttonBack.transform.position;
        MoveJoystick.direction = Vector2.zero;
    }

    /// <summary>
    /// Example: with movementRange 50 and a pointer offset of (60, 80) (length 100), the knob goes
    /// to centre + (30, 40), direction becomes (0.6, 0.8) and angle about 53.1 degrees. A pointer
    /// exactly on the centre changes nothing.
    /// </summary>
    void MyUpdate(PointerEventData data)
    {
        Vector2 position = data.position;
        Vector2 backCenter = buttonBack.transform.position;
        Vector2 offset = position - backCenter;

        if (offset.sqrMagnitude > 0.0f)
        {
            if (offset.magnitude > movementRange)
            {
                position = backCenter + offset.normalized * movementRange;
            }

            this.buttonKnob.transform.position = position;
            MoveJoystick.direction = offset.normalized;
            angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        this.MyUpdate(eventData);
        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.MyUpdate(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
