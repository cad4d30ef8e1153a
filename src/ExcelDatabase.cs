using System;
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
	///   "rows": [ { "cells": [1, "First", [5000, 0, 6001, 0]] }, ... ] }
	/// Every cell is text (the asset loader gives a plain JSON value, e.g. 1, true or [5000, 0],
	/// as its text). A row object is filled by column name into its public fields, each cell read
	/// by the type of its field: numbers, bools (true/false or 1/0), strings, and arrays (a JSON
	/// array) of these or of plain classes (a JSON object, filled by name too). Fields with no
	/// column are left alone. The key of a row is its "templateId" cell.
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
			FillRow(row, rows[index].cells);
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
			int keyColumn = Array.IndexOf(columns, KeyColumn);
			for (int i = 0; i < rows.Count; i++)
			{
				int key = int.Parse(rows[i].cells[keyColumn].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
				rowIndices_[key] = i;
				keys_.Add(key);
			}
		}

		void FillRow(object row, string[] cells)
		{
			Dictionary<string, FieldInfo> fields = GetPublicFields(row.GetType());
			for (int i = 0; i < columns.Length; i++)
			{
				FieldInfo field = fields[columns[i]];
				field.SetValue(row, ParseCell(cells[i], field.FieldType));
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
		static object ParseCell(string text, Type type)
		{
			if (type == typeof(string))
				return text;

			if (type.IsArray)
			{
				JsonArray nodes = JsonNode.Parse(text).AsArray();
				Array array = Array.CreateInstance(type.GetElementType(), nodes.Count);
				for (int i = 0; i < nodes.Count; i++)
					array.SetValue(FromNode(nodes[i], type.GetElementType()), i);
				return array;
			}

			string trimmed = text.Trim();
			if (type == typeof(bool))
				return trimmed == "1" || string.Equals(trimmed, "true", StringComparison.OrdinalIgnoreCase);
			return Convert.ChangeType(trimmed, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A value from a JSON array: objects fill public fields by name.
		/// </summary>
		static object FromNode(JsonNode node, Type type)
		{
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

			return ParseCell(node.ToString(), type);
		}
	}
}
