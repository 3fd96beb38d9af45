/*
 * Small LINQ-style helpers that pair two sequences element by element or iterate with a running
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EnumerableUtils {
	public static class EnumerableExtensions {
		public static IEnumerable<KeyValuePair<TLeft, TRight>> Zip<TLeft, TRight> (
			this IEnumerable<TLeft> left, IEnumerable<TRight> right) {
			// Pairs items as key and value, stopping at the shorter sequence; for example, lengths
			// 3 and 5 give 3 pairs.
			return left.Zip (right, (x, y) => new KeyValuePair<TLeft, TRight> (x, y));
		}

		public static IEnumerable<TResult> Zip<TLeft, TRight, TResult> (this IEnumerable<TLeft> left,
		                                                                IEnumerable<TRight> right,
		                                                                Func<TLeft, TRight, TResult> selector)
		{
			// The iterator is deferred, so nothing runs until enumeration starts. The using blocks
			// dispose both enumerators when enumeration ends or is abandoned.
			using (IEnumerator<TLeft> leftE = left.GetEnumerator())
			using (IEnumerator<TRight> rightE = right.GetEnumerator()) {
				// Left is advanced first; when it is exhausted, the && skips MoveNext on right.
				while (leftE.MoveNext() && rightE.MoveNext())
					yield return selector (leftE.Current, rightE.Current);
			}
		}

		/// <summary>
		/// Runs immediately rather than deferred. The index starts at 0 and rises by one per item.
		/// </summary>
		public static void IndexedForEach<T> (this IEnumerable<T> sequence, Action<T, int> action) {
			int i = 0;
			foreach (T item in sequence) {
				action (item, i++);
			}
		}
	}
}
