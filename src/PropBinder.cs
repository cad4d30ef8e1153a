using System.Reflection;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// Binds a handler to one property of a source object for the life of its owner behaviour.
	/// Bind gives the handler the property's value at once; a PropObserver source then gives each
	/// change. A change that arrives while the owner is disabled is delivered, with the value of
	/// that moment, on OnEnable. OnDestroy unbinds.
	/// </summary>
	public class PropBinder {
		private MonoBehaviour owner;
		private object source;
		private string propName;
		private System.Action<string, object> handler;
		private bool isDirty;

		public PropBinder(MonoBehaviour owner) {
			this.owner = owner;
		}

		/// <summary>
		/// A new Bind replaces the previous one. go is the object the binding belongs to.
		/// </summary>
		public void Bind(GameObject go, object srcOwner, string propName, System.Action<string, object> handler) {
			Unbind();
			source = srcOwner;
			this.propName = propName;
			this.handler = handler;

			PropObserver observer = srcOwner as PropObserver;
			if (observer != null) {
				observer.AddPropObserver(propName, OnPropChanged);
			}

			Deliver(ReadValue());
		}

		public void OnEnable() {
			if (isDirty && handler != null) {
				Deliver(ReadValue());
			}
		}

		public void OnDestroy() {
			Unbind();
		}

		void Unbind() {
			PropObserver observer = source as PropObserver;
			if (observer != null) {
				observer.RemovePropObserver(propName, OnPropChanged);
			}

			source = null;
			handler = null;
			isDirty = false;
		}

		void OnPropChanged(string key, object value) {
			// An owner destroyed without OnDestroy stops listening here.
			if ((object)owner != null && owner == null) {
				Unbind();
				return;
			}
			Deliver(value);
		}

		void Deliver(object value) {
			if ((object)owner != null && !owner.isActiveAndEnabled) {
				isDirty = true;
				return;
			}

			isDirty = false;
			handler(propName, value);
		}

		/// <summary>
		/// The current value of the field or property propName of the source, public or not.
		/// </summary>
		object ReadValue() {
			if (source == null) {
				return null;
			}

			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo property = source.GetType().GetProperty(propName, flags);
			if (property != null && property.CanRead) {
				return property.GetValue(source, null);
			}

			FieldInfo field = source.GetType().GetField(propName, flags);
			return field != null ? field.GetValue(source) : null;
		}
	}
}
