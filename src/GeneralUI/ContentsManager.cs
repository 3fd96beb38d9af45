/*
 * Singleton registry of child ContentParents keyed by their GameObject names. It forwards change
 * and replace requests by parent name and searches all parents for content of a given type. On
 * awake it builds each parent's start content from the GlobalOptions key "startContent[name]".
 * SaveCurrentContents writes that key from the current contents, so a later awake can rebuild what
 * was shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityClassExtentions;

////////////////////////////////////////
// Contentの管理
// 生成・破棄、閉じる、開くといった作業
////////////////////////////////////////
namespace GeneralUI
{
public class ContentsManager : SingletonMonoBehaviour<ContentsManager> 
{
	/// <summary>
	/// Filled in AwakeRun. Dictionary.Add throws if two child parents share a name.
	/// </summary>
	protected Dictionary<string, ContentParent> _contentParents = new Dictionary<string, ContentParent>();
	protected List<ContentBody> _openContents = new List<ContentBody>();
	protected List<string> _history = new List<string>();

	protected Coroutine _transition = null;

	public override void AwakeRun()
	{
		base.AwakeRun();
		// ContentParentが作られている
		var childContentParents = GetComponentsInChildren<ContentParent>();
		foreach(var childContentParent in childContentParents)
		{
			// ContentParentをroot名で登録する
			_contentParents.Add(childContentParent.name, childContentParent);
		}
		
		foreach(var kvp in _contentParents)
		{
			// For a parent named "Main", the key is "startContent[Main]".
			var startContentName = GlobalOptions.GetOption<string>("startContent[" + kvp.Key + "]");
			if(!string.IsNullOrEmpty(startContentName))
			{
				kvp.Value.startContent = startContentName;
				// Builds the content at once, with no transition.
				kvp.Value.ReplaceContent(startContentName);
			}
		}
	}
	
	//開始する前に
	public void SaveCurrentContents()
	{
		foreach(var kvp in _contentParents)
		{
			if(kvp.Value.currentContent != null)
			{
				// Any "(Clone)" suffix is removed so the stored value works as a prefab name under
				// UI/Content/.
				GlobalOptions.AddOption<string>("startContent[" + kvp.Key + "]", kvp.Value.currentContent.name.Replace("(Clone)", string.Empty));
			}
		}
	}
	
	/// <summary>
	/// An unknown parent name only logs a warning, and nothing changes.
	/// </summary>
	public void ChangeContent(string parent, string contentName, Hashtable context = null, ContentTransitionType transitionType = ContentTransitionType.LeftToRight)
	{
		// Parentを取得, contentParentの奥に配置する 
		if(_contentParents.ContainsKey(parent))
		{
			ContentParent targetParent = _contentParents[parent];
			targetParent.ChangeContent(contentName, context, transitionType);
		}
		else
		{
			Debug.LogWarning("ContentsManager.ChangeContent(" + parent + ") : not exist ContentParent");
		}
	}


	public ContentBody ReplaceContent(string parent, string contentName, Hashtable context = null)
	{
		// Parentを取得, contentParentの奥に配置する 
		if(_contentParents.ContainsKey(parent))
		{
			ContentParent targetParent = _contentParents[parent];
			return targetParent.ReplaceContent(contentName, context);
		}
		else
		{
			Debug.LogWarning("ContentsManager.ReplaceContent(" + parent + ") : not exist ContentParent");
			return null;
		}
	}
	
	/// <summary>
	/// Logs an error and returns null when the instance or the name is missing.
	/// </summary>
	public static ContentParent GetContentParent(string parentName)
	{
		if(instance != null)
		{
			if(instance._contentParents.ContainsKey(parentName))
			{
				return instance._contentParents[parentName];
			}
			else
			{
				Debug.LogError("ContentsManager.ContentParent(" + parentName + ") : not exist ContentParent");		
			}
		}
		else
		{
			Debug.LogError("ContentsManager.ContentParent(" + parentName + ") : notting ContentsManager instance");		
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first match in dictionary order, checking each parent's main content before its
	/// sub-content. Returns null when nothing matches.
	/// </summary>
	public static T GetContent<T>() where T : ContentBody
	{
		if(instance != null)
		{
			foreach(var contentParent in instance._contentParents.Values)
			{
				if(contentParent.currentContent != null)
				{
					if(contentParent.currentContent is T)
					{
						return contentParent.currentContent as T;
					}
				}
				if(contentParent.currentSubContent != null)
				{
					if(contentParent.currentSubContent is T)
					{
						return contentParent.currentSubContent as T;
					}
				}				
			}
		}
		else
		{
			Debug.LogError("ContentsManager.GetContent<" + typeof(T).Name + "> : notting ContentsManager instance");		
		}
		return null;
	}
}
}
