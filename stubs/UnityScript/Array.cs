// Stand-in for UnityScript.Lang.Array (headless): a growable list of objects with the UnityScript names; the indexer makes "Item" the default member.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IList
	{
		readonly List<object> items = new List<object>();

		public Array()
		{
		}

		public Array(params object[] items)
		{
			this.items.AddRange(items);
		}

		public static implicit operator Array(System.Array a)
		{
			Array r = new Array();
			foreach (object o in a) r.items.Add(o);
			return r;
		}

		public int length => items.Count;

		public object this[int index]
		{
			get => items[index];
			set
			{
				while (items.Count <= index) items.Add(null);
				items[index] = value;
			}
		}

		public void Add(object value) => items.Add(value);

		public int push(object value)
		{
			items.Add(value);
			return items.Count;
		}

		public object Pop()
		{
			object last = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			return last;
		}

		public object shift()
		{
			object first = items[0];
			items.RemoveAt(0);
			return first;
		}

		public void RemoveAt(int index) => items.RemoveAt(index);
		public void Clear() => items.Clear();
		public IEnumerator GetEnumerator() => items.GetEnumerator();

		int IList.Add(object value) => push(value) - 1;
		bool IList.Contains(object value) => items.Contains(value);
		int IList.IndexOf(object value) => items.IndexOf(value);
		void IList.Insert(int index, object value) => items.Insert(index, value);
		void IList.Remove(object value) => items.Remove(value);
		bool IList.IsFixedSize => false;
		bool IList.IsReadOnly => false;
		int ICollection.Count => items.Count;
		bool ICollection.IsSynchronized => false;
		object ICollection.SyncRoot => this;
		void ICollection.CopyTo(System.Array array, int index) => ((ICollection)items).CopyTo(array, index);
	}
}
