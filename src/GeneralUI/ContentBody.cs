/*
 * Base type for a screen of content. Open stores a table of named values, and GetContextData reads
 * typed entries from that table.
 */
using UnityEngine;
using System.Collections;

namespace GeneralUI
{
public class ContentBody : UIParts
{
	protected Hashtable _context;
	public Hashtable context { get { return _context; } }
	public virtual void Open(Hashtable context)
	{
		_context = context;
	}

	public virtual void OnTransitionFinish()
	{

	}

	public virtual void Close()
	{

	}
	
	/// <summary>
	/// On a missing key or a null table it logs a warning. On a value of another type it logs an
	/// error. Either way it returns default(T).
	/// </summary>
	public virtual T GetContextData<T>(string key)
	{
		if(context != null && context.Contains(key))
		{
			if(context[key] is T)
			{
				return (T)context[key];
			}
			else
			{
				Debug.LogError(this.GetType().Name + ".GetContextData( " + key + " ) : error type");
			}
		}
		else
		{
			Debug.LogWarning(this.GetType().Name + ".GetContextData( " + key + " ) : noting paramater");
		}
		return default(T);
	}	
	
	/// <summary>
	/// ContentParent.ChangeContent reads this from the prefab. True lets a content be rebuilt even
	/// when the same name is already shown.
	/// </summary>
	public virtual bool isReplaseChange()
	{
		return false;
	}
}
}
