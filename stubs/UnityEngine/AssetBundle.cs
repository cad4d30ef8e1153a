// Engine stand-in: UnityEngine.AssetBundle, AssetBundleManifest and Hash128. A bundle is a zip
// archive whose entries are asset files in the formats Resources reads (views, .asset, text,
// placeholders). An asset is named by its entry path or its file name, with or without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object, IAssetSource
	{
		readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> m_Names = new List<string>();
		readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null) return null;
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (Stream s = e.Open())
						using (MemoryStream ms = new MemoryStream())
						{
							s.CopyTo(ms);
							string name = e.FullName.Replace('\\', '/');
							bundle.m_Entries[name] = ms.ToArray();
							bundle.m_Names.Add(name);
						}
					}
				}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
			bundle.m_Name = "";
			return bundle;
		}

		// The entries the name can mean: the full path, or the file name, each with or without extension.
		IEnumerable<string> Matches(string name)
		{
			if (string.IsNullOrEmpty(name)) yield break;
			string n = name.Replace('\\', '/').ToLowerInvariant();
			foreach (string entry in m_Names)
			{
				string e = entry.ToLowerInvariant();
				if (Matches(e, n)) yield return entry;
			}
		}

		static bool Matches(string entry, string n)
		{
			string noExt = entry.Substring(0, entry.Length - Path.GetExtension(entry).Length);
			string file = Path.GetFileName(entry);
			string stem = Path.GetFileNameWithoutExtension(entry);
			return entry == n || noExt == n || file == n || stem == n;
		}

		Object LoadEntry(string entry, Type type)
		{
			string ext = AssetLoader.Ext(entry);
			string key = entry + "|" + AssetLoader.Kind(ext, type);
			Object o;
			if (m_Cache.TryGetValue(key, out o) && o != null) return o;
			try
			{
				o = AssetLoader.Load(entry, () => m_Entries[entry], type, this, f => LoadEntry(f, typeof(Texture2D)));
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle: could not load '" + entry + "': " + e.Message);
				o = null;
			}
			if (o != null) m_Cache[key] = o;
			return o;
		}

		Object Find(string name, Type type)
		{
			if (m_Destroyed) return null;
			if (type == null) type = typeof(Object);
			List<string> entries = new List<string>(Matches(name));
			entries.Sort((a, b) => AssetLoader.Fit(AssetLoader.Ext(b), type).CompareTo(AssetLoader.Fit(AssetLoader.Ext(a), type)));
			foreach (string entry in entries)
			{
				if (AssetLoader.Fit(AssetLoader.Ext(entry), type) < 0) continue;
				Object o = LoadEntry(entry, type);
				if (o == null) continue;
				if (typeof(Component).IsAssignableFrom(type) && o is GameObject) o = ((GameObject)o).GetComponent(type);
				if (o != null && type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		Object IAssetSource.LoadReferenced(string path, Type type)
		{
			return Find(path, type) ?? Resources.Load(Path.ChangeExtension(path, null), type);
		}

		public T LoadAsset<T>(string name) where T : Object { return (T)Find(name, typeof(T)); }
		public Object LoadAsset(string name, Type type) { return Find(name, type); }

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.m_Asset = Find(name, type);
			r.m_AllAssets = r.m_Asset == null ? new Object[0] : new Object[] { r.m_Asset };
			r.CompleteAtEndOfFrame();
			return r;
		}

		public AssetBundleRequest LoadAllAssetsAsync(Type type)
		{
			List<Object> all = new List<Object>();
			if (!m_Destroyed)
			{
				foreach (string entry in m_Names)
				{
					if (AssetLoader.Fit(AssetLoader.Ext(entry), type) < 0) continue;
					Object o = LoadEntry(entry, type);
					if (o != null && typeof(Component).IsAssignableFrom(type) && o is GameObject) o = ((GameObject)o).GetComponent(type);
					if (o != null && type.IsInstanceOfType(o)) all.Add(o);
				}
			}
			AssetBundleRequest r = new AssetBundleRequest();
			r.m_AllAssets = all.ToArray();
			r.m_Asset = all.Count > 0 ? all[0] : null;
			r.CompleteAtEndOfFrame();
			return r;
		}

		public string[] GetAllAssetNames()
		{
			string[] names = m_Names.ToArray();
			for (int i = 0; i < names.Length; i++) names[i] = names[i].ToLowerInvariant();
			return names;
		}

		public bool Contains(string name)
		{
			foreach (string e in Matches(name)) return true;
			return false;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in m_Cache.Values)
					if (o != null) DestroyImmediate(o, true);
			}
			m_Cache.Clear();
			m_Entries.Clear();
			m_Names.Clear();
			m_Destroyed = true;
		}
	}

	public class AssetBundleManifest : Object
	{
		[Serializable]
		internal class Entry
		{
			public string name = "";
			public string hash = "";
			public string[] dependencies = new string[0];
		}

		[SerializeField] internal Entry[] bundles = new Entry[0];

		Entry Get(string name)
		{
			foreach (Entry e in bundles)
				if (string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase)) return e;
			return null;
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Entry e = Get(assetBundleName);
			return e == null ? new Hash128() : Hash128.Parse(e.hash);
		}

		string[] GetDirectDependencies(string assetBundleName)
		{
			Entry e = Get(assetBundleName);
			return e == null || e.dependencies == null ? new string[0] : (string[])e.dependencies.Clone();
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> all = new List<string>();
			Stack<string> todo = new Stack<string>(GetDirectDependencies(assetBundleName));
			while (todo.Count > 0)
			{
				string d = todo.Pop();
				if (all.Contains(d) || string.Equals(d, assetBundleName, StringComparison.OrdinalIgnoreCase)) continue;
				all.Add(d);
				foreach (string dd in GetDirectDependencies(d)) todo.Push(dd);
			}
			return all.ToArray();
		}
	}

	public struct Hash128 : IEquatable<Hash128>
	{
		uint m_u32_0, m_u32_1, m_u32_2, m_u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3;
		}

		public bool isValid { get { return m_u32_0 != 0 || m_u32_1 != 0 || m_u32_2 != 0 || m_u32_3 != 0; } }

		public static Hash128 Parse(string hashString)
		{
			string h = (hashString ?? "").Trim();
			if (h.Length < 32) h = h.PadLeft(32, '0');
			uint[] u = new uint[4];
			for (int i = 0; i < 4; i++)
			{
				uint v;
				uint.TryParse(h.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out v);
				u[i] = v;
			}
			return new Hash128(u[0], u[1], u[2], u[3]);
		}

		public override string ToString()
		{
			return m_u32_0.ToString("x8") + m_u32_1.ToString("x8") + m_u32_2.ToString("x8") + m_u32_3.ToString("x8");
		}

		public bool Equals(Hash128 other) { return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
		public override int GetHashCode() { return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3); }
	}
}
