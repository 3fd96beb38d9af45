// Stand-in helper shared by the plugin stand-ins (not a plugin): one hidden object whose Update runs their per-frame work.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives on a DontDestroyOnLoad GameObject made on first use. Work posted from any thread runs on
/// the engine's thread on a later frame; Tick runs once a frame after that work.
/// </summary>
internal sealed class PluginRunner : MonoBehaviour
{
	static PluginRunner instance;
	static readonly object gate = new object();
	static List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	static volatile int frame;

	internal static event Action Tick;

	/// <summary>Creates the runner object if there is none (not from worker threads, which only post).</summary>
	internal static void Ensure()
	{
		if (!System.Threading.Thread.CurrentThread.IsThreadPoolThread && instance == null)
		{
			var go = new GameObject("~PluginRunner");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<PluginRunner>();
		}
	}

	/// <summary>Runs the action on the engine's thread on a later frame (never inside this call).</summary>
	internal static void Post(Action action)
	{
		Ensure();
		lock (gate)
		{
			queue.Add(new KeyValuePair<int, Action>(frame, action));
		}
	}

	internal static void Run(Action action)
	{
		try
		{
			action();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	void Update()
	{
		int now = ++frame;
		var ready = new List<Action>();
		lock (gate)
		{
			// Work posted during this Update carries the new frame number and waits for the next one.
			ready.AddRange(queue.FindAll(p => p.Key < now).ConvertAll(p => p.Value));
			queue.RemoveAll(p => p.Key < now);
		}
		foreach (var action in ready)
		{
			Run(action);
		}
		var tick = Tick;
		if (tick != null)
		{
			Run(tick);
		}
	}
}
