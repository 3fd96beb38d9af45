/*
 * Hosts one main content and an optional sub-content under this transform, each built from a
 * prefab under Resources "UI/Content/". ReplaceContent destroys the old content and instantiates
 * the new one at once. ChangeContent animates the old content out with ContentAction, replaces it,
 * waits 0.25 s, then animates the new one in. A static isTweening flag covers that sequence. The
 * sub-content is moved to the last sibling so it draws above the main content.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityClassExtentions;

namespace GeneralUI
{
public class ContentParent : ExtendMonoBehaviour
{
	public string startContent = string.Empty;
	public ContentBody currentContent;
	public ContentBody currentSubContent;

	/// <summary>
	/// Static, so it is shared by every ContentParent. It is set when an animated change starts and
	/// cleared once the new content's in-animation finishes.
	/// </summary>
	private static bool isTweening;

	public override void StartRun()
	{
		base.StartRun();
		if(!string.IsNullOrEmpty(startContent))
		{
			ReplaceContent(startContent);
		}
	}

	public ContentBody ReplaceContent(string contentName, Hashtable context = null)
	{
		// 古いコンテンツを削除
		if(currentContent != null)
		{
			// Destroy takes effect later in the frame, so the reference is cleared now for the
			// code below.
			Destroy(currentContent.gameObject);
			currentContent = null;
		}
		
		// An empty name only clears the slot and returns null.
		if(string.IsNullOrEmpty(contentName))
		{
			return null;
		}
			
		
		// 新しいコンテンツを生成
		var content = Instantiate(Resources.Load("UI/Content/" + contentName)) as GameObject;
		
		// ContentBodyが存在したら
		ContentBody contentBody = content.GetComponent<ContentBody>();
		// Without a ContentBody, the instantiated object is left in place and currentContent stays
		// null.
		if(contentBody != null)
		{
			// Open receives the context before the object is named, activated and parented.
			contentBody.Open(context);

			// Instantiate would add "(Clone)" to the name. Renaming it lets ChangeContent compare
			// names with the requested contentName.
			content.name = contentName;
			content.SetActive(true);
			// Parentのヒエラルキー下に配置
			contentBody.transform.SetParent(this.transform, false);
			// Parenting keeps local values, so the scale is reset to one explicitly.
			contentBody.transform.localScale = Vector3.one;

			currentContent = contentBody;
		}

		if(currentSubContent != null)
		{
			// Moving the sub-content to the last index keeps it drawn over the content that was
			// just added.
			currentSubContent.transform.SetSiblingIndex(currentSubContent.transform.parent.childCount - 1);
		}
		return contentBody;
	}

	public void ChangeContent(string contentName, Hashtable context = null, ContentTransitionType transitionType = ContentTransitionType.LeftToRight)
	{
		// 初めて作る場合
		if(currentContent == null)
		{
			// With no current content there is nothing to slide out, so the new content is built
			// and animated straight in.
			ReplaceContent(contentName, context);
			ContentAction(true, null, transitionType);
		}
		else
		{
			if(!string.IsNullOrEmpty(contentName))
			{
				// The prefab is loaded only to check it. A missing prefab or one without a
				// ContentBody aborts the change.
				var contentPrefab = Resources.Load("UI/Content/" + contentName) as GameObject;
				if(contentPrefab == null)
				{
					return;
				}
				var contentBody = contentPrefab.GetComponent<ContentBody>();
				if(contentBody == null)
				{
					return;
				}
				// The same name as the current content is ignored unless the prefab's
				// isReplaseChange returns true.
				if(!string.IsNullOrEmpty(contentName) && currentContent.name.Equals(contentName) && !contentBody.isReplaseChange())
				{
					return;
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(contentName) && currentContent.name.Equals(contentName))
				{
					return;
				}
			}

			// 前のが消えてから新しいコンテンツを作る
			currentContent.Close();
			isTweening = true;
			// The replacement runs only after the out-animation has finished.
			ContentAction(false, () => 
				{
					var content = ReplaceContent(contentName, context);
					var position = Vector3.zero;
					// x = 5000 keeps the new content off screen during the 0.25 s wait.
					// ContentAction then sets its real start position.
					position.x = 5000;
					if(content != null)
					{
						content.transform.localPosition = position;
					}

					LeanTween.delayedCall(0.25f, () => 
						{
							ContentAction(true, () => 
								{
									if (content != null)
									{
										content.OnTransitionFinish();
									}
									
									isTweening = false;
								}, transitionType);
						});
		
				}, transitionType);
		}
	}

	/// <summary>
	/// With no current content, onFinish runs at once, so the callback chains in ChangeContent
	/// still complete.
	/// </summary>
	public void ContentAction(bool isIn, System.Action onFinish = null, ContentTransitionType type = ContentTransitionType.LeftToRight)
	{
		if(currentContent == null)
		{
			if(onFinish != null)
			{
				onFinish();
			}
			return;
		}

		switch(type)
		{
		  case ContentTransitionType.None:
			currentContent.transform.localPosition = Vector3.zero;
			if(onFinish != null)
			{
				onFinish();
			}
			break;
		  case ContentTransitionType.LeftToRight:
		  case ContentTransitionType.RightToLeft:
			// For LeftToRight: entering gives true != false = true, so the content slides from x
			// 750 to 0 (in from the right). Leaving gives false != false = false, so it slides
			// from 0 to -750. RightToLeft mirrors both cases.
			var rightSide = isIn != (type == ContentTransitionType.RightToLeft);
			if(rightSide)
			{
				// Any earlier tween on this object is cancelled so two tweens don't move it at
				// once.
				LeanTween.cancel(currentContent.gameObject);
				currentContent.transform.localPosition = new Vector3(!isIn ? 0f : 750f, 0f);
				LeanTween.moveLocalX(currentContent.gameObject,!isIn ? 750f : 0f, 0.25f)
					.setEase(LeanTweenType.easeInOutCubic)
					.setOnComplete(onFinish);
			}
			else
			{
				LeanTween.cancel(currentContent.gameObject);
				currentContent.transform.localPosition = new Vector3(!isIn ? 0f : -750f, 0f);
				LeanTween.moveLocalX(currentContent.gameObject,!isIn ? -750f : 0f, 0.25f)
					.setEase(LeanTweenType.easeInOutCubic)
					.setOnComplete(onFinish);
			}
			break;
		  case ContentTransitionType.Upper:
			// Entering moves y from 750 to 0 and leaving moves it from 0 to 750. The current x is
			// kept. The eased value t lerps anchoredPosition between the two points.
			var startPoint2 = new Vector2(currentContent.transform.localPosition.x, !isIn ? 0f : 750f);
			var endPoint2 = new Vector2(currentContent.transform.localPosition.x, !isIn ? 750f : 0f);
			LeanTween.cancel(currentContent.gameObject);
			currentContent.GetComponent<RectTransform>().anchoredPosition = startPoint2;
			LeanTween.value(currentContent.gameObject, 
							 t => 
							{
								currentContent.GetComponent<RectTransform>().anchoredPosition = 
									Vector2.Lerp(startPoint2, endPoint2, t);
							}, 
				0f, 1f, 0.25f)
			.setEase(LeanTweenType.easeInOutCubic)
			.setOnComplete(onFinish);
			break;
			
		  case ContentTransitionType.Downer:
			// Same as Upper but on the negative side, using -750.
			var startPoint3 = new Vector2(currentContent.transform.localPosition.x, !isIn ? 0f : -750f);
			var endPoint3 = new Vector2(currentContent.transform.localPosition.x, !isIn ? -750f : 0f);
			LeanTween.cancel(currentContent.gameObject);
			currentContent.GetComponent<RectTransform>().anchoredPosition = startPoint3;
			LeanTween.value(currentContent.gameObject, 
							 t => 
							{
								currentContent.GetComponent<RectTransform>().anchoredPosition = 
									Vector2.Lerp(startPoint3, endPoint3, t);
							}, 
				0f, 1f, 0.25f)
			.setEase(LeanTweenType.easeInOutCubic)
			.setOnComplete(onFinish);
			break;


		case ContentTransitionType.OpenAnim:
		case ContentTransitionType.CloseAnim:
			// Plays the "_open" or "_close" state. Without an Animator, the coroutine still calls
			// onFinish after one frame.
			var animator = currentContent.GetComponent<Animator>();
			if(animator != null)
			{
				if(type == ContentTransitionType.OpenAnim)
				{
					animator.Play("_open");
				}
				else
				{
					animator.Play("_close");
				}
			}
			StartCoroutine(WaitAnimatorEnd(onFinish));
			break;
		}
	}

	protected IEnumerator WaitAnimatorEnd(System.Action onFinish)
	{
		// Waits one frame so the played state is active before its progress is read.
		yield return true;
		var animator = currentContent.GetComponent<Animator>();
		if(animator != null)
		{
			// normalizedTime reaches 1 at the end of the state's first loop on layer 0.
			while(animator.GetCurrentAnimatorStateInfo ( 0 ).normalizedTime < 1f)
			{
				yield return true;
			}			
		}
		
		if(onFinish != null)
		{
			onFinish();
		}
	}
	
	/// <summary>
	/// Fills the sub-content slot the same way ReplaceContent fills the main one, but it neither
	/// renames the object nor reorders siblings.
	/// </summary>
	public ContentBody ReplaceSubContent(string contentName, Hashtable context = null)
	{
		// 古いコンテンツを削除
		if(currentSubContent != null)
		{
			Destroy(currentSubContent.gameObject);
			currentSubContent = null;
		}
		
		if(string.IsNullOrEmpty(contentName))
		{
			return null;
		}
			
		
		// 新しいコンテンツを生成
		var content = Instantiate(Resources.Load("UI/Content/" + contentName)) as GameObject;
		
		// ContentBodyが存在したら
		ContentBody contentBody = content.GetComponent<ContentBody>();
		if(contentBody != null)
		{
			contentBody.Open(context);
			
			content.SetActive(true);
			// Parentのヒエラルキー下に配置
			contentBody.transform.SetParent(this.transform, false);
			contentBody.transform.localScale = Vector3.one;
			
			currentSubContent = contentBody;
		}
		
		return contentBody;
	}	
	
	public void SetVisibleSubContent(bool visible)
	{
		if(currentSubContent != null)
		{
			currentSubContent.gameObject.SetActive(visible);
		}
	}
	
	public static bool IsTweening()
	{
		return isTweening;
	}
}
}
