/*
 * Copies a watched source value into a named field or property of another object by reflection.
 */
using UnityEngine;
using System.Reflection;

namespace Jalledex {
	public class PropertyBind : BaseBind {
		object owner;
		FieldInfo fieldInfo;
		PropertyInfo propInfo;

		public virtual BaseBind Bind(object srcOwner, string srcPropName, object dstOwner, string dstPropName) {
			owner = dstOwner;
			BindingFlags flags = owner != null ? BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic : BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// A field with that name takes priority; the property is looked up only when no field
			// matches.
			fieldInfo = owner.GetType().GetField(dstPropName, flags);
			if (fieldInfo == null) {
				propInfo = owner.GetType().GetProperty(dstPropName, flags);
			}

			Binder.Bind(gameObject, srcOwner, srcPropName, OnValueChanged_);
			return this;
		}

		internal override void OnValueChanged(object key, object newValue) {
			if (fieldInfo != null) {
				// Assigned as is, so the value must already be assignable to the member's type.
				fieldInfo.SetValue(owner, newValue);
				return;
			}

			if (propInfo != null) {
				propInfo.SetValue(owner, newValue, null);
			}
		}
	}
}
