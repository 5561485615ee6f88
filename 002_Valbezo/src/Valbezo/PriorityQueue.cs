/*
 * Key/value pairs taken out smallest key first; pairs with equal keys come out in the order they
 * were added.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class PriorityQueue<TKey, TValue>
	{
		/// <summary>
		/// Sorted largest key first, so that the next pair is the last one.
		/// </summary>
		private List<KeyValuePair<TKey, TValue>> _pairs = new List<KeyValuePair<TKey, TValue>>();
		private IComparer<TKey> _comparer = Comparer<TKey>.Default;

		public int Count
		{
			get { return _pairs.Count; }
		}

		public void Add(KeyValuePair<TKey, TValue> pair)
		{
			// Goes before the first pair whose key is not larger: after the pairs that come out
			// later, before those with an equal key already waiting.
			int low = 0;
			int high = _pairs.Count;
			while (low < high)
			{
				int middle = (low + high) / 2;
				if (_comparer.Compare(_pairs[middle].Key, pair.Key) > 0)
				{
					low = middle + 1;
				}
				else
				{
					high = middle;
				}
			}
			_pairs.Insert(low, pair);
		}

		public KeyValuePair<TKey, TValue> Peek()
		{
			if (_pairs.Count == 0)
			{
				throw new InvalidOperationException("[PriorityQueue] The queue is empty.");
			}
			return _pairs[_pairs.Count - 1];
		}

		public TValue DequeueValue()
		{
			KeyValuePair<TKey, TValue> next = Peek();
			_pairs.RemoveAt(_pairs.Count - 1);
			return next.Value;
		}
	}
}
