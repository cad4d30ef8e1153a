using System.Collections.Generic;

namespace Jalledex {
	/// <summary>
	/// A data object that tells observers when one of its properties changes. Observers are kept
	/// per property name and called in the order they were added, with the name and the new
	/// value.
	/// </summary>
	public class PropObserver {
		private Dictionary<string, System.Action<string, object>> observers;

		public void AddPropObserver(string prop, System.Action<string, object> handler) {
			if (observers == null) {
				observers = new Dictionary<string, System.Action<string, object>>();
			}

			System.Action<string, object> current;
			observers.TryGetValue(prop, out current);
			observers[prop] = current + handler;
		}

		public void RemovePropObserver(string prop, System.Action<string, object> handler) {
			System.Action<string, object> current;
			if (observers == null || !observers.TryGetValue(prop, out current)) {
				return;
			}

			current -= handler;
			if (current == null) {
				observers.Remove(prop);
			} else {
				observers[prop] = current;
			}
		}

		protected void NotifyPropChanged(string prop, object value) {
			System.Action<string, object> handler;
			if (observers != null && observers.TryGetValue(prop, out handler)) {
				handler(prop, value);
			}
		}
	}
}
