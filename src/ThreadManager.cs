/*
 * Runs queued actions one at a time on a background loop and passes other actions to the engine's
 * main thread. Run and RunUnityAction create the shared WorkThread on first use, queue the action
 * and start the loop if it is not running. Each pass runs one background action, then, when
 * main-thread actions wait, switches over to run them all and switches back.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using CielaSpike;

/// <summary>
/// Thread manager.
/// 
/// スレッド処理用テクニカルアート
/// 
/// 
/// var mgr = ThreadManager.Run(()=>{
///		/* do following */
/// });
/// </summary>
public class ThreadManager : MonoBehaviour {
	
	protected static ThreadManager _instance;

	/// <summary>
	/// Falls back to an existing component in the scene, then to adding one to the GameCore object.
	/// </summary>
	public static ThreadManager instance
	{ 
		get{
			if(_instance == null)_instance = FindObjectOfType( typeof(ThreadManager) ) as ThreadManager;

			if(_instance == null)
			{
				_instance = GameCore.instance.gameObject.AddComponent<ThreadManager>();
			}

			return _instance;
		}
	}
	public static void Run( System.Action action )
	{
		if( instance != null )
		{
			if( instance.workThread == null ) instance.workThread = new WorkThread();
			
			instance.workThread.AddWork( action );
			
			instance.workThread.CheckThreadExecute();
		}
	}
	
	public static void RunUnityAction( System.Action action )
	{
		if( instance != null )
		{
			if( instance.workThread == null ) instance.workThread = new WorkThread();
			
			instance.workThread.AddWorkUnity( action );
			
			instance.workThread.CheckThreadExecute();
		}
	}

	protected WorkThread workThread;



	protected class WorkThread{
		/// <summary>
		/// Pending background actions; the loop moves them into _stackWork in batches.
		/// </summary>
		protected List<System.Action> _addStackWork = new List<System.Action>();

		protected List<System.Action> _stackWork = new List<System.Action>();
		protected List<System.Action> _stackUnityWork = new List<System.Action>();

		protected UnityEngine.Coroutine _thread;

		public void AddWork( params System.Action[] actions )
		{
			// The worker thread takes this list over while the engine's thread adds to it.
			lock( _addStackWork )
			foreach( System.Action act in actions )
				_addStackWork.Add( act );
		}
		
		public void AddWorkUnity( params System.Action[] actions )
		{
			foreach( System.Action act in actions )
				_stackUnityWork.Add( act );
		}
		
		public void CheckThreadExecute()
		{
			if(_thread==null)
			{
				// StartCoroutineAsync runs ThreadWork on a background thread; once AbortThread
				// clears _thread, a later call starts a fresh loop.
				_thread = instance.StartCoroutineAsync(ThreadWork());
			}
		}
		
		protected IEnumerator ThreadWork() 
		{
			// 継続条件
			while(_thread != null)
			{
				// 実行中リストに追加分があったらまとめて追加する
				if(_addStackWork.Count>0)
				{
					lock( _addStackWork )
					{
						_stackWork.AddRange( _addStackWork );
						_addStackWork.Clear();
					}
				}
				
				// 実行中リストにある分を１つ実行する
				if(_stackWork.Count>0)
				{
					System.Action act = _stackWork[0];
					
					if( act != null )
					{
						act();
					}
					
					_stackWork.Remove(act);
				}

			
				// Unityスレッド用リストにある分をすべて実行する
				if(_stackUnityWork.Count>0)
				{
					// Switches to the main thread, drains every queued engine action, then returns
					// to the background thread.
					yield return Ninja.JumpToUnity;
					
					while( _stackUnityWork.Count > 0 )
					{
						System.Action act = _stackUnityWork[0];
						
						if( act != null )
						{
							act();
						}
						
						_stackUnityWork.Remove(act);
					}
					
					yield return Ninja.JumpBack;
				}
			}
		}

		/// <summary>
		/// Clearing _thread makes the loop exit at its next condition check; an action already
		/// running finishes first.
		/// </summary>
		public void AbortThread()
		{
			if(_thread!=null)
			{
				_thread = null;	
			}
		}
	}
	
	void OnDestroy()
	{
		if( workThread != null )
		{
			workThread.AbortThread();
		}
	}
	
	void OnApplicationQuit()
	{
		if( workThread != null )
		{
			workThread.AbortThread();
		}
	}
}
