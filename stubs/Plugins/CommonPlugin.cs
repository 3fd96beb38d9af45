// Stand-in for CommonPlugin, the native helper that clears the app icon badge.
using UnityEngine;

public static class CommonPlugin
{
	public static void CleanIconBadge()
	{
		Debug.Log("icon badge cleared");
	}
}
