// Stand-in for Reporter, the Unity Logs Viewer: keeps the lines given to it and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public readonly List<string> logs = new List<string>();

	public void AddLog(string line)
	{
		logs.Add(line);
	}

	public void OnGUIDraw()
	{
	}
}
