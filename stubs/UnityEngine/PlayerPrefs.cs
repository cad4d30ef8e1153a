// Engine stand-in: UnityEngine.PlayerPrefs. Values are kept in memory and written to
// persistentDataPath/PlayerPrefs.json on Save (and when the application quits).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_File;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (s_Values != null && s_File == file) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				try
				{
					if (File.Exists(file))
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								JsonElement v = p.Value;
								string type = v.GetProperty("type").GetString();
								if (type == "int") s_Values[p.Name] = v.GetProperty("value").GetInt32();
								else if (type == "float") s_Values[p.Name] = v.GetProperty("value").GetSingle();
								else s_Values[p.Name] = v.GetProperty("value").GetString();
							}
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
				}
				return s_Values;
			}
		}

		/// <summary>
		/// Only int values can be set and read here. Unity's PlayerPrefs also has SetFloat,
		/// SetString, GetFloat, GetString, HasKey, DeleteKey and DeleteAll.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void Save()
		{
			Dictionary<string, object> values = Values;
			try
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (KeyValuePair<string, object> kv in values)
						{
							w.WriteStartObject(kv.Key);
							if (kv.Value is int) { w.WriteString("type", "int"); w.WriteNumber("value", (int)kv.Value); }
							else if (kv.Value is float) { w.WriteString("type", "float"); w.WriteNumber("value", (float)kv.Value); }
							else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
							w.WriteEndObject();
						}
						w.WriteEndObject();
					}
					File.WriteAllBytes(s_File, ms.ToArray());
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not write " + s_File + ": " + e.Message);
			}
		}

		// Forgets what is in memory (the next access reads the file again).
		internal static void Reset()
		{
			s_Values = null;
			s_File = null;
		}
	}
}
