/*
 * Shows a countdown to a deadline in Unix seconds in the lbl_time_value label each frame, and at
 * eight seconds left starts a tween on the text animation camera, which SetTimer first places at z
 * -20. After ResetTimer the label shows "--:--".
 */
using System;
using UnityEngine;

public class MainGameTimer : UIParts {

    private static readonly System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);

    protected long _startTime;
    protected long _limitSec;
    protected long _lastTimeLeft;


    /// <summary>
    /// Deadline in Unix seconds, the start plus the limit, e.g. 1000 + 90 = 1090.
    /// </summary>
    public long limitTime
    {
        get
        {
            return _startTime + _limitSec;
        }
    }
    


    public long currentTimeLeft
    {
        get
        {
            return limitTime - unixTime;
        }
    }


    /// <summary>
    /// Whole seconds since 1970 UTC, with the fraction truncated.
    /// </summary>
    public long unixTime
    {
        get
        {
            double nowUnixTime = (DateTime.Now.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
            return (long)nowUnixTime;
        }
    }

    public void ResetTimer()
    {
        // UpdateRun treats any start of zero or below as no timer.
        _startTime = -1;
    }

    public void SetTimer(long startTime,long limit)
    {
        _startTime = startTime;
        _limitSec = limit;
        GameObject.Find("_text_anim_camera").transform.position = new Vector3(0, 0, -20);
    }

    public override void UpdateRun()
    {
        base.UpdateRun();
        if (_startTime > 0)
        {
            // Once past the end the count stops at zero.
            long timeLeft = Math.Max(0, currentTimeLeft);
            // With 125 seconds left this gives 2 and 5, shown as "02:05".
            long min = timeLeft / 60;
            long sec = timeLeft % 60;
            _TextDic["lbl_time_value"].text = min.ToString("D2") + ":" + sec.ToString("D2");
            // Exact match on 8 seconds, on the first frame of that second only, so the tween is
            // started once.
            if(timeLeft == 8 && _lastTimeLeft != 8)
            {
                // Moves the camera from -20 to z -7 over the last 8 seconds.
                LeanTween.moveLocalZ(GameObject.Find("_text_anim_camera"), -7, 8).setEase(LeanTweenType.easeInBack);
            }
            _lastTimeLeft = timeLeft;
        }
        else
        {

            _TextDic["lbl_time_value"].text = "--:--";
        }
    }
}
