using System.Collections.Generic;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// One bundle, downloaded through WWW from AssetBundleManager.GetValidURL and counted by
	/// reference: it starts with one reference, and when the count reaches 0 the bundle is
	/// unloaded and its name queued in RemoveBundleNames. Each asset name gets one
	/// LoadAssetProcess.
	/// </summary>
	public class LoadedAssetBundle {
		private string name;
		private int refCount = 1;
		private Dictionary<string, LoadAssetProcess> processes = new Dictionary<string, LoadAssetProcess>();

		/// <summary>
		/// The download in progress; null once it has finished or failed.
		/// </summary>
		public WWW www { get; private set; }

		public AssetBundle AssetBundle { get; private set; }

		/// <summary>
		/// Null while the bundle is loading or loaded well.
		/// </summary>
		public string Error { get; private set; }

		public bool IsRootTask { get; set; }

		/// <summary>
		/// Operations still waiting on this bundle.
		/// </summary>
		public int OperationCount { get; set; }

		public int RefCount {
			get { return refCount; }
		}

		public LoadedAssetBundle(string assetBundleName) {
			name = assetBundleName;
			www = new WWW(AssetBundleManager.GetValidURL(assetBundleName));
		}

		public bool IsFinished() {
			return www == null;
		}

		public void AddRef() {
			refCount++;
		}

		/// <summary>
		/// The last reference unloads the bundle; unloadAllLoadedObjects is passed to
		/// AssetBundle.Unload.
		/// </summary>
		public void UnRef(bool unloadAllLoadedObjects = true) {
			if (refCount <= 0) {
				return;
			}

			refCount--;
			if (refCount > 0) {
				return;
			}

			if (www != null) {
				www.Dispose();
				www = null;
			}

			if (AssetBundle != null) {
				AssetBundle.Unload(unloadAllLoadedObjects);
				AssetBundle = null;
			}

			processes.Clear();
			AssetBundleManager.Instance.RemoveBundleNames.Add(name);
		}

		/// <summary>
		/// True while an asset is still loading or a loaded asset is still alive.
		/// </summary>
		public bool IsLoadedObjectValid() {
			foreach (LoadAssetProcess process in processes.Values) {
				if (!process.IsDone || process.GetLoadedObject() != null) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Takes the bundle from a finished download, or its error.
		/// </summary>
		public void OnUpdateWWW() {
			if (www == null || !www.isDone) {
				return;
			}

			if (!string.IsNullOrEmpty(www.error)) {
				Error = www.error;
			} else {
				AssetBundle = www.assetBundle;
				if (AssetBundle == null) {
					Error = name + " is not an asset bundle";
				}
			}

			www.Dispose();
			www = null;
		}

		/// <summary>
		/// False while the asset has no process or is still loading; true once it is done, with a
		/// null asset if it failed.
		/// </summary>
		public bool TryGetLoadAssetObject(string assetName, out object asset) {
			asset = null;
			LoadAssetProcess process;
			if (assetName == null || !processes.TryGetValue(assetName, out process)) {
				return false;
			}
			return process.TryGetLoadedObject(out asset);
		}

		internal void AddAssetProcess(string assetName, LoadAssetProcess process) {
			processes[assetName] = process;
		}

		/// <summary>
		/// Starts loading the asset from the bundle, once per name.
		/// </summary>
		public void LoadAssetAsync(string assetName, System.Type type) {
			if (AssetBundle == null || assetName == null || processes.ContainsKey(assetName)) {
				return;
			}
			processes[assetName] = new LoadAssetProcess(this, assetName, type);
		}
	}
}
