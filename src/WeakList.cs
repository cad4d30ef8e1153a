using System.Collections.Generic;

namespace Jalledex {
	/// <summary>
	/// A list that holds its items weakly: the indexer gives null for an item that has been
	/// collected, and callers drop such entries with RemoveAt.
	/// </summary>
	public class WeakList<T> where T : class {
		private List<System.WeakReference> items = new List<System.WeakReference>();

		public int Count {
			get { return items.Count; }
		}

		public T this[int index] {
			get { return items[index].Target as T; }
		}

		public void Add(T item) {
			items.Add(new System.WeakReference(item));
		}

		public void RemoveAt(int index) {
			items.RemoveAt(index);
		}
	}
}
