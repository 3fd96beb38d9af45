// Stand-in for CielaSpike Thread Ninja: coroutines that run on a worker thread and jump to and from the engine's thread.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		/// <summary>Yield this to continue on the engine's thread, inside the Unity coroutine.</summary>
		public static readonly object JumpToUnity = new object();
		/// <summary>Yield this to go back to the worker thread.</summary>
		public static readonly object JumpBack = new object();
	}

	public static class ThreadNinjaMonoBehaviourExtensions
	{
		/// <summary>
		/// Starts the routine on a worker thread from the next frame on (so the caller has stored the
		/// returned Coroutine first). On the engine's thread its other yields act as in any coroutine.
		/// </summary>
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(Drive(routine));
		}

		static IEnumerator Drive(IEnumerator routine)
		{
			yield return null;
			bool background = true;
			while (true)
			{
				if (background)
				{
					bool more = false;
					var work = Task.Run(() =>
					{
						// Runs until the routine ends or asks for the engine's thread; other yields go on at once.
						while ((more = routine.MoveNext()) && routine.Current != Ninja.JumpToUnity)
						{
						}
					});
					while (!work.IsCompleted)
					{
						yield return null;
					}
					if (work.IsFaulted)
					{
						Debug.LogException(work.Exception.GetBaseException());
						yield break;
					}
					if (!more)
					{
						yield break;
					}
					background = false;
				}
				else
				{
					if (!routine.MoveNext())
					{
						yield break;
					}
					var current = routine.Current;
					if (current == Ninja.JumpBack)
					{
						background = true;
					}
					else if (current != Ninja.JumpToUnity)
					{
						yield return current;
					}
				}
			}
		}
	}
}
