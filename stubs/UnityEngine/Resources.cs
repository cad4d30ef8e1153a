// Engine stand-in: UnityEngine.Resources, reading the folder `Resources/` beside the running
// assemblies. A path is matched, without regard to case, against the files' paths without their
// extensions; a loaded asset is kept, so loading it again gives the same object.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		sealed class Folder : IAssetSource
		{
			public Object LoadReferenced(string path, Type type) { return LoadFile(path, type, true); }
		}

		static readonly Folder s_Source = new Folder();
		static Dictionary<string, List<string>> s_Index;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string Key(string path)
		{
			return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
		}

		static Dictionary<string, List<string>> Index
		{
			get
			{
				if (s_Index != null) return s_Index;
				s_Index = new Dictionary<string, List<string>>();
				string root = Root;
				if (!Directory.Exists(root)) return s_Index;
				foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
					string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
					string dir = Path.GetDirectoryName(rel);
					string stem = Path.GetFileNameWithoutExtension(rel);
					string key = Key(string.IsNullOrEmpty(dir) ? stem : dir + "/" + stem);
					List<string> list;
					if (!s_Index.TryGetValue(key, out list)) s_Index[key] = list = new List<string>();
					list.Add(file);
				}
				return s_Index;
			}
		}

		// path: without extension (Resources.Load); with one (a view's {"asset": ...}), that file is preferred.
		static Object LoadFile(string path, Type type, bool mayHaveExtension)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (type == null) type = typeof(Object);
			string key = Key(path);
			List<string> files;
			string wantedExt = null;
			if (!Index.TryGetValue(key, out files) && mayHaveExtension)
			{
				wantedExt = Path.GetExtension(key);
				if (wantedExt.Length > 0) Index.TryGetValue(key.Substring(0, key.Length - wantedExt.Length), out files);
			}
			if (files == null) return null;
			List<string> ordered = new List<string>(files);
			ordered.Sort((a, b) => Rank(b, type, wantedExt).CompareTo(Rank(a, type, wantedExt)));
			foreach (string file in ordered)
			{
				if (Rank(file, type, wantedExt) < 0) continue;
				Object o = LoadCached(file, type);
				if (o == null) continue;
				if (typeof(Component).IsAssignableFrom(type) && o is GameObject) o = ((GameObject)o).GetComponent(type);
				if (o != null && type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		static int Rank(string file, Type type, string wantedExt)
		{
			string ext = AssetLoader.Ext(file);
			int fit = AssetLoader.Fit(ext, type);
			if (fit >= 0 && wantedExt != null && ext == wantedExt) fit += 10;
			return fit;
		}

		static Object LoadCached(string file, Type type)
		{
			string ext = AssetLoader.Ext(file);
			string cacheKey = file + "|" + AssetLoader.Kind(ext, type);
			Object o;
			if (s_Cache.TryGetValue(cacheKey, out o) && o != null) return o;
			try
			{
				o = AssetLoader.Load(file, () => File.ReadAllBytes(file), type, s_Source, f => LoadCached(f, typeof(Texture2D)));
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: could not load '" + file + "': " + e.Message);
				o = null;
			}
			if (o != null) s_Cache[cacheKey] = o;
			return o;
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return LoadFile(path, systemTypeInstance, false);
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			// The asset is loaded right here, synchronously, before the request is returned,
			// whereas Unity loads it in the background.
			r.m_Asset = Load(path, type);
			r.CompleteAtEndOfFrame();
			return r;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing, so every loaded asset stays in s_Cache, whereas Unity unloads assets
			// that nothing references any more.
			AsyncOperation op = new AsyncOperation();
			op.CompleteAtEndOfFrame();
			return op;
		}

		internal static void Reset()
		{
			s_Cache.Clear();
			s_Index = null;
		}
	}
}
