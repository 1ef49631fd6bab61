using System.Collections.Generic;
using UnityEngine;

public static class IListExtensions
{
	/// <summary>
	/// Shuffles the element order of the specified list.
	/// </summary>
	public static void Shuffle<T>(this IList<T> ts)
	{
		// Fisher–Yates: each slot swaps with a random slot at or after it. Empty and one-item
		// lists are left unchanged.
		var count = ts.Count;
		var last = count - 1;
		for (var i = 0; i < last; ++i)
		{
			// Unity's integer Range excludes the max, so r lies in i..count-1.
			var r = Random.Range(i, count);
			var tmp = ts[i];
			ts[i] = ts[r];
			ts[r] = tmp;
		}
	}
}
