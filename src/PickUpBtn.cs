/*
 * Forwards pointer press and release on this UI element to GuiManager's pick-up handlers, passing
 * this element's transform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class PickUpBtn : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

    public void PressBtn()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GuiManager.instance.PressPickUp(transform);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GuiManager.instance.PressPickUpOff(transform);
    }
}
