// Stands in for XLabs.Core's IEnumerableExtensions (only the member the app calls).
using System;
using System.Collections.Generic;

namespace XLabs
{
	public static class IEnumerableExtensions
	{
		/// <summary>
		/// Lazy: runs the action on each item as the result is enumerated, and yields the item.
		/// Callers rely on this (e.g. UpdateAll enumerating once updates the very objects changed).
		/// </summary>
		public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
		{
			foreach (var item in enumerable)
			{
				action(item);
				yield return item;
			}
		}
	}
}
