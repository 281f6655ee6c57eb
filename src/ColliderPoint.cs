/*
 * A draggable handle for a ColliderWindow: pressing it starts a drag and releasing it ends the
 * drag. During a drag, and only while the window's isEditor is set, Update moves the handle to the
 * mouse in the root canvas's local space, moves the linked point to the matching world position
 * and has the window redraw its rectangle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ColliderPoint : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
    public GameObject point;
    public ColliderWindow checkWindow;

    private bool isMove;

    public void Update()
    {
        if (isMove&&checkWindow.isEditor)
        {
            Vector3 mousePos = Input.mousePosition;
            Vector2 pos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform.root.GetComponent<RectTransform>(), mousePos, Camera.main, out pos))
            {
                this.transform.localPosition = pos;
                Vector3 localPosition;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(this.transform.root.GetComponent<RectTransform>(), mousePos, Camera.main, out localPosition))
                {
                    this.point.transform.position = localPosition;
                    this.checkWindow.DrawRecTangleLine();
                }
            }
        }
    }

    public void SetActive(bool isA)
    {
        this.gameObject.SetActive(isA);
        // The handle is snapped onto its point's world position every time it is shown or hidden.
        this.gameObject.transform.position = this.point.transform.position;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isMove = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isMove = false;
    }
}
