using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Jalledex
{
	/// <summary>
	/// The save format: JSON holding only the fields marked [Serialize], public or not, of the
	/// class and its bases. Nested objects, arrays and lists are written in place.
	/// An object carries "$type" (the full class name) at the root and wherever its class is not
	/// the declared type of its field, so Deserialize(json) needs no type argument. Objects are
	/// rebuilt through their parameterless constructor, public or not, so field initialisers give
	/// the defaults of fields an older save does not hold. System.Text.Json reads and writes the
	/// text and the plain values (numbers, bools, strings, enums as numbers; NaN and infinity as strings).
	/// </summary>
	public static class JsonSerializer
	{
		public const string TypeKey = "$type";

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
		static readonly Dictionary<Type, FieldInfo[]> fieldsCache = new Dictionary<Type, FieldInfo[]>();

		public static string Serialize(object obj)
		{
			return ToNode(obj, typeof(object))?.ToJsonString() ?? "null";
		}

		public static object Deserialize(string json)
		{
			return ToObject(JsonNode.Parse(json), typeof(object));
		}

		/// <summary>
		/// The [Serialize] fields of a class, base classes first.
		/// </summary>
		static FieldInfo[] GetSerializeFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldsCache.TryGetValue(type, out fields))
				return fields;

			List<FieldInfo> list = new List<FieldInfo>();
			if (type.BaseType != null && type.BaseType != typeof(object))
				list.AddRange(GetSerializeFields(type.BaseType));
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsDefined(typeof(SerializeAttribute), true))
					list.Add(field);
			}
			fields = list.ToArray();
			fieldsCache[type] = fields;
			return fields;
		}

		static Type GetElementType(Type type)
		{
			return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
		}

		static JsonNode ToNode(object value, Type declaredType)
		{
			if (value == null)
				return null;

			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
				return System.Text.Json.JsonSerializer.SerializeToNode(value, type, options);

			if (value is IList)
			{
				JsonArray array = new JsonArray();
				foreach (object element in (IList)value)
					array.Add(ToNode(element, GetElementType(type)));
				return array;
			}

			JsonObject map = new JsonObject();
			if (type != declaredType)
				map[TypeKey] = type.FullName;
			foreach (FieldInfo field in GetSerializeFields(type))
				map[field.Name] = ToNode(field.GetValue(value), field.FieldType);
			return map;
		}

		/// <summary>
		/// Turns a parsed value into an instance of type; "$type" in an object overrides it.
		/// </summary>
		static object ToObject(JsonNode node, Type type)
		{
			if (node == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;

			JsonArray array = node as JsonArray;
			if (array != null)
			{
				Type elementType = GetElementType(type);
				IList list = type.IsArray ? Array.CreateInstance(elementType, array.Count) : (IList)Activator.CreateInstance(type, true);
				for (int i = 0; i < array.Count; i++)
				{
					if (type.IsArray)
						list[i] = ToObject(array[i], elementType);
					else
						list.Add(ToObject(array[i], elementType));
				}
				return list;
			}

			JsonObject map = node as JsonObject;
			if (map == null)
				return node.Deserialize(type, options);

			JsonNode typeName;
			if (map.TryGetPropertyValue(TypeKey, out typeName))
				type = Type.GetType((string)typeName, true);
			object obj = Activator.CreateInstance(type, true);
			foreach (FieldInfo field in GetSerializeFields(type))
			{
				JsonNode fieldNode;
				if (map.TryGetPropertyValue(field.Name, out fieldNode))
					field.SetValue(obj, ToObject(fieldNode, field.FieldType));
			}
			return obj;
		}
	}
}
