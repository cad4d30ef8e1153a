using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Jalledex
{
	/// <summary>
	/// The save format: JSON holding only the fields marked [Serialize], public or not, of the
	/// class and its bases. Nested objects, arrays, lists and dictionaries are written in place.
	/// An object carries "$type" (the full class name) at the root and wherever its class is not
	/// the declared type of its field, so Deserialize(json) needs no type argument. Objects are
	/// rebuilt through their parameterless constructor, public or not, so field initialisers give
	/// the defaults of fields an older save does not hold.
	/// </summary>
	public static class JsonSerializer
	{
		public const string TypeKey = "$type";

		static readonly Dictionary<Type, FieldInfo[]> fieldsCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			WriteValue(sb, obj, typeof(object));
			return sb.ToString();
		}

		public static object Deserialize(string json)
		{
			return ToObject(Parse(json), typeof(object));
		}

		/// <summary>
		/// Reads JSON into plain values: Dictionary&lt;string, object&gt; for objects, List&lt;object&gt;
		/// for arrays, string, long (whole numbers), double, bool and null. Malformed text throws.
		/// </summary>
		public static object Parse(string json)
		{
			if (json == null)
				throw new ArgumentNullException("json");
			int index = 0;
			object value = ParseValue(json, ref index);
			SkipWhitespace(json, ref index);
			if (index != json.Length)
				throw new FormatException("JSON: unexpected text at " + index);
			return value;
		}

		/// <summary>
		/// The [Serialize] fields of a class, base classes first.
		/// </summary>
		static FieldInfo[] GetSerializeFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldsCache.TryGetValue(type, out fields))
				return fields;

			List<Type> hierarchy = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				hierarchy.Insert(0, t);

			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in hierarchy)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(SerializeAttribute), true))
						list.Add(field);
				}
			}
			fields = list.ToArray();
			fieldsCache[type] = fields;
			return fields;
		}

		#region write
		static void WriteValue(StringBuilder sb, object value, Type declaredType)
		{
			if (value == null)
			{
				sb.Append("null");
				return;
			}

			Type type = value.GetType();
			if (value is string)
			{
				WriteString(sb, (string)value);
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (type.IsEnum)
			{
				sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is float || value is double)
			{
				double d = Convert.ToDouble(value);
				string text = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
				// JSON has no NaN or infinity; those are kept as strings.
				if (double.IsNaN(d) || double.IsInfinity(d))
					WriteString(sb, text);
				else
					sb.Append(text);
			}
			else if (type.IsPrimitive || value is decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				Type valueType = GetDictionaryValueType(type);
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, Convert.ToString(entry.Key is Enum ? (object)Convert.ToInt64(entry.Key) : entry.Key, CultureInfo.InvariantCulture));
					sb.Append(':');
					WriteValue(sb, entry.Value, valueType);
				}
				sb.Append('}');
			}
			else if (value is IList)
			{
				Type elementType = GetElementType(type);
				sb.Append('[');
				bool first = true;
				foreach (object element in (IList)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteValue(sb, element, elementType);
				}
				sb.Append(']');
			}
			else
			{
				sb.Append('{');
				bool first = true;
				if (type != declaredType)
				{
					WriteString(sb, TypeKey);
					sb.Append(':');
					WriteString(sb, type.FullName);
					first = false;
				}
				foreach (FieldInfo field in GetSerializeFields(type))
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, field.Name);
					sb.Append(':');
					WriteValue(sb, field.GetValue(value), field.FieldType);
				}
				sb.Append('}');
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}
		#endregion

		#region read
		/// <summary>
		/// Turns a parsed value into an instance of targetType; "$type" in an object overrides it.
		/// </summary>
		static object ToObject(object node, Type targetType)
		{
			if (node == null)
				return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;

			Dictionary<string, object> map = node as Dictionary<string, object>;
			if (map != null)
			{
				Type type = targetType;
				object typeName;
				if (map.TryGetValue(TypeKey, out typeName) && typeName is string)
				{
					type = FindType((string)typeName);
					if (type == null)
						throw new FormatException("JSON: unknown type " + typeName);
				}
				if (typeof(IDictionary).IsAssignableFrom(type))
					return ToDictionary(map, type);
				if (type == typeof(object) || type.IsAbstract || type.IsInterface)
					throw new FormatException("JSON: no type for an object of " + targetType);

				object obj = Activator.CreateInstance(type, true);
				foreach (FieldInfo field in GetSerializeFields(type))
				{
					object fieldNode;
					if (map.TryGetValue(field.Name, out fieldNode))
						field.SetValue(obj, ToObject(fieldNode, field.FieldType));
				}
				return obj;
			}

			List<object> array = node as List<object>;
			if (array != null)
			{
				Type elementType = GetElementType(targetType);
				if (targetType.IsArray)
				{
					Array result = Array.CreateInstance(elementType, array.Count);
					for (int i = 0; i < array.Count; i++)
						result.SetValue(ToObject(array[i], elementType), i);
					return result;
				}
				Type listType = targetType;
				if (listType == typeof(object) || listType.IsInterface || listType.IsAbstract)
					listType = typeof(List<>).MakeGenericType(elementType);
				IList list = (IList)Activator.CreateInstance(listType, true);
				foreach (object element in array)
					list.Add(ToObject(element, elementType));
				return list;
			}

			return ToScalar(node, targetType);
		}

		static object ToDictionary(Dictionary<string, object> map, Type type)
		{
			IDictionary dict = (IDictionary)Activator.CreateInstance(type, true);
			Type keyType = typeof(string);
			Type valueType = GetDictionaryValueType(type);
			Type[] args = GetDictionaryArguments(type);
			if (args != null)
				keyType = args[0];
			foreach (KeyValuePair<string, object> entry in map)
			{
				if (entry.Key == TypeKey)
					continue;
				dict[ToScalar(entry.Key, keyType)] = ToObject(entry.Value, valueType);
			}
			return dict;
		}

		/// <summary>
		/// Converts a string, number or bool to a simple type (string, number, bool, enum).
		/// </summary>
		public static object ToScalar(object value, Type type)
		{
			if (type == typeof(object))
				return value;
			if (type == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type.IsEnum)
			{
				string text = value as string;
				if (text != null)
				{
					long number;
					if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
						return Enum.ToObject(type, number);
					return Enum.Parse(type, text, true);
				}
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(bool) && value is string)
			{
				string text = ((string)value).Trim();
				return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				return ToScalar(value, underlying);
			if (value is string && (type == typeof(float) || type == typeof(double)))
				return type == typeof(float) ? (object)float.Parse((string)value, CultureInfo.InvariantCulture) : double.Parse((string)value, CultureInfo.InvariantCulture);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static Type FindType(string name)
		{
			Type type;
			if (typeCache.TryGetValue(name, out type))
				return type;
			type = typeof(JsonSerializer).Assembly.GetType(name) ?? Type.GetType(name);
			if (type == null)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(name);
					if (type != null)
						break;
				}
			}
			if (type != null)
				typeCache[name] = type;
			return type;
		}

		static Type GetElementType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			foreach (Type t in GetTypeAndInterfaces(type))
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>))
					return t.GetGenericArguments()[0];
			}
			return typeof(object);
		}

		static Type[] GetDictionaryArguments(Type type)
		{
			foreach (Type t in GetTypeAndInterfaces(type))
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>))
					return t.GetGenericArguments();
			}
			return null;
		}

		static Type GetDictionaryValueType(Type type)
		{
			Type[] args = GetDictionaryArguments(type);
			return args != null ? args[1] : typeof(object);
		}

		static IEnumerable<Type> GetTypeAndInterfaces(Type type)
		{
			yield return type;
			foreach (Type t in type.GetInterfaces())
				yield return t;
		}
		#endregion

		#region parse
		static object ParseValue(string json, ref int index)
		{
			SkipWhitespace(json, ref index);
			if (index >= json.Length)
				throw new FormatException("JSON: unexpected end");
			char c = json[index];
			if (c == '{')
				return ParseObject(json, ref index);
			if (c == '[')
				return ParseArray(json, ref index);
			if (c == '"')
				return ParseString(json, ref index);
			if (c == '-' || (c >= '0' && c <= '9'))
				return ParseNumber(json, ref index);
			if (Match(json, ref index, "true"))
				return true;
			if (Match(json, ref index, "false"))
				return false;
			if (Match(json, ref index, "null"))
				return null;
			throw new FormatException("JSON: unexpected '" + c + "' at " + index);
		}

		static Dictionary<string, object> ParseObject(string json, ref int index)
		{
			Dictionary<string, object> map = new Dictionary<string, object>();
			index++;
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == '}')
			{
				index++;
				return map;
			}
			while (true)
			{
				SkipWhitespace(json, ref index);
				if (index >= json.Length || json[index] != '"')
					throw new FormatException("JSON: expected a name at " + index);
				string name = ParseString(json, ref index);
				SkipWhitespace(json, ref index);
				if (index >= json.Length || json[index] != ':')
					throw new FormatException("JSON: expected ':' at " + index);
				index++;
				map[name] = ParseValue(json, ref index);
				SkipWhitespace(json, ref index);
				if (index < json.Length && json[index] == ',')
				{
					index++;
					continue;
				}
				if (index < json.Length && json[index] == '}')
				{
					index++;
					return map;
				}
				throw new FormatException("JSON: expected ',' or '}' at " + index);
			}
		}

		static List<object> ParseArray(string json, ref int index)
		{
			List<object> list = new List<object>();
			index++;
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == ']')
			{
				index++;
				return list;
			}
			while (true)
			{
				list.Add(ParseValue(json, ref index));
				SkipWhitespace(json, ref index);
				if (index < json.Length && json[index] == ',')
				{
					index++;
					continue;
				}
				if (index < json.Length && json[index] == ']')
				{
					index++;
					return list;
				}
				throw new FormatException("JSON: expected ',' or ']' at " + index);
			}
		}

		static string ParseString(string json, ref int index)
		{
			StringBuilder sb = new StringBuilder();
			index++;
			while (index < json.Length)
			{
				char c = json[index++];
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (index >= json.Length)
					break;
				c = json[index++];
				switch (c)
				{
				case '"': sb.Append('"'); break;
				case '\\': sb.Append('\\'); break;
				case '/': sb.Append('/'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					if (index + 4 > json.Length)
						throw new FormatException("JSON: bad escape at " + index);
					sb.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					index += 4;
					break;
				default:
					throw new FormatException("JSON: bad escape at " + index);
				}
			}
			throw new FormatException("JSON: unterminated string");
		}

		static object ParseNumber(string json, ref int index)
		{
			int start = index;
			bool isWhole = true;
			while (index < json.Length)
			{
				char c = json[index];
				if (c == '.' || c == 'e' || c == 'E')
					isWhole = false;
				else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9')))
					break;
				index++;
			}
			string text = json.Substring(start, index - start);
			long whole;
			if (isWhole && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
				return whole;
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static bool Match(string json, ref int index, string word)
		{
			if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
				return false;
			index += word.Length;
			return true;
		}

		static void SkipWhitespace(string json, ref int index)
		{
			while (index < json.Length && char.IsWhiteSpace(json[index]))
				index++;
		}
		#endregion
	}
}
