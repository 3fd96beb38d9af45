// Stand-in for the UniRx subset src uses (UniRx and UniRx.Triggers), handing on to System.Reactive.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxDisposable = System.Reactive.Disposables.Disposable;
using RxScheduler = System.Reactive.Concurrency.IScheduler;

namespace UniRx
{
	/// <summary>
	/// UniRx's Unit also defines == and != (always equal, never unequal). This stub lacks them, so
	/// comparing two Units with == does not compile.
	/// </summary>
	public struct Unit : IEquatable<Unit>
	{
		public static Unit Default { get { return default(Unit); } }
		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
	}

	public interface IScheduler
	{
		DateTimeOffset Now { get; }
	}

	internal sealed class SchedulerHandle : IScheduler
	{
		internal readonly RxScheduler inner;
		internal SchedulerHandle(RxScheduler inner) { this.inner = inner; }
		public DateTimeOffset Now { get { return inner.Now; } }
	}

	/// <summary>Runs scheduled work on the engine's thread, on a later frame, through the plugin runner.</summary>
	internal sealed class MainThreadScheduler : System.Reactive.Concurrency.LocalScheduler
	{
		internal static readonly MainThreadScheduler Instance = new MainThreadScheduler();

		public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxScheduler, TState, IDisposable> action)
		{
			var cancel = new BooleanDisposable();
			var inner = new System.Reactive.Disposables.SingleAssignmentDisposable();
			Action run = () =>
			{
				if (!cancel.IsDisposed)
				{
					inner.Disposable = action(this, state);
				}
			};
			if (dueTime <= TimeSpan.Zero)
			{
				PluginRunner.Post(run);
			}
			else
			{
				Task.Delay(dueTime).ContinueWith(_ => PluginRunner.Post(run));
			}
			return new CompositeDisposable(cancel, inner);
		}
	}

	public static class Scheduler
	{
		static IScheduler mainThread;
		static readonly IScheduler threadPool = new SchedulerHandle(System.Reactive.Concurrency.TaskPoolScheduler.Default);

		public static IScheduler MainThread
		{
			get
			{
				PluginRunner.Ensure();
				return mainThread ?? (mainThread = new SchedulerHandle(MainThreadScheduler.Instance));
			}
		}

		public static IScheduler ThreadPool { get { return threadPool; } }

		/// <summary>
		/// UniRx's IScheduler also declares Schedule methods, and any implementation of it works
		/// with ObserveOn and SubscribeOn. Here the interface only carries Now, and this cast
		/// throws InvalidCastException for any scheduler not handed out by Scheduler.
		/// </summary>
		internal static RxScheduler Unwrap(IScheduler scheduler)
		{
			return ((SchedulerHandle)scheduler).inner;
		}
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = RxDisposable.Empty;

		public static IDisposable Create(Action dispose)
		{
			return RxDisposable.Create(dispose);
		}
	}

	public sealed class BooleanDisposable : IDisposable
	{
		volatile bool disposed;
		public bool IsDisposed { get { return disposed; } }
		public void Dispose() { disposed = true; }
	}

	public sealed class CompositeDisposable : IDisposable
	{
		readonly System.Reactive.Disposables.CompositeDisposable inner;
		/// <summary>
		/// UniRx's CompositeDisposable also lets items be added and removed later (Add, Remove,
		/// Clear). This one only takes them here and disposes them all at once.
		/// </summary>
		public CompositeDisposable(params IDisposable[] disposables) { inner = new System.Reactive.Disposables.CompositeDisposable(disposables); }
		public void Dispose() { inner.Dispose(); }
	}

	public sealed class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
	{
		readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();
		/// <summary>
		/// UniRx's Subject also has HasObservers, which this stub lacks.
		/// </summary>
		public void OnNext(T value) { inner.OnNext(value); }
		public void OnError(Exception error) { inner.OnError(error); }
		public void OnCompleted() { inner.OnCompleted(); }
		public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
		public void Dispose() { inner.Dispose(); }
	}

	/// <summary>A value that tells its subscribers its current value at once and every change after.</summary>
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		readonly System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();
		/// <summary>
		/// Starts at default(T). UniRx also has a constructor that takes the first value, which
		/// this stub lacks.
		/// </summary>
		T value;
		bool disposed;

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
				{
					return;
				}
				this.value = value;
				if (!disposed)
				{
					changes.OnNext(value);
				}
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (disposed)
			{
				observer.OnCompleted();
				return Disposable.Empty;
			}
			observer.OnNext(value);
			return changes.Subscribe(observer);
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				changes.OnCompleted();
				changes.Dispose();
			}
		}
	}

	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return Rx.Create(subscribe); }
		public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
		/// <summary>Runs the function once on a worker thread and sends its result.</summary>
		public static IObservable<T> Start<T>(Func<T> function) { return Rx.Start(function); }
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }

		public static IObservable<TAccumulate> Scan<TSource, TAccumulate>(this IObservable<TSource> source, TAccumulate seed, Func<TAccumulate, TSource, TAccumulate> accumulator)
		{
			return Rx.Scan(source, seed, accumulator);
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) { return Rx.Select(source, selector); }
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) { return Rx.SelectMany(source, selector); }

		public static IObservable<TR> CombineLatest<TL, TRight, TR>(this IObservable<TL> left, IObservable<TRight> right, Func<TL, TRight, TR> selector)
		{
			return Rx.CombineLatest(left, right, selector);
		}

		public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler) { return Rx.ObserveOn(source, Scheduler.Unwrap(scheduler)); }
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) { return ObserveOn(source, Scheduler.MainThread); }
		public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler) { return Rx.SubscribeOn(source, Scheduler.Unwrap(scheduler)); }
		public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) { return Rx.Finally(source, finallyAction); }

		/// <summary>Calls onCancel when the subscription is disposed before the source ended.</summary>
		public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel)
		{
			return Rx.Create<T>(observer =>
			{
				bool ended = false;
				var subscription = source.Subscribe(new Relay<T>(observer.OnNext, e => { ended = true; observer.OnError(e); }, () => { ended = true; observer.OnCompleted(); }));
				return RxDisposable.Create(() =>
				{
					subscription.Dispose();
					if (!ended)
					{
						ended = true;
						onCancel();
					}
				});
			});
		}
	}

	internal sealed class Relay<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;

		internal Relay(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value) { onNext(value); }
		public void OnError(Exception error) { onError(error); }
		public void OnCompleted() { onCompleted(); }
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new Relay<T>(onNext, e => { throw e; }, () => { }));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return source.Subscribe(new Relay<T>(onNext, onError, () => { }));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return source.Subscribe(new Relay<T>(onNext, onError, onCompleted));
		}
	}
}

namespace UniRx.Triggers
{
	/// <summary>Added to a GameObject on demand; sends one value and completes when the object is destroyed.</summary>
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		bool destroyed;
		Subject<Unit> onDestroy;

		void OnDestroy()
		{
			destroyed = true;
			if (onDestroy != null)
			{
				onDestroy.OnNext(Unit.Default);
				onDestroy.OnCompleted();
			}
		}

		public IObservable<Unit> OnDestroyAsObservable()
		{
			if (destroyed)
			{
				return Observable.Return(Unit.Default);
			}
			return onDestroy ?? (onDestroy = new Subject<Unit>());
		}
	}

	public static class ObservableTriggerExtensions
	{
		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
			{
				return Observable.Return(Unit.Default);
			}
			var trigger = component.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null)
			{
				trigger = component.gameObject.AddComponent<ObservableDestroyTrigger>();
			}
			return trigger.OnDestroyAsObservable();
		}
	}
}
