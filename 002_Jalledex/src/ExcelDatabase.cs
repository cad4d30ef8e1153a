using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// One data table, a sheet loaded from Config/*.asset:
	/// { "type": "Jalledex.ExcelDatabase",
	///   "columns": ["templateId", "name", "npcIds"],
	///   "rows": [ { "cells": ["1", "First", "5000,0,6001,0"] }, ... ] }
	/// Every cell is text (the asset loader also takes a plain JSON value, e.g. 1, true or
	/// [5000, 0], and gives its text). A row object is filled by column name into its public
	/// fields, each cell read by the type of its field: numbers, bools (true/false or 1/0), enums
	/// (name or number), strings, arrays and lists (items split by ',', or a JSON array), and plain
	/// classes (a JSON object, filled by name too). An empty cell gives an empty array, "" or 0.
	/// Columns with no field, and fields with no column, are left alone. The key of a row is its
	/// "templateId" cell (the first column if there is none).
	/// </summary>
	public class ExcelDatabase : ScriptableObject
	{
		public const string KeyColumn = "templateId";

		[Serializable]
		public class Row
		{
			public string[] cells;
		}

		public string[] columns;
		public List<Row> rows = new List<Row>();

		List<int> keys_;
		Dictionary<int, int> rowIndices_;
		// One row object per row class and key, so what a caller stores on a row stays there.
		Dictionary<Type, Dictionary<int, object>> rowCache_ = new Dictionary<Type, Dictionary<int, object>>();

		static readonly Dictionary<Type, Dictionary<string, FieldInfo>> publicFields = new Dictionary<Type, Dictionary<string, FieldInfo>>();

		/// <summary>
		/// The keys in table order.
		/// </summary>
		public List<int> GetKeys()
		{
			return new List<int>(Keys);
		}

		public int GetKey(int index)
		{
			return Keys[index];
		}

		/// <summary>
		/// The row of this key, made once and then cached; null when the table has no such key.
		/// </summary>
		public T GetRow<T>(int key) where T : class, new()
		{
			BuildIndex();

			Dictionary<int, object> cache;
			if (!rowCache_.TryGetValue(typeof(T), out cache))
			{
				cache = new Dictionary<int, object>();
				rowCache_[typeof(T)] = cache;
			}

			object cached;
			if (cache.TryGetValue(key, out cached))
				return (T)cached;

			int index;
			if (!rowIndices_.TryGetValue(key, out index))
				return null;

			T row = new T();
			FillRow(row, key, rows[index].cells);
			cache[key] = row;
			return row;
		}

		List<int> Keys
		{
			get
			{
				BuildIndex();
				return keys_;
			}
		}

		void BuildIndex()
		{
			if (keys_ != null)
				return;

			keys_ = new List<int>();
			rowIndices_ = new Dictionary<int, int>();
			int keyColumn = columns == null ? -1 : Array.IndexOf(columns, KeyColumn);
			if (keyColumn < 0)
				keyColumn = 0;

			for (int i = 0; rows != null && i < rows.Count; i++)
			{
				string[] cells = rows[i] == null ? null : rows[i].cells;
				if (cells == null || cells.Length <= keyColumn || string.IsNullOrEmpty(cells[keyColumn]))
					continue;

				int key = int.Parse(cells[keyColumn].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
				if (rowIndices_.ContainsKey(key))
				{
					Debugger.Error("{0}: key {1} is repeated", name, key);
					continue;
				}
				rowIndices_[key] = i;
				keys_.Add(key);
			}
		}

		void FillRow(object row, int key, string[] cells)
		{
			if (columns == null || cells == null)
				return;

			Dictionary<string, FieldInfo> fields = GetPublicFields(row.GetType());
			for (int i = 0; i < columns.Length && i < cells.Length; i++)
			{
				FieldInfo field;
				if (cells[i] == null || !fields.TryGetValue(columns[i], out field))
					continue;

				try
				{
					field.SetValue(row, ParseCell(cells[i], field.FieldType));
				}
				catch (Exception e)
				{
					throw new FormatException(string.Format("{0}: row {1}, column {2}: cannot read \"{3}\" as {4}", name, key, columns[i], cells[i], field.FieldType.Name), e);
				}
			}
		}

		static Dictionary<string, FieldInfo> GetPublicFields(Type type)
		{
			Dictionary<string, FieldInfo> fields;
			if (!publicFields.TryGetValue(type, out fields))
			{
				fields = new Dictionary<string, FieldInfo>();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!field.IsInitOnly)
						fields[field.Name] = field;
				}
				publicFields[type] = fields;
			}
			return fields;
		}

		/// <summary>
		/// Reads one cell as the given type.
		/// </summary>
		public static object ParseCell(string text, Type type)
		{
			string trimmed = text.Trim();
			if (type == typeof(string))
				return text;

			Type elementType = GetElementType(type);
			if (elementType != null)
			{
				List<object> items = new List<object>();
				if (trimmed.StartsWith("["))
				{
					foreach (JsonNode node in JsonNode.Parse(trimmed).AsArray())
						items.Add(FromNode(node, elementType));
				}
				else if (trimmed.Length > 0)
				{
					foreach (string part in trimmed.Split(','))
						items.Add(ParseCell(part.Trim(), elementType));
				}
				return MakeList(items, type, elementType);
			}

			if (IsPlainClass(type))
				return trimmed.Length == 0 ? null : FromNode(JsonNode.Parse(trimmed), type);

			if (trimmed.Length == 0)
				return type.IsValueType ? Activator.CreateInstance(type) : null;

			if (type.IsEnum)
				return Enum.Parse(type, trimmed, true);
			if (type == typeof(bool))
				return trimmed == "1" || string.Equals(trimmed, "true", StringComparison.OrdinalIgnoreCase);
			return Convert.ChangeType(trimmed, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A value from a JSON cell: objects fill public fields by name.
		/// </summary>
		static object FromNode(JsonNode node, Type type)
		{
			if (node == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;

			JsonObject map = node as JsonObject;
			if (map != null)
			{
				object obj = Activator.CreateInstance(type, true);
				Dictionary<string, FieldInfo> fields = GetPublicFields(type);
				foreach (KeyValuePair<string, JsonNode> pair in map)
				{
					FieldInfo field;
					if (fields.TryGetValue(pair.Key, out field))
						field.SetValue(obj, FromNode(pair.Value, field.FieldType));
				}
				return obj;
			}

			JsonArray array = node as JsonArray;
			if (array != null)
			{
				Type elementType = GetElementType(type) ?? typeof(object);
				List<object> items = new List<object>();
				foreach (JsonNode element in array)
					items.Add(FromNode(element, elementType));
				return MakeList(items, type, elementType);
			}

			return ParseCell(node.ToString(), type);
		}

		static object MakeList(List<object> items, Type type, Type elementType)
		{
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(items[i], i);
				return array;
			}
			IList list = (IList)Activator.CreateInstance(type);
			foreach (object item in items)
				list.Add(item);
			return list;
		}

		static Type GetElementType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return type.GetGenericArguments()[0];
			return null;
		}

		static bool IsPlainClass(Type type)
		{
			return type.IsClass && type != typeof(string) && type != typeof(object) && !typeof(UnityEngine.Object).IsAssignableFrom(type);
		}
	}
}
