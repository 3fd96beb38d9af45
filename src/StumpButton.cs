/*
 * When a touch that was dragged is released over a "Field" or "Prize" layer collider, sends
 * _sendText and the world hit point through the scene's PhotonStreamManager. A tap without a drag
 * sends nothing.
 */
using UnityEngine;
using UIExtention;

public class StumpButton : UITouchEventListener
{
    public string _sendText;
    protected bool isDragged = false;

    public override void OnTouchDrag(Vector2 Drag_Diff)
    {
        isDragged = true;
    }

    public override void OnTouchUp()
    {
        if (isDragged)
        {
            RaycastHit hit = new RaycastHit();

            Ray ray = Camera.main.ScreenPointToRay(new Vector3(_touchCurrentPoint.x, _touchCurrentPoint.y));

            int layerMask = LayerMask.GetMask("Field", "Prize");

            bool isHit = Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);

            if (isHit)
            {
                PhotonStreamManager photon = FindObjectOfType<PhotonStreamManager>();

                if (photon != null)
                {
                    photon.SendStump(_sendText, hit.point);
                }
            }
        }

        // Reset on every release, so the next touch starts as not dragged.
        isDragged = false;
    }
}
