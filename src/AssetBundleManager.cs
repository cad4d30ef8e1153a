/*
 * Loads assets and scenes from asset bundles listed in a manifest, from Resources, or in the
 * editor from the asset database, and keeps the bookkeeping for bundles in flight. Callers go
 * through LoadAssetAsync or LoadLevelAsync, which pick an operation type, register bundle entries
 * and their dependencies in bundles, and queue the operation in loadingOperations. Update, run by
 * Unity each frame, advances bundles that still have a www request, releases idle root bundles,
 * applies queued removals and steps operations until they report false. Finished asset loads are
 * recorded per key in loadedAssets so TryGetLoadedAsset can return them later.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalledex
{
    public class AssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize from the TestAssetBundleInEditor setting; while false in the editor,
        /// Initialize does not read the manifest and no load goes through a bundle.
        /// </summary>
        internal static bool IsLoadAssetBundleInEditor = false;

        public static string BaseDownloadURL;

        /// <summary>
        /// Bundles shipped in StreamingAssets; GetValidURL falls back to this when no patched copy
        /// exists under the external path.
        /// </summary>
        public static string BaseLocalURL = "file://" + Application.streamingAssetsPath + "/Bundles/";
        public static string ExternalLocalURL = "file://" + AssetManager.ExternalPath;

        /// <summary>
        /// GetAssetName treats a sprite whose file name starts with this, compared
        /// case-insensitively, as packed and prefixes it with SpritePrefix.
        /// </summary>
        public static string PackedPrefix = "atl_";
        public static string SpritePrefix = "Assets/" + AssetManager.ResFolderName + '/';

        /// <summary>
        /// Pending operations. Update removes each one as soon as its Update returns false, so
        /// GetLoadOperation can reuse only operations still in this list.
        /// </summary>
        List<LoadOperation> loadingOperations = new List<LoadOperation>();

        /// <summary>
        /// Bundle entries for roots and dependencies alike, keyed by bundle name (the ".ab" path
        /// for async loads); LoadAssetBundleInternal shares one entry per name by reference
        /// counting.
        /// </summary>
        private Dictionary<string, LoadedAssetBundle> bundles = new Dictionary<string, LoadedAssetBundle>();
        /// <summary>
        /// Assets from finished operations, grouped in a WeakList per key; OnAssetLoadComplete
        /// fills it and TryGetLoadedAsset reads it.
        /// </summary>
        private Dictionary<string, WeakList<object>> loadedAssets = new Dictionary<string, WeakList<object>>();

        private static AssetBundleManager instance;
        // 已经从内存List中移除, 即将被删除
        List<string> removeBundleNames = new List<string>();

        /// <summary>
        /// Comparing these two hashes tells whether ResFolderName is the plain Resources folder;
        /// LoadAssetAsync uses it to choose between the editor asset database and Resources
        /// loading.
        /// </summary>
        static int ResFolderNameHash = Animator.StringToHash(AssetManager.ResFolderName);
        static int ResourcesHash = Animator.StringToHash("Resources");

        public List<LoadOperation> Operations { get { return loadingOperations; } }

        public Dictionary<string, LoadedAssetBundle> Bundles
        {
            get { return bundles; }
        }

        public List<string> RemoveBundleNames { get { return removeBundleNames; } }

        private static UnityEngine.AssetBundleManifest manifest = null;

        public static UnityEngine.AssetBundleManifest Manifest
        {
            get { return manifest; }
            internal set { manifest = value; }
        }

        public static bool LoadAssetBundleInEditor { get { return IsLoadAssetBundleInEditor; } }

        /// <summary>
        /// Created lazily: Initialize adds the component, and the constructor assigns instance when
        /// Unity builds it, which is what makes this return non-null afterwards.
        /// </summary>
        public static AssetBundleManager Instance
        {
            get
            {
                if (instance == null)
                {
                    Initialize();
                }

                return instance;
            }
        }

        public AssetBundleManager()
        {
            instance = this;
        }

        /// <summary>
        /// Prefers a patched copy under ExternalPath/Bundles; e.g. for "ui.ab", if that file exists
        /// the result is ExternalLocalURL + "Bundles/ui.ab", otherwise BaseLocalURL + "ui.ab".
        /// </summary>
        public static string GetValidURL(string assetBundleName)
        {
            string prefix = File.Exists(AssetManager.ExternalPath + "Bundles/" + assetBundleName) ? ExternalLocalURL + "Bundles/" : BaseLocalURL;
            return prefix + assetBundleName;
        }

        // 检查该 asset 是否存在 pack 的 assetbundle 中
        public static bool IsAssetExist(string assetBundleName)
        {
            // With no manifest loaded, as in the editor without bundle testing or when the
            // manifest bytes were not found, nothing counts as bundled and callers fall back to
            // Resources.
            if (Manifest == null)
            {
                return false;
            }

            // 理论上用hash检查应该快, 但已处理过的asset会从ref中找到, 没有被处理的asset只能去manifest被查询, 综合下来这样更合理
            // A bundle the manifest does not list has an empty (invalid) hash.
            return Manifest.GetAssetBundleHash(assetBundleName).isValid;
        }

        /// <summary>
        /// Linear search that needs both names to match exactly; returns the first match or null.
        /// </summary>
        internal LoadOperation GetLoadOperation(string assetBundleName, string assetName)
        {
            for (int i = 0; i < loadingOperations.Count; i++)
            {
                LoadOperation op = loadingOperations[i];
                if (op.AssetBundleName == assetBundleName && op.AssetName == assetName)
                {
                    return op;
                }
            }

            return null;
        }

        // 获取加载完成的assetbundle
        // 注：加载完成的assetbundle可能会被过渡释放掉，
        // 所以使用前需要检查
        internal float TryGetLoadFinishedBundle(string assetBundleName, out LoadedAssetBundle task)
        {
            // Returns 0 when the bundle is not tracked, otherwise a value in [0, 1] that reaches 1
            // only when the bundle itself and every dependency are finished.
            if (!bundles.TryGetValue(assetBundleName, out task))
            {
                return 0f;
            }

            bool isDone = task.IsFinished();
            if (Manifest == null)
            {
                return isDone ? 1 : 0;
            }

            string[] dependencies = Manifest.GetAllDependencies(assetBundleName);
            if (dependencies == null || dependencies.Length == 0)
            {
                return isDone ? 1 : 0;
            }

            // Progress is the share of dependencies ahead of the first missing or unfinished one;
            // e.g. with 4 dependencies where the third (i = 2) is still loading, the result is 2 /
            // 4 = 0.5. If all dependencies are finished but the root is not, the result drops to
            // 0.
            float progress = 0;
            for (int i = 0; i < dependencies.Length; i++)
            {
                progress = (float) i / dependencies.Length;
                LoadedAssetBundle bundle = null;
                if (!bundles.TryGetValue(dependencies[i], out bundle))
                {
                    // A dependency without an entry was never registered or has already been
                    // removed; the progress so far is returned and the caller keeps waiting.
                    Debugger.Error("can't find {0} when loading {1}", dependencies[i], assetBundleName);
                    return progress;
                }

                if (!bundle.IsFinished())
                {
                    return progress;
                }
            }

            return isDone ? 1 : 0;
        }

        public static void Initialize()
        {
            // The manager lives as a component on the engine's GameObject, so Unity calls its
            // Update each frame.
            Util.GetOrAddComponent<AssetBundleManager>(Singleton<Engine>.Instance.GameObject);

            if (Application.isEditor)
            {
                IsLoadAssetBundleInEditor = Engine.GetBool("TestAssetBundleInEditor", false);
                if (!IsLoadAssetBundleInEditor)
                {
                    // 编辑器下非强制使用AssetBundle
                    return;
                }
            }

            // 加载 manifest
            byte[] bytes = AssetManager.LoadBytes("Bundles/Mainfest");
            // The manifest is itself stored as a bundle; Unload(false) frees the bundle but keeps
            // the loaded manifest object, which stays referenced through Manifest.
            if (bytes != null)
            {
                var ab = AssetBundle.LoadFromMemory(bytes);
                Manifest = ab.LoadAsset<UnityEngine.AssetBundleManifest>("AssetBundleManifest");
                ab.Unload(false);
            }
        }

        protected LoadedAssetBundle LoadAssetBundle(string assetBundleName)
        {
            // Names queued in RemoveBundleNames are dropped first, so LoadAssetBundleInternal does
            // not find a bundle that is waiting for removal and AddRef it.
            RemoveUnusedBundlesImmediate();

            LoadedAssetBundle task = LoadAssetBundleInternal(assetBundleName);
            // Only the requested bundle is a root; Update considers only root bundles for
            // automatic release.
            task.IsRootTask = true;

            // Load dependencies.
            if (Manifest == null)
            {
                return task;
            }

            string[] dependencies = Manifest.GetAllDependencies(assetBundleName);
            if (dependencies == null || dependencies.Length == 0)
            {
                return task;
            }

            // Each dependency gets its own entry or an extra reference, and its OperationCount is
            // raised just like the root's.
            for (int i = 0; i < dependencies.Length; i++)
            {
                LoadedAssetBundle dependBundle = LoadAssetBundleInternal(dependencies[i]);
                dependBundle.IsRootTask = false;
            }

            return task;
        }

        /// <summary>
        /// Every call counts once in OperationCount; an existing entry also gains a reference,
        /// while a new entry is added to bundles.
        /// </summary>
        protected LoadedAssetBundle LoadAssetBundleInternal(string assetBundleName)
        {
            LoadedAssetBundle bundle = null;
            bundles.TryGetValue(assetBundleName, out bundle);
            if (bundle != null)
            {
                bundle.AddRef();
            }
            else
            {
                bundle = new LoadedAssetBundle(assetBundleName);
                bundles.Add(assetBundleName, bundle);
            }

            bundle.OperationCount++;
            return bundle;
        }

        private void RemoveUnusedBundlesImmediate()
        {
            // Removes each queued name from bundles and then empties the queue; names that are no
            // longer present are ignored by Dictionary.Remove.
            int count = RemoveBundleNames.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    bundles.Remove(RemoveBundleNames[i]);
                }

                RemoveBundleNames.Clear();
            }
        }

        /// <summary>
        /// Searches newest first and matches the type exactly, so asking for UnityEngine.Object
        /// does not return a Texture2D stored under the same path; a null type matches any entry.
        /// Null entries are skipped.
        /// </summary>
        internal object TryGetLoadedAsset(string path, System.Type type = null)
        {
            WeakList<object> assetList = null;
            if (!loadedAssets.TryGetValue(path, out assetList))
            {
                return null;
            }

            for (int i = assetList.Count - 1; i >= 0; i--)
            {
                object asset = assetList[i];
                if (asset != null)
                {
                    if (type == null || type == asset.GetType())
                    {
                        return asset;
                    }
                }
            }

            return null;
        }

        void Update()
        {
            // Collect all the finished WWWs.
            var e = bundles.GetEnumerator();
            while (e.MoveNext())
            {
                LoadedAssetBundle bundle = e.Current.Value;
                // Entries without a www request are not downloading; among them only root bundles
                // are checked for release.
                if (bundle.www == null)
                {
                    if (bundle.IsRootTask)
                    {
                        // A root is released when no operation uses it, a single reference is left
                        // and IsLoadedObjectValid reports false.
                        if (bundle.OperationCount == 0 && bundle.RefCount == 1 && !bundle.IsLoadedObjectValid())
                        {
                            bundle.UnRef();
                            continue;
                        }
                    }

                    continue;
                }

                bundle.OnUpdateWWW();
            }

            // 先删除不用的资源
            RemoveUnusedBundlesImmediate();

            // Update all in progress operations
            for (int i = 0; i < loadingOperations.Count;)
            {
                LoadOperation operation = loadingOperations[i];
                if (!operation.Update())
                {
                    if (operation.Bundle != null)
                    {
                        // Balances the OperationCount raised when the bundle was registered;
                        // ResourceLoadOperation and the editor operations never set Bundle and
                        // skip this.
                        operation.Bundle.OperationCount--;
                    }

                    // No i++ here, because RemoveAt moves the next operation into slot i.
                    loadingOperations.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        /// <summary>
        /// Drops one reference, through UnRef(false), from each listed dependency that still has an
        /// entry; LoadLevelOperation calls this once its scene has loaded.
        /// </summary>
        public void UnloadDependencies(string assetBundleName)
        {
            // Manifest must be set here; this is only reached from bundle scene loads, which need
            // a manifest to start.
            string[] dependencies = Manifest.GetAllDependencies(assetBundleName);
            if (dependencies == null || dependencies.Length == 0)
            {
                return;
            }

            foreach (string dependency in dependencies)
            {
                LoadedAssetBundle bundle = null;
                if (Bundles.TryGetValue(dependency, out bundle))
                {
                    bundle.UnRef(false);
                }
            }
        }

        /// <summary>
        /// Derives the name used inside the bundle. A packed sprite such as "ui/atl_icons" becomes
        /// SpritePrefix + "ui/atl_icons". Otherwise a given assetName wins, and without one the
        /// file name minus its extension is used, e.g. "ui/panel.prefab" gives "panel". An empty
        /// bundle name gives an empty string, which callers treat as failure.
        /// </summary>
        public static string GetAssetName(string assetBundleName, string assetName, bool isSprite)
        {
            if (string.IsNullOrEmpty(assetBundleName))
            {
                return string.Empty;
            }

            if (isSprite)
            {
                string filename = assetBundleName;
                int last = assetBundleName.LastIndexOf('/');
                if (last >= 0)
                {
                    filename = assetBundleName.Substring(last + 1);
                }

                if (filename.ToLower().StartsWith(PackedPrefix))
                {
                    return SpritePrefix + assetBundleName;
                }
            }

            if (string.IsNullOrEmpty(assetName))
            {
                int start = assetBundleName.LastIndexOf('/');
                start = start < 0 ? 0 : start + 1;
                int dotIndex = assetBundleName.LastIndexOf('.');
                if (dotIndex < 0)
                {
                    dotIndex = assetBundleName.Length;
                }

                return assetBundleName.Substring(start, dotIndex - start);
            }

            return assetName;
        }

        /// <summary>
        /// Bundle file key, lower-cased with ".ab" appended; e.g. "UI/Panel" becomes "ui/panel.ab".
        /// Async loads look up the manifest and bundles with this form.
        /// </summary>
        public static string FormatAssetPath(string assetBundleName)
        {
            return assetBundleName.ToLower() + ".ab";
        }

        /// <summary>
        /// Synchronous load. A tracked bundle can answer only from an asset it already holds;
        /// otherwise the bundle is read whole from memory, which requires a manifest and a bundle
        /// without dependencies, since those would not be loaded here.
        /// </summary>
        internal object LoadAsset(string assetBundleName, System.Type type = null, string assetName = null)
        {
            assetName = GetAssetName(assetBundleName, assetName, type == typeof(Sprite));
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }

            object asset = null;

            LoadedAssetBundle bundle = null;
            if (bundles.TryGetValue(assetBundleName, out bundle))
            {
                if (bundle.TryGetLoadAssetObject(assetName, out asset))
                {
                    return asset;
                }
                else
                {
                    // 有异步加载尚未完成
                    Debugger.Error("can't LoadAsset {0} sync when asset is in async queue!", assetBundleName);
                    return null;
                }
            }

            if (Manifest == null)
            {
                return null;
            }

            string[] dependencies = Manifest.GetAllDependencies(assetBundleName);
            if (dependencies != null && dependencies.Length > 0)
            {
                Debugger.Error("can't LoadAsset {0} sync with non empty dependency!", assetBundleName);
                return null;
            }

            // Bytes are looked up by assetBundleName as given, through the loader chain in
            // AssetManager.
            byte[] bytes = AssetManager.LoadBytes(assetBundleName);
            if (bytes == null)
            {
                return null;
            }

            AssetBundle ab = AssetBundle.LoadFromMemory(bytes);
            if (ab == null)
            {
                return null;
            }

            asset = ab.LoadAsset(assetName, type);
            // Unload(false) releases the bundle data but keeps the loaded asset usable.
            ab.Unload(false);
            if (asset == null)
            {
                return null;
            }
            
            RemoveUnusedBundlesImmediate();
            // The asset is registered as an already finished process on a new root entry, so a
            // later LoadAsset call with the same name takes the tracked-bundle branch above.
            bundle = new LoadedAssetBundle(assetBundleName);
            bundle.OperationCount++;
            bundle.IsRootTask = true;
            bundles.Add(assetBundleName, bundle);
            LoadAssetProcess process = new LoadAssetProcess(bundle, asset as Object, assetName, type);
            bundle.AddAssetProcess(assetName, process);

            return asset;
        }

        /// <summary>
        /// The same asset can be reported more than once, so the Equals check keeps a single copy,
        /// and the backwards scan also prunes null entries on the way.
        /// </summary>
        private void OnAssetLoadComplete(LoadOperation operation)
        {
            object asset = operation.Asset;
            if (asset == null)
            {
                return;
            }

            WeakList<object> assetList = null;
            // Keyed by operation.AssetBundleName, which is the ".ab" path for bundle loads and the
            // raw name for Resources and editor loads.
            if (!loadedAssets.TryGetValue(operation.AssetBundleName, out assetList))
            {
                assetList = new WeakList<object>();
                loadedAssets[operation.AssetBundleName] = assetList;
            }

            bool findExist = false;
            for (int i = assetList.Count - 1; i >= 0; i--)
            {
                object item = assetList[i];
                if (item == null)
                {
                    assetList.RemoveAt(i);
                    continue;
                }

                if (asset.Equals(item))
                {
                    findExist = true;
                    break;
                }
            }

            if (!findExist)
            {
                assetList.Add(asset);
            }
        }

        /// <summary>
        /// Async asset entry point. Returns null when no asset name can be derived; otherwise it
        /// reuses a pending operation or creates one, and refreshes its StartTime.
        /// </summary>
        internal LoadOperation LoadAssetAsync(string assetBundleName, System.Type type = null, string assetName = null)
        {
            assetName = GetAssetName(assetBundleName, assetName, type == typeof(Sprite));
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }

            if (type == null)
            {
                type = typeof (Object);
            }

            // In the editor without bundle testing, a custom ResFolderName routes loads to the
            // asset database; when it is "Resources", the code falls through to the runtime path
            // below, where the missing manifest leads to Resources.LoadAsync.
            if (Application.isEditor && !IsLoadAssetBundleInEditor)
            {
                // 编辑器下非强制使用AssetBundle
                if (ResFolderNameHash != ResourcesHash)
                {
                    // 转换为 AssetDataBaseLoader 加载
                    LoadOperation editorOp = GetLoadOperation(assetBundleName, assetName);
                    if (editorOp == null)
                    {
                        editorOp = new EditorLoadAssetOperation(assetBundleName, assetName, type);
                        editorOp.OnComplete += OnAssetLoadComplete;
                        loadingOperations.Add(editorOp);
                    }

                    editorOp.StartTime = Time.time;
                    return editorOp;
                }
            }

            string path = FormatAssetPath(assetBundleName);
            // An operation already pending for the same bundle and asset is reused; only its start
            // time is refreshed. Bundled operations are kept under the ".ab" path.
            LoadOperation op = GetLoadOperation(assetBundleName, assetName) ?? GetLoadOperation(path, assetName);
            if (op == null)
            {
                // When the ".ab" path is not in the manifest, the asset is loaded from Resources
                // under its original name; otherwise the bundle and its dependencies are
                // registered and the operation waits for them.
                if (!IsAssetExist(path))
                {
                    op = new ResourceLoadOperation(assetBundleName, assetName, type);
                }
                else
                {
                    LoadAssetBundle(path);
                    op = new RuntimeLoadAssetOperation(path, assetName, type);                   
                }

                op.OnComplete += OnAssetLoadComplete;
                loadingOperations.Add(op);
            }

            op.StartTime = Time.time;
            return op;
        }

        /// <summary>
        /// Same dispatch as LoadAssetAsync, applied to scenes. Scene operations get no OnComplete
        /// handler, so nothing is recorded in loadedAssets.
        /// </summary>
        internal LoadOperation LoadLevelAsync(string assetBundleName, bool isAdditive = false, string levelName = null)
        {
            if (Application.isEditor && !IsLoadAssetBundleInEditor)
            {
                // 编辑器下非强制使用AssetBundle
                levelName = GetAssetName(assetBundleName, levelName, false);
                if (string.IsNullOrEmpty(levelName))
                {
                    return null;
                }

                LoadOperation editorOp = GetLoadOperation(assetBundleName, levelName);
                if (editorOp == null)
                {
                    editorOp = new EditorLoadLevelOperation(assetBundleName, levelName, isAdditive);
                    loadingOperations.Add(editorOp);
                }

                editorOp.StartTime = Time.time;
                return editorOp;
            }

            // The scene name defaults to the file name, as in the editor branch.
            levelName = GetAssetName(assetBundleName, levelName, false);
            string path = FormatAssetPath(assetBundleName);
            LoadOperation op = GetLoadOperation(path, levelName);
            if (op == null)
            {
                // Bundled scenes wait for the bundle in LoadLevelOperation.Update; the others are
                // loaded by scene name through SceneManager.
                if (IsAssetExist(path))
                {
                    LoadAssetBundle(path);
                    op = new LoadLevelOperation(path, levelName, isAdditive);
                }
                else
                {
                    op = new ResourceLoadLevelOperation(assetBundleName, levelName, isAdditive);
                }

                loadingOperations.Add(op);
            }

            op.StartTime = Time.time;
            return op;
        }
    }

    // 每一个加载任务都是一个处理过程，持有一个操作对象(AssetBundleRequest),
    // 并且独立判断是否加载完成
    internal class LoadAssetProcess
    {
        /// <summary>
        /// Pending Unity request; null once finished or when the asset came from memory.
        /// </summary>
        UnityEngine.AssetBundleRequest request;
        LoadedAssetBundle bundle;
        System.Type assetType;
        string assetName;

        /// <summary>
        /// True once a result is available; if the weakly held asset is later collected,
        /// TryGetLoadedObject resets it through LoadAssetAsync.
        /// </summary>
        internal bool IsDone { get; private set; }
        // 弱引用内存管理,防止外部持有本process强引用时，不能有效释放对像
        internal System.WeakReference LoadedAsset { get; private set; }

        // Load from memory.
        internal LoadAssetProcess(LoadedAssetBundle bundle, UnityEngine.Object asset, string assetName, System.Type assetType)
        {
            // Already finished: the asset is held only through a weak reference and no request is
            // issued.
            this.bundle = bundle;
            this.assetType = assetType;
            this.assetName = assetName;
            LoadedAsset = new System.WeakReference(asset);
            request = null;
            IsDone = true;
        }

        // Load from file.
        internal LoadAssetProcess(LoadedAssetBundle bundle, string assetName, System.Type assetType)
        {
            // Starts the request at once, so bundle.AssetBundle must already be loaded when this
            // runs.
            this.bundle = bundle;
            this.assetType = assetType;
            this.assetName = assetName;

            LoadAssetAsync();
        }

        // 异步加载
        private void LoadAssetAsync()
        {
            // Also used to load again after the weakly held asset has been collected.
            IsDone = false;
            // Array types load every asset of that type in the bundle.
            if (assetType.IsArray)
            {
                request = bundle.AssetBundle.LoadAllAssetsAsync(assetType);
            }
            else
            {
                string realAssetName = assetName;
                if (!bundle.AssetBundle.Contains(realAssetName))
                {
                    // 如果一个Asset Bundle 里面只有一个asset ,但是名字不同，做特殊处理
                    string[] names = bundle.AssetBundle.GetAllAssetNames();
                    // Fallback for a bundle holding one asset under a longer name: asking for
                    // "panel" when the only entry is "assets/res/ui/panel.prefab" loads that
                    // entry. Contains is case-sensitive, and no fallback is tried when the bundle
                    // holds more than one asset.
                    if (names.Length == 1)
                    {
                        string tmpName = names[0];
                        if (tmpName.Contains(realAssetName))
                        {
                            realAssetName = tmpName;
                        }
                    }
                }

                request = bundle.AssetBundle.LoadAssetAsync(realAssetName, assetType);
            }
        }



        /// <summary>
        /// 异步等待加载完成
        /// </summary>
        internal bool TryGetLoadedObject(out object obj)
        {
            // Returns true when a final answer exists, even if obj is null because the request
            // produced nothing; false means keep polling.
            obj = null;
            if (IsDone)
            {
                // 完成加载才调用
                if (LoadedAsset == null)
                {
                    // Reached after a request that produced no asset: LoadedAsset was never set,
                    // so later calls keep returning false.
                    return false;
                }

                obj = LoadedAsset.Target;
                if (obj == null)
                {
                    // 内存数据被kill, 重新加载
                    LoadAssetAsync();
                    return false;
                }

                return true;
            }

            // request is set here, since IsDone being false means LoadAssetAsync has issued one.
            if (request.isDone)
            {
                IsDone = true;
                Object asset = request.asset;
                if (asset != null)
                {
                    LoadedAsset = new System.WeakReference(asset);
                    obj = asset;
                }

                // The finished request is released; from here on the weak reference is the only
                // hold on the asset.
                request = null;
                if (asset == null && Application.isEditor)
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    builder.Append("Load " + assetName + "failed! AssetBundle contains: ");
                    foreach (var t in bundle.AssetBundle.GetAllAssetNames())
                    {
                        builder.Append(t).Append(", ");
                    }

                    Debugger.Warning(builder.ToString());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does not poll or load again; returns null before completion or after the asset is
        /// collected.
        /// </summary>
        internal object GetLoadedObject()
        {
            if (LoadedAsset == null)
            {
                return null;
            }

            return LoadedAsset.Target;
        }
    }
}
