// Engine stand-in: turns an asset file into an engine object. A `.prefab` is a view (JSON) and
// becomes an inert GameObject template; a `.asset` is one object of the type its "type" names;
// text files become TextAssets; art and sound are blank placeholders named after the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	// Where a {"asset": "path"} reference inside a view or a .asset file is loaded from.
	internal interface IAssetSource
	{
		Object LoadReferenced(string path, Type type);
	}

	internal static class AssetLoader
	{
		static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".exr", ".hdr" };
		static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		static readonly string[] ModelExt = { ".fbx", ".obj", ".dae", ".blend", ".3ds" };

		static bool Is(string ext, string[] list) { return Array.IndexOf(list, ext) >= 0; }

		internal static string Ext(string file) { return Path.GetExtension(file).ToLowerInvariant(); }

		// How well a file of this extension can give the requested type (higher first; -1 never).
		internal static int Fit(string ext, Type type)
		{
			if (type == typeof(Object))
			{
				if (ext == ".prefab") return 6;
				if (ext == ".asset") return 5;
				if (Is(ext, TextExt)) return 4;
				if (Is(ext, ImageExt) || Is(ext, AudioExt) || ext == ".mat") return 3;
				return 1;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				return ext == ".prefab" ? 3 : Is(ext, ModelExt) ? 2 : -1;
			if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type)) return Is(ext, ImageExt) ? 3 : ext == ".asset" ? 1 : -1;
			if (type == typeof(AudioClip)) return Is(ext, AudioExt) ? 3 : -1;
			if (type == typeof(TextAsset)) return Is(ext, TextExt) ? 3 : -1;
			if (type == typeof(Material)) return ext == ".mat" ? 3 : ext == ".asset" ? 1 : -1;
			if (type == typeof(Shader)) return ext == ".shader" ? 3 : -1;
			if (type == typeof(Mesh)) return Is(ext, ModelExt) ? 3 : ext == ".asset" ? 1 : -1;
			if (ext == ".asset") return 3;
			if (ext == ".prefab" || Is(ext, TextExt) || Is(ext, ImageExt) || Is(ext, AudioExt)) return -1;
			return 1;
		}

		// The cache slot: an image loads as a Sprite or as its Texture2D, other files as one object.
		internal static string Kind(string ext, Type type)
		{
			return Is(ext, ImageExt) && type == typeof(Sprite) ? "sprite" : Is(ext, ModelExt) && type == typeof(Mesh) ? "mesh" : "main";
		}

		// Loads the file's object (null when it cannot give the requested type).
		internal static Object Load(string file, Func<byte[]> read, Type type, IAssetSource source, Func<string, Object> mainOf)
		{
			string ext = Ext(file);
			string stem = Path.GetFileNameWithoutExtension(file);
			Object result;
			if (ext == ".prefab") result = LoadView(stem, read(), source);
			else if (ext == ".asset") result = LoadAssetFile(stem, read(), source);
			else if (Is(ext, TextExt)) result = new TextAsset(read());
			else if (Is(ext, ImageExt))
			{
				if (type == typeof(Sprite))
				{
					Texture2D tex = mainOf(file) as Texture2D;
					if (tex == null) return null;
					result = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				}
				else result = new Texture2D(1, 1);
			}
			else if (Is(ext, AudioExt)) result = new AudioClip();
			else if (ext == ".mat") result = new Material(Shader.Find("Standard"));
			else if (ext == ".shader") result = Shader.Find(stem);
			else if (Is(ext, ModelExt)) result = type == typeof(Mesh) ? (Object)new Mesh() : new GameObject(stem, true);
			else if (type != typeof(Object) && !type.IsAbstract && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
				result = (Object)Cloner.CreateInstance(type);
			else result = null;
			if (result == null) return null;
			if (!(result is Shader)) result.m_Name = stem;
			MarkAsset(result);
			return result;
		}

		static void MarkAsset(Object o)
		{
			o.m_IsAsset = true;
			GameObject go = o as GameObject;
			if (go == null) return;
			foreach (Component c in go.m_Components) c.m_IsAsset = true;
			foreach (Transform t in go.m_Transform.m_Children) MarkAsset(t.m_GameObject);
		}

		// ---- .asset ----

		static Object LoadAssetFile(string stem, byte[] bytes, IAssetSource source)
		{
			using (JsonDocument doc = JsonDocument.Parse(bytes, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				JsonElement root = doc.RootElement;
				JsonElement typeEl;
				if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("type", out typeEl))
				{
					Debug.LogError("Asset '" + stem + "' has no \"type\".");
					return null;
				}
				Type type = Cloner.FindType(typeEl.GetString());
				if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
				{
					Debug.LogError("Asset '" + stem + "': unknown asset type '" + typeEl.GetString() + "'.");
					return null;
				}
				Object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInert(type) : (Object)Cloner.CreateInstance(type);
				obj.m_Name = stem;
				obj.m_IsAsset = true;
				View ctx = new View { name = stem, source = source };
				ctx.Apply(obj, root, "type");
				ScriptableObject so = obj as ScriptableObject;
				if (so != null) Messages.AwakeScriptableObject(so);
				return obj;
			}
		}

		// ---- .prefab views ----

		static GameObject LoadView(string stem, byte[] bytes, IAssetSource source)
		{
			using (JsonDocument doc = JsonDocument.Parse(bytes, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				View view = new View { name = stem, source = source };
				GameObject root = view.Build(doc.RootElement, null, stem);
				foreach (KeyValuePair<Component, JsonElement> p in view.pending)
					view.Apply(p.Key, p.Value, "type");
				return root;
			}
		}

		sealed class View
		{
			public string name;
			public IAssetSource source;
			public GameObject root;
			public readonly List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();

			void Warn(string message) { Debug.LogWarning("View '" + name + "': " + message); }

			public GameObject Build(JsonElement node, Transform parent, string defaultName)
			{
				string goName = defaultName;
				JsonElement el;
				if (node.TryGetProperty("name", out el) && el.ValueKind == JsonValueKind.String) goName = el.GetString();
				GameObject go = new GameObject(goName, true);
				if (root == null) root = go;
				if (node.TryGetProperty("active", out el) && (el.ValueKind == JsonValueKind.False || el.ValueKind == JsonValueKind.True)) go.m_Active = el.GetBoolean();
				if (node.TryGetProperty("layer", out el) && el.ValueKind == JsonValueKind.Number) go.m_Layer = el.GetInt32();
				if (node.TryGetProperty("tag", out el) && el.ValueKind == JsonValueKind.String) go.tag = el.GetString();
				if (parent != null)
				{
					go.m_Transform.m_Parent = parent;
					parent.m_Children.Add(go.m_Transform);
				}

				List<KeyValuePair<Type, JsonElement>> comps = new List<KeyValuePair<Type, JsonElement>>();
				bool rect = parent is RectTransform;
				if (node.TryGetProperty("components", out el) && el.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement c in el.EnumerateArray())
					{
						JsonElement t;
						string typeName = c.TryGetProperty("type", out t) ? t.GetString() : null;
						Type type = Cloner.FindType(typeName);
						if (type == null || !typeof(Component).IsAssignableFrom(type))
						{
							Warn("unknown component type '" + typeName + "' on '" + goName + "'");
							continue;
						}
						if (type == typeof(RectTransform) || NeedsRect(type)) rect = true;
						comps.Add(new KeyValuePair<Type, JsonElement>(type, c));
					}
				}
				if (rect) go.m_Transform.ReplaceWithRectTransform();

				HashSet<Component> claimed = new HashSet<Component>();
				foreach (KeyValuePair<Type, JsonElement> c in comps)
				{
					Component comp = null;
					if (typeof(Transform).IsAssignableFrom(c.Key)) comp = go.m_Transform;
					else
					{
						// A component that RequireComponent already added is the one the view describes.
						foreach (Component existing in go.m_Components)
							if (existing.GetType() == c.Key && !claimed.Contains(existing)) { comp = existing; break; }
						if (comp == null) comp = go.AddComponent(c.Key);
					}
					if (comp == null) continue;
					claimed.Add(comp);
					pending.Add(new KeyValuePair<Component, JsonElement>(comp, c.Value));
				}

				if (node.TryGetProperty("children", out el) && el.ValueKind == JsonValueKind.Array)
					foreach (JsonElement child in el.EnumerateArray())
						Build(child, go.m_Transform, "GameObject");
				return go;
			}

			static bool NeedsRect(Type type)
			{
				if (type.Name == "Canvas") return true;
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (r.m_Type0 == typeof(RectTransform) || r.m_Type1 == typeof(RectTransform) || r.m_Type2 == typeof(RectTransform)) return true;
				return false;
			}

			// Sets the keys of a JSON object on the fields (public or [SerializeField]) or public settable
			// properties of target.
			public void Apply(object target, JsonElement obj, string skip)
			{
				Type type = target.GetType();
				foreach (JsonProperty p in obj.EnumerateObject())
				{
					if (p.Name == skip) continue;
					FieldInfo field = FindField(type, p.Name);
					if (field != null)
					{
						try
						{
							field.SetValue(target, Convert(p.Value, field.FieldType, field.GetValue(target)));
						}
						catch (Exception e)
						{
							Warn(type.Name + "." + p.Name + ": " + e.Message);
						}
						continue;
					}
					PropertyInfo prop = FindProperty(type, p.Name);
					if (prop != null)
					{
						try
						{
							object current = prop.CanRead ? prop.GetValue(target) : null;
							prop.SetValue(target, Convert(p.Value, prop.PropertyType, current));
						}
						catch (Exception e)
						{
							Warn(type.Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
						}
						continue;
					}
					Warn(type.Name + " has no serialized field or settable property '" + p.Name + "'");
				}
			}

			static FieldInfo FindField(Type type, string name)
			{
				foreach (FieldInfo f in Cloner.SerializedFields(type))
					if (f.Name == name) return f;
				return null;
			}

			static PropertyInfo FindProperty(Type type, string name)
			{
				for (Type t = type; t != null; t = t.BaseType)
				{
					PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
					if (p != null && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0) return p;
				}
				return null;
			}

			object Convert(JsonElement v, Type type, object current)
			{
				Type under = Nullable.GetUnderlyingType(type);
				if (under != null)
				{
					if (v.ValueKind == JsonValueKind.Null) return null;
					type = under;
				}
				if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
				if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
				if (type == typeof(bool)) return v.GetBoolean();
				if (type.IsEnum)
				{
					if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(type, v.GetInt64());
					return Enum.Parse(type, v.GetString(), true);
				}
				if (type.IsPrimitive || type == typeof(decimal))
				{
					if (v.ValueKind == JsonValueKind.String) return System.Convert.ChangeType(v.GetString(), type, System.Globalization.CultureInfo.InvariantCulture);
					if (type == typeof(char)) return (char)v.GetInt32();
					return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (typeof(Object).IsAssignableFrom(type)) return ConvertReference(v, type);
				if (type.IsArray)
				{
					Type et = type.GetElementType();
					List<object> items = new List<object>();
					foreach (JsonElement e in v.EnumerateArray()) items.Add(Convert(e, et, null));
					Array a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					Type et = type.GetGenericArguments()[0];
					IList list = (IList)Activator.CreateInstance(type);
					foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, et, null));
					return list;
				}
				object target = current ?? Cloner.CreateInstance(type);
				if (v.ValueKind == JsonValueKind.Array)
				{
					// [1, 2, 3] fills the fields in their order (x, y, z / r, g, b, a).
					FieldInfo[] fields = Cloner.SerializedFields(type);
					int i = 0;
					foreach (JsonElement e in v.EnumerateArray())
					{
						if (i >= fields.Length) break;
						fields[i].SetValue(target, Convert(e, fields[i].FieldType, fields[i].GetValue(target)));
						i++;
					}
					return target;
				}
				Apply(target, v, null);
				return target;
			}

			object ConvertReference(JsonElement v, Type type)
			{
				JsonElement el;
				if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out el))
				{
					string path = el.GetString() ?? "";
					GameObject go = ResolvePath(path);
					if (go == null)
					{
						Warn("reference '" + path + "' not found");
						return null;
					}
					if (type.IsAssignableFrom(typeof(GameObject))) return go;
					Component c = go.GetComponent(type);
					if (c == null) Warn("'" + path + "' has no " + type.Name);
					return c;
				}
				if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out el))
				{
					string path = el.GetString();
					Object o = source == null ? null : source.LoadReferenced(path, type);
					if (o == null) Warn("asset '" + path + "' (" + type.Name + ") not found");
					return o;
				}
				throw new FormatException("a reference is {\"ref\": \"Child/Path\"} or {\"asset\": \"Path/File.ext\"}");
			}

			GameObject ResolvePath(string path)
			{
				if (root == null) return null;
				string p = path.Trim('/');
				if (p.Length == 0 || p == "." || p == root.m_Name) return root;
				Transform t = root.m_Transform.Find(p);
				if (t == null && p.StartsWith(root.m_Name + "/")) t = root.m_Transform.Find(p.Substring(root.m_Name.Length + 1));
				return t == null ? null : t.m_GameObject;
			}
		}
	}
}
