/*
 * Holds the app version as a fixed constant and as a static field that can be reassigned.
 */
using UnityEngine;

public class AppVersion
{
   public static readonly string version = "1.0.4";
   public static string appVersion = "1.0.4";
}
