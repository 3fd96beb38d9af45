using UnityEngine;
using UIExtention;

public class FigureController : UITouchEventListener
{
    /// <summary>
    /// Set while two fingers are down, so drag rotation is suppressed during a pinch.
    /// </summary>
    bool isZooming = false;

    float perspectiveZoomSpeed = 12.0f;
    GameObject figure;
    float zoomScale = 1;

    // Update is called once per frame
    public void Update()
    {
        if(figure == null)
        {
            figure = GameObject.Find("FigureObject");
        }
        
        if (Input.touchCount == 2)
        {
            isZooming = true;

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // The distance change is divided by half the screen width. Spreading makes
            // deltaMagnitudeDiff negative, so the sign flip enlarges the figure. Example: width
            // 1000, spread 50 px gives 50/500*12 = +1.2.
            zoomScale += (deltaMagnitudeDiff / (Screen.width /2)) * perspectiveZoomSpeed * -1;
            // Pinch keeps the scale in 5..15, but SetZoomScale applies whatever value it is given.
            zoomScale = Mathf.Clamp(zoomScale, 5, 15);

            SetZoomScale(zoomScale);
        }
        else
        {
            isZooming = false;
        }
    }

    public void SetZoomScale(float scale)
    {
        zoomScale = scale;
        if(figure == null)
        {
            figure = GameObject.Find("FigureObject");
        }
        
        if (figure != null)
        {
            figure.transform.localScale = Vector3.one * zoomScale;
        }
    }

    /// <summary>
    /// UI操作による回転
    /// </summary>
    /// <param name="diff"></param>
    public override void OnTouchDrag(Vector2 diff)
    {
        if (isZooming == false && figure != null)
        {
            figure.transform.RotateAround(figure.transform.position, Vector3.up, -diff.x);
            figure.transform.RotateAround(figure.transform.position, Vector3.left, -diff.y);
        }
    }
}
