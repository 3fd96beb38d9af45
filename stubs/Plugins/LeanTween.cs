// Stand-in for the LeanTween tweening plugin: the calls src makes, advanced each frame by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only a subset of the real LeanTweenType, which also has eases such as easeInCubic and
/// easeOutElastic; an ease missing here cannot be named in this stub.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInSine,
	easeOutSine,
	easeInOutCubic,
	easeInBack,
	easeOutBack,
}

/// <summary>One running tween: its target, time, ease and what it applies each frame.</summary>
public class LTDescr
{
	internal GameObject target;
	internal bool hasTarget;
	internal float time;
	internal float passed;
	internal bool started;
	internal bool done;
	internal Func<float> getFrom;
	internal float from;
	internal float to;
	internal Action<float> apply;
	internal Action onComplete;
	internal LeanTweenType ease = LeanTweenType.linear;

	/// <summary>
	/// The real LTDescr offers many more chained setters, such as setDelay and setLoopPingPong;
	/// this stub has only setEase and setOnComplete.
	/// </summary>
	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	internal static float Ease(LeanTweenType type, float t)
	{
		const float c1 = 1.70158f;
		const float c3 = c1 + 1f;
		switch (type)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
			case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
			case LeanTweenType.easeOutBack: return 1f + c3 * (float)Math.Pow(t - 1f, 3) + c1 * (float)Math.Pow(t - 1f, 2);
			default: return t;
		}
	}

	/// <summary>Advances by dt; returns true once finished (or its target is gone).</summary>
	internal bool Step(float dt)
	{
		if (done || (hasTarget && target == null))
		{
			return true;
		}
		if (!started)
		{
			// The start value is read when the tween first runs, as the object stands then.
			started = true;
			if (getFrom != null)
			{
				from = getFrom();
			}
		}
		passed += dt;
		float t = time <= 0f ? 1f : Math.Min(passed / time, 1f);
		if (apply != null)
		{
			apply(from + (to - from) * Ease(ease, t));
		}
		if (t < 1f)
		{
			return false;
		}
		done = true;
		if (onComplete != null)
		{
			onComplete();
		}
		return true;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static bool hooked;

	static LTDescr Add(GameObject target, float time, float to, Func<float> getFrom, Action<float> apply)
	{
		if (!hooked)
		{
			hooked = true;
			PluginRunner.Tick += Update;
		}
		PluginRunner.Ensure();
		var d = new LTDescr { target = target, hasTarget = target != null, time = time, to = to, getFrom = getFrom, apply = apply };
		tweens.Add(d);
		return d;
	}

	static void Update()
	{
		float dt = Time.deltaTime;
		foreach (var d in tweens.ToArray())
		{
			bool finished;
			try
			{
				finished = d.Step(dt);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				finished = d.done = true;
			}
			if (finished)
			{
				tweens.Remove(d);
			}
		}
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, delayTime, 0f, null, null).setOnComplete(callback);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		var tr = gameObject.transform;
		return Add(gameObject, time, to, () => tr.localPosition.x, x =>
		{
			var p = tr.localPosition;
			p.x = x;
			tr.localPosition = p;
		});
	}

	public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
	{
		var tr = gameObject.transform;
		return Add(gameObject, time, to, () => tr.localPosition.z, z =>
		{
			var p = tr.localPosition;
			p.z = z;
			tr.localPosition = p;
		});
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, to, () => from, callOnUpdate);
	}

	/// <summary>Stops every tween on the object without calling their completion callbacks.</summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (var d in tweens)
		{
			if (d.hasTarget && ReferenceEquals(d.target, gameObject))
			{
				d.done = true;
			}
		}
		tweens.RemoveAll(d => d.done);
	}
}
