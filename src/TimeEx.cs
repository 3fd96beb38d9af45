/*
 * Keeps a clock aligned with a server. Init stores the server time as whole Unix seconds along
 * with the local realtime at that moment, and every later read adds the realtime elapsed since
 * then. Pause freezes reads at the pause moment; Restart returns to live realtime, so time spent
 * paused is still counted.
 */
using System;
using UnityEngine;

/// <summary>
/// サーバーと同期した時刻を使えるクラス
/// </summary>
public static class TimeEx
{
    static int serverUnixTime;
    static float realtimeSinceStartupOnInit;

    static bool paused;
    static float realtimeSinceStartupOnPause;

    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static void Init(DateTime serverTime)
    {
        paused = false;
        // Fractional seconds are truncated, so a server time of 12:00:00.8 is stored as 12:00:00.
        serverUnixTime = (int)(serverTime - UnixEpoch).TotalSeconds;
        realtimeSinceStartupOnInit = Time.realtimeSinceStartup;
        realtimeSinceStartupOnPause = 0f;
        Debug.Log("TimeExを初期化した " + serverTime.ToString());
    }

    public static void Pause()
    {
        realtimeSinceStartupOnPause = Time.realtimeSinceStartup;
        paused = true;
    }

    public static void Restart()
    {
        realtimeSinceStartupOnPause = 0f;
        paused = false;
    }

    public static int NowUnixTime()
    {
        return (int)NowUnixTimeDouble();
    }

    public static double NowUnixTimeDouble()
    {
        float realtimeSinceStartup = paused ? realtimeSinceStartupOnPause : Time.realtimeSinceStartup;
        double elapsedSeconds = realtimeSinceStartup - realtimeSinceStartupOnInit;
        return serverUnixTime + elapsedSeconds;
    }

    public static DateTime NowDateTime()
    {
        return UnixTimeToDateTime(NowUnixTimeDouble());
    }

    public static DateTime UnixTimeToDateTime(int unixTime)
    {
        return UnixTimeToDateTime((double)unixTime);
    }

    public static DateTime UnixTimeToDateTime(double unixTime)
    {
        // The result is shifted nine hours ahead of UTC but keeps DateTimeKind.Utc from the epoch;
        // for example, Unix time 0 gives 09:00 on the epoch day.
        return UnixEpoch.AddSeconds(unixTime).AddHours(9);
    }
}
