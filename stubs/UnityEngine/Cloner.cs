// Engine stand-in: Instantiate's copy and the serialization rules shared with the view loader.
// A clone is a new instance (constructor and field initialisers run) whose serialized fields
// (public or [SerializeField], not static, not readonly, not [NonSerialized]) are copied from the
// original: references to objects inside the copied hierarchy point to the copies, arrays and
// lists are copied element by element, [Serializable] classes and structs are deep-copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 10;

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)CreateInstance(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.m_Name = original.name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				if (so != null) Messages.AwakeScriptableObject(so);
				return copy;
			}

			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneHierarchy(srcGo, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map, 0);
			root.m_Name = srcGo.m_Name + "(Clone)";

			Transform t = root.m_Transform;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent != null && worldSpace)
			{
				t.position = srcGo.m_Transform.position;
				t.rotation = srcGo.m_Transform.rotation;
			}

			if (parent == null || !parent.m_GameObject.m_IsAsset)
			{
				int scene = parent != null ? parent.m_GameObject.m_SceneHandle : SceneManager.TargetSceneHandle;
				EngineLoop.GoLive(root, scene);
			}
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_Name, true);
			dst.m_Active = src.m_Active;
			dst.m_Layer = src.m_Layer;
			dst.m_Tag = src.m_Tag;
			map[src] = dst;
			if (src.m_Transform is RectTransform) dst.m_Transform.ReplaceWithRectTransform();
			map[src.m_Transform] = dst.m_Transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, dst.m_Transform));
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed || c is Transform) continue;
				Component n = (Component)CreateInstance(c.GetType());
				dst.AttachComponent(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				GameObject cc = CloneHierarchy(child.m_GameObject, map, pairs);
				cc.m_Transform.m_Parent = dst.m_Transform;
				dst.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return dst;
		}

		// ---- the rules ----

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) return ctor.Invoke(null);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializableType(f.FieldType);
		}

		// The serialized fields of a type, base classes included.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FieldFlags))
					if (IsSerializedField(f)) list.Add(f);
			}
			fields = list.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		internal static bool IsSerializableType(Type type)
		{
			bool ok;
			if (s_Serializable.TryGetValue(type, out ok)) return ok;
			s_Serializable[type] = false;
			ok = ComputeSerializable(type);
			s_Serializable[type] = ok;
			return ok;
		}

		static bool ComputeSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(type)) return true;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type.IsInterface || type.IsAbstract) return false;
			// Jagged arrays such as int[][] and nested lists such as List<List<int>> count as
			// serializable here when their innermost element type does, unlike Unity, which does
			// not serialize nested containers, so such fields are copied into the clone here but
			// left at their defaults by Unity.
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(type.GetGenericArguments()[0]);
			if (type.Assembly == typeof(Object).Assembly && type.IsValueType) return true;
			if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the copy, whereas Unity's serializer gives a null array,
			// List or [Serializable] class field a new empty instance in the clone.
			if (value == null) return null;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			if (depth >= MaxDepth) return null;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (type.IsValueType)
			{
				// value is already a boxed copy; deep-copy what it holds.
				foreach (FieldInfo f in SerializedFields(type))
				{
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum) continue;
					f.SetValue(value, CopyValue(f.GetValue(value), map, depth + 1));
				}
				return value;
			}
			if (!IsSerializableType(type)) return value;
			object obj = CreateInstance(type);
			CopyFields(value, obj, map, depth + 1);
			return obj;
		}

		// ---- types by name ----

		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			found = Type.GetType(name);
			if (found == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					found = a.GetType(name);
					if (found != null) break;
				}
			}
			if (found == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t != null && t.Name == name) { found = t; break; }
					}
					if (found != null) break;
				}
			}
			if (found != null) s_Types[name] = found;
			return found;
		}
	}
}
