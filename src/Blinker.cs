/*
 * Blinks a UI element by switching its CanvasRenderer alpha between 1 and 0 each time Time.time
 * passes nextTime, so it shows for onInterval seconds and hides for offInterval seconds.
 */
using UnityEngine;

/// <summary>
/// 点滅操作
/// </summary>
public class Blinker : MonoBehaviour {
    public float onInterval = 1;
    public float offInterval = 1;

    float nextTime;

    // Use this for initialization
    void Start () {
        nextTime = Time.time;
    }
	
	// Update is called once per frame
	void Update () {
        if (Time.time > nextTime)
        {
            float alpha = GetComponent<CanvasRenderer>().GetAlpha();
            // Any alpha other than exactly 1 counts as hidden, so a partial alpha such as 0.5 is
            // set to 1.
            if (alpha == 1)
            {
                GetComponent<CanvasRenderer>().SetAlpha(0);
                // Advancing from nextTime instead of Time.time keeps the schedule from drifting.
                // After a long stall it toggles once per frame until it catches up.
                nextTime = nextTime + offInterval;
            }
            else
            {
                GetComponent<CanvasRenderer>().SetAlpha(1);
                nextTime = nextTime + onInterval;
            }
        }

    }
}
