/*
 * Resolves raw files and Unity resources for the engine through an ordered chain of loaders and
 * hands asset-bundle work to AssetBundleManager. InitLoader places a patch-folder loader before
 * the loader reading from the executable's package, so LoadBytes returns a patched file when one
 * exists. LoadResource tries the editor asset database, then Resources, then a synchronous bundle
 * load, while the async methods forward straight to AssetBundleManager. Scene operations call
 * NotifyLevelLoadComplete to raise OnLevelLoadComplete.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Jalledex
{
    public class AssetManager
    {
        /// <summary>
        /// Folder under Assets that editor loads and packed sprite names resolve against;
        /// AssetBundleManager compares it with "Resources" to pick the editor loading path.
        /// </summary>
        public static string ResFolderName = "Resources";
        public static event System.Action OnLevelLoadComplete;
        static bool isInitLoaders = false;
        static List<ResourceLoader> Loaders = new List<ResourceLoader>();
        /// <summary>
        /// Filled by AddPreloadAsset and consulted by TryGetLoadedAsset only when the bundle
        /// manager's cache has nothing for the path.
        /// </summary>
        static Dictionary<string, object> preloadedAssets = new Dictionary<string, object>();
        static string externalPath = null;

        public static string ExternalScriptPath { get { return UnityEngine.Application.dataPath + '/' + Engine.GetString("ScriptPath", "") + '/'; } }

        public static void NotifyLevelLoadComplete()
        {
            if (OnLevelLoadComplete != null)
            {
                OnLevelLoadComplete();
            }
        }

        /// <summary>
        /// Coroutine: waits frame by frame until Unity finishes unloading unused assets, then runs
        /// a managed garbage collection.
        /// </summary>
        public static IEnumerator UnloadUnusedResource()
        {
            UnityEngine.AsyncOperation op = UnityEngine.Resources.UnloadUnusedAssets();
            while (!op.isDone)
            {
                yield return null;
            }

            System.GC.Collect();
        }

        public static string ExternalPath
        {
            get
            {
                // Computed once and cached: the Windows editor and player use a patch folder
                // inside the data path, every other platform the persistent data path.
                if (externalPath == null)
                {
                    switch (UnityEngine.Application.platform)
                    {
                        case UnityEngine.RuntimePlatform.WindowsEditor:
                        case UnityEngine.RuntimePlatform.WindowsPlayer:
                            externalPath = UnityEngine.Application.dataPath + "/patch/";
                            break;

                        default:
                            externalPath = UnityEngine.Application.persistentDataPath + '/';
                            break;

                        case UnityEngine.RuntimePlatform.IPhonePlayer:
                        case UnityEngine.RuntimePlatform.OSXEditor:
                            externalPath = UnityEngine.Application.persistentDataPath + '/';
                            break;
                    }
                }

                return externalPath;
            }
        }

        /// <summary>
        /// Lets each loader release its resources, then allows InitLoader to build the chain again.
        /// </summary>
        public static void Final()
        {
            int count = Loaders.Count;
            for (int i = 0; i < count; i++)
            {
                Loaders[i].OnFinal();
            }

            Loaders.Clear();
            isInitLoaders = false;
        }

        public static void InitLoader()
        {
            // Keeps the loaders from being added twice; LoadBytes calls this on every read.
            if (isInitLoaders)
            {
                return;
            }

            isInitLoaders = true;
            ResourceLoader loader;

            // Order matters: LoadBytes stops at the first loader that returns data, so files in
            // the patch folder take precedence over those in the package.
            loader = new ExternalSystemFileLoader("PatchLoader", ExternalPath);
            loader.OnInit();
            Loaders.Add(loader);

            loader = new ZipLoader("InternalLoader", Native.GetExePath(), "assets/");
            loader.OnInit();
            Loaders.Add(loader);

            IOUtil.CreateDirectory(ExternalPath);
        }

        public static ResourceLoader GetLoader(string name)
        {
            int count = Loaders.Count;
            for (int i = 0; i < count; i++)
            {
                ResourceLoader loader = Loaders[i];
                if (loader.GetName() == name)
                {
                    return loader;
                }
            }

            return null;
        }

        public static byte[] LoadBytes(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // Normalizes the path, e.g. "\Bundles\x" becomes "Bundles/x"; only one leading slash
            // is removed.
            path = path.Replace("\\", "/");
            if (path[0] == '/')
            {
                path = path.Substring(1);
            }

            InitLoader();
            int count = Loaders.Count;
            byte[] bytes = null;
            for (int i = 0; i < count; i++)
            {
                ResourceLoader loader = Loaders[i];
                // Disabled loaders are skipped; each loader maps the relative path to its own
                // location through GetPath.
                if (loader.enable)
                {
                    bytes = loader.Load(loader.GetPath(path));
                    if (bytes != null)
                    {
                        return bytes;
                    }
                }
            }

            // Every loader failed or was disabled, so the result is null.
            Debugger.Warning("LoadBytes {0} failed!", path);
            return bytes;
        }

        public static DataInputStream LoadAsInputStream(string path)
        {
            byte[] bs = LoadBytes(path);
            if (bs == null)
            {
                return null;
            }

            return new DataInputStream(new MemoryInputStream(bs));
        }

        public static string LoadAsString(string path)
        {
            byte[] bytes = LoadBytes(path);
            if (bytes == null)
            {
                return null;
            }

            return Util.BytesToString(bytes);
        }

        public static object LoadResource(string path)
        {
            return LoadResource(path, typeof(UnityEngine.Object));
        }

        /// <summary>
        /// Example: "ui/panel.prefab" is first tried in the editor as
        /// Assets/&lt;ResFolderName&gt;/ui/panel.prefab, then as the Resources path "ui/panel",
        /// then through a synchronous bundle load of "ui/panel", since the extension is stripped
        /// before the last two steps.
        /// </summary>
        public static object LoadResource(string path, System.Type type)
        {
            object obj = LoadUnpackedResource(path, type);
            if (obj == null)
            {
                int index = path.LastIndexOf('.');

                if (index >= 0)
                {
                    path = path.Substring(0, index);
                }

                obj = UnityEngine.Resources.Load(path, type);
            }

            // Only in play mode, so that edit-mode calls never create the manager component
            // through Instance.
            if (obj == null && UnityEngine.Application.isPlaying)
            {
                // 没有找到的情况下, 尝试用同步加载方式加载
                obj = AssetBundleManager.Instance.LoadAsset(path, type);
            }

            return obj;
        }

        public static object LoadUnpackedResource(string path, System.Type type)
        {
            // Outside the editor there is no asset database, so this returns null there.
            if (!UnityEngine.Application.isEditor)
            {
                return null;
            }

            path = "Assets/" + ResFolderName + '/' + path;
            // Reached through reflection, so this code holds no compile-time reference to the
            // UnityEditor assembly.
            return Util.GetType("UnityEditor.AssetDatabase", "UnityEditor").GetMethod("LoadAssetAtPath", new System.Type[] { typeof(string), typeof(System.Type) }).Invoke(null, new object[] { path, type });
        }

        /// <summary>
        /// A later call with the same path replaces the earlier asset.
        /// </summary>
        internal static void AddPreloadAsset(string path, object asset)
        {
            preloadedAssets[path] = asset;
        }

        public static object TryGetLoadedAsset(string path, System.Type type = null)
        {
            object asset = AssetBundleManager.Instance.TryGetLoadedAsset(path, type);
            if (asset == null)
            {
                preloadedAssets.TryGetValue(path, out asset);
            }

            return asset;
        }

        // assetbundle 调用统一这个接口

        // 包括sprite的调用

        public static LoadOperation LoadResourceAsync(string assetBundleName)
        {
            return AssetBundleManager.Instance.LoadAssetAsync(assetBundleName);
        }

        public static LoadOperation LoadResourceAsync(string assetBundleName, System.Type type)
        {
            return AssetBundleManager.Instance.LoadAssetAsync(assetBundleName, type);
        }

        // 只有需要加载从Resources打包的Assets才使用assetName
        public static LoadOperation LoadResourceAsync(string assetBundleName, System.Type type, string assetName)
        {
            return AssetBundleManager.Instance.LoadAssetAsync(assetBundleName, type, assetName);
        }

        public static LoadOperation LoadLevelAsync(string assetBundleName)
        {
            return AssetBundleManager.Instance.LoadLevelAsync(assetBundleName);
        }

        // 使用unity2017.2版本后, 提供额外加载场景的方法，通过isAdditive参数控制
        public static LoadOperation LoadLevelAsync(string assetBundleName, bool isAdditive)
        {
            return AssetBundleManager.Instance.LoadLevelAsync(assetBundleName, isAdditive);
        }
    }
}
