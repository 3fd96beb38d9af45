/*
 * Forwards messages, warnings, errors and exceptions to Unity's Debug console only while
 * OPENREC_DEBUG is true, otherwise dropping them.
 */
using System;
using UnityEngine;

public class OpenRecDebug
{
    /// <summary>
    /// Starts false, so every call is silent until code sets this to true.
    /// </summary>
    public static bool OPENREC_DEBUG = false;

    public static void Log(object message)
    {
        if (OPENREC_DEBUG)
        {
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message)
    {
        if (OPENREC_DEBUG)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message)
    {
        if (OPENREC_DEBUG)
        {
            Debug.LogError(message);
        }
    }

    public static void LogException(Exception exception)
    {
        if (OPENREC_DEBUG)
        {
            Debug.LogException(exception);
        }
    }
}
