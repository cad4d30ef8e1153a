/*
 * Defines the asynchronous load operations handed back to callers. Each operation is an
 * IEnumerator, so a coroutine can yield it and have MoveNext polled until IsDone reports true,
 * which fires OnComplete. Separately, AssetBundleManager calls Update each frame and drops the
 * operation from its list once Update returns false; bundle-backed operations use that phase to
 * wait for their bundle and its dependencies, then hand off to the bundle or to SceneManager. The
 * Resources and editor variants wrap a Unity request directly.
 */
using System.Collections;
using System.Collections.Generic;

namespace Jalledex
{
    public class LoadOperation : IEnumerator
    {
        /// <summary>
        /// Invoked from MoveNext, not from the manager's Update; AssetBundleManager subscribes here
        /// to cache finished assets.
        /// </summary>
        public System.Action<LoadOperation> OnComplete;
        protected object asset_;

        /// <summary>
        /// A null Current makes a coroutine that drives this enumerator wait one frame between
        /// MoveNext calls.
        /// </summary>
        public object Current { get { return null; } }
        /// <summary>
        /// Set by AssetBundleManager every time the operation is requested, including when a
        /// pending one is reused.
        /// </summary>
        public float StartTime { get; internal set; }
        public string AssetBundleName { get; private set; }
        public string AssetName { get; private set; }
        public LoadedAssetBundle Bundle { get; protected set; }

        // 得到加载到的资源
        public virtual object Asset { get { return asset_; } }

        public LoadOperation(string bundleName, string assetName)
        {
            AssetBundleName = bundleName;
            AssetName = assetName;
        }

        /// <summary>
        /// OnComplete runs every time MoveNext finds the operation done, so a caller that keeps
        /// polling gets the callback more than once.
        /// </summary>
        public bool MoveNext()
        {
            bool ret = !IsDone();
            if (!ret && OnComplete != null)
            {
                OnComplete(this);
            }

            return ret;
        }

        public void Reset() { }

        // 返回 true 继续加载, false 中断加载 
        public virtual bool Update()
        {
            // The default ends at once, so an operation that does not override it leaves the
            // manager's list on the first Update.
            return false;
        }

        /// <summary>
        /// Done when the bundle reports an error, leaving Asset null, or when the bundle answers
        /// TryGetLoadAssetObject for AssetName; a null answer still counts as completion, with a
        /// warning. Without a Bundle this never finishes.
        /// </summary>
        protected virtual bool IsDone()
        {
            if (Bundle != null)
            {
                if (Bundle.Error != null)
                {
                    Debugger.Warning(Bundle.Error);
                    return true;
                }

                if (Bundle.TryGetLoadAssetObject(AssetName, out asset_))
                {
                    if (asset_ == null)
                    {
                        Debugger.Warning("{0} failed:{1}", GetType().FullName, AssetName);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The base operation reports no progress.
        /// </summary>
        public virtual float progress { get { return 0; } }
    }

    /// <summary>
    /// Scene load from a bundle: Update waits for the bundle and its dependencies and then starts
    /// SceneManager.LoadSceneAsync with AssetName, after which IsDone waits for that request.
    /// </summary>
    public class LoadLevelOperation : LoadOperation
    {
        protected string loadingError;
        protected bool isAdditive;
        protected bool isStart;
        protected UnityEngine.AsyncOperation request;

        public LoadLevelOperation(string assetbundleName, string levelName, bool isAdditive) : base(assetbundleName, levelName)
        {
            this.isAdditive = isAdditive;
        }

        public override bool Update()
        {
            // Once Bundle is set the scene load has started, so the manager may drop this
            // operation.
            if (Bundle != null)
            {
                return false;
            }

            LoadedAssetBundle bundle = null;
            float progress_ = AssetBundleManager.Instance.TryGetLoadFinishedBundle(AssetBundleName, out bundle);
            if (progress_ >= 1)
            {
                Bundle = bundle;
                if (isAdditive)
                {
                    request = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(AssetName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }
                else
                {
                    request = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(AssetName);
                }

                // Returning false removes this operation from the manager's list and lowers the
                // bundle's OperationCount; from then on completion is seen only through MoveNext.
                isStart = true;
                return false;
            }

            return true;
        }

        public override float progress
        {
            get { return request == null ? 0 : request.progress; }
        }

        protected override bool IsDone()
        {
            if (Bundle != null)
            {
                if (Bundle.Error != null)
                {
                    Debugger.Warning(Bundle.Error);
                    return true;
                }

                if (isStart)
                {
                    bool isDone = request == null || request.isDone;
                    if (isDone)
                    {
                        // After the scene is in, the dependency bundles give back the references
                        // taken for this load and OnLevelLoadComplete listeners are notified.
                        AssetBundleManager.Instance.UnloadDependencies(AssetBundleName);
                        AssetManager.NotifyLevelLoadComplete();
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public class ResourceLoadLevelOperation : LoadOperation
    {
        protected UnityEngine.AsyncOperation request;

        public ResourceLoadLevelOperation(string path, string assetName, bool isAdditive) : base(path, assetName)
        {
            // The scene name is the file name without folder or extension: "Scenes\Main.unity"
            // becomes "Scenes/Main.unity", last = 6 and lastDot = 11, so Substring(7, 4) gives
            // "Main". With no slash, last is -1 and the name starts at 0.
            path = path.Replace("\\", "/");
            int last = path.LastIndexOf('/');
            if (last < 0)
            {
                last = -1;
            }

            int lastDot = path.LastIndexOf('.');
            if (lastDot < 0)
            {
                lastDot = path.Length;
            }

            path = path.Substring(last + 1, lastDot - last - 1);
            if (isAdditive)
            {
                request = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(path, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            }
            else
            {
                request = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(path);
            }
        }

        public override bool Update()
        {
            // Keeps the operation in the manager's list until the scene request finishes.
            return request != null && !request.isDone;
        }

        public override float progress
        {
            get { return request == null ? 0 : request.progress; }
        }

        protected override bool IsDone()
        {
            if (request != null)
            {
                bool ret = request.isDone;
                if (ret)
                {
                    AssetManager.NotifyLevelLoadComplete();
                }

                return ret;
            }

            return false;
        }
    }

    public class RuntimeLoadAssetOperation : LoadOperation
    {
        protected System.Type assetType;
        protected float progress_;

        public RuntimeLoadAssetOperation(string bundleName, string assetName, System.Type type) : base(bundleName, assetName)
        {
            assetType = type;
        }

        /// <summary>
        /// Stores the bundle progress for the progress property; when it reaches 1 it takes the
        /// bundle, asks it to load AssetName and leaves the list, after which the base IsDone polls
        /// the bundle for the asset.
        /// </summary>
        public override bool Update()
        {
            if (Bundle != null)
            {
                return false;
            }

            LoadedAssetBundle bundle = null;
            progress_ = AssetBundleManager.Instance.TryGetLoadFinishedBundle(AssetBundleName, out bundle);
            if (progress_ >= 1)
            {
                Bundle = bundle;
                Bundle.LoadAssetAsync(AssetName, assetType);
                return false;
            }

            return true;
        }

        public override float progress
        {
            get { return progress_; }
        }
    }

    public class ResourceLoadOperation : LoadOperation
    {
        UnityEngine.ResourceRequest request; 

        public ResourceLoadOperation(string bundleName, string assetName, System.Type type) : base(bundleName, assetName)
        {
            string path = AssetBundleName;
            // Resources paths carry no extension, e.g. "ui/panel.prefab" loads "ui/panel".
            int last = AssetBundleName.LastIndexOf('.');
            if (last >= 0)
            {
                path = AssetBundleName.Substring(0, last);
            }

            request = UnityEngine.Resources.LoadAsync(path, type);
        }


        public override bool Update()
        {
            // The request runs on its own, so the manager can drop this operation at once;
            // completion is checked only through IsDone.
            return false;
        }

        protected override bool IsDone()
        {
            if (request == null)
            {
                return false;
            }

            bool ret = request.isDone;
            if (ret)
            {
                // A finished request without an asset still counts as done, and Asset is then
                // null.
                asset_ = request.asset;
                if (asset_ == null)
                {
                    Debugger.Warning("ResourceLoadOperation failed:{0}", AssetBundleName);
                }
            }

            return ret;
        }

        public override float progress
        {
            get
            {
                if (request != null)
                {
                    return request.progress;
                }

                return 0f;
            }
        }
    }


    /// <summary>
    /// Bundle load that stores its result as the static Manifest once done; a result that is not an
    /// AssetBundleManifest sets Manifest to null.
    /// </summary>
    public class LoadManifestOperation : RuntimeLoadAssetOperation
    {
        public LoadManifestOperation(string bundleName, string assetName, System.Type type) : base(bundleName, assetName, type)
        {
        }

        protected override bool IsDone()
        {
            if (base.IsDone())
            {
                AssetBundleManager.Manifest = Asset as UnityEngine.AssetBundleManifest;
                return true;
            }

            return false;
        }
    }

    public class EditorLoadAssetOperation : LoadOperation
    {
        System.Type assetType;
        byte cnt = 0;

        public EditorLoadAssetOperation(string bundleName, string assetName, System.Type type) : base(bundleName, assetName)
        {
            assetType = type;
            cnt = 0;
        }

        /// <summary>
        /// Read from the asset database at Assets/&lt;ResFolderName&gt;/&lt;bundle name&gt; on
        /// every access; array types load all assets at that path.
        /// </summary>
        public override object Asset
        {
            get
            {
                // 编辑器下用 AssetDatabase 得到

                string path = "Assets/" + AssetManager.ResFolderName + '/' + AssetBundleName;
                var assetDatabaseType = Util.GetType("UnityEditor.AssetDatabase", "UnityEditor");
                if (assetType.IsArray)
                {
                    return assetDatabaseType.GetMethod("LoadAllAssetsAtPath", new System.Type[] { typeof(string) }).Invoke(null, new object[] { path });
                }
                else
                {
                    return assetDatabaseType.GetMethod("LoadAssetAtPath", new System.Type[] { typeof(string), typeof(System.Type) }).Invoke(null, new object[] { path, assetType });
                }
            }
        }

        /// <summary>
        /// cnt++ &gt; 1 is false on the first two checks (cnt 0, then 1) and true on the third, so
        /// the asset is served on the third poll.
        /// </summary>
        protected override bool IsDone()
        {
            // 不延时一帧不能加载
            return cnt++ > 1;
        }
    }

    public class EditorLoadLevelOperation : LoadOperation
    {
        protected bool isAdditive;
        protected UnityEngine.AsyncOperation request;
        protected string path;

        public EditorLoadLevelOperation(string assetBundleName, string levelName, bool isAdditive) : base(assetBundleName, levelName)
        {
            // Editor scene loads take an asset path such as Assets/<ResFolderName>/<bundle name>
            // and go through EditorApplication methods reached by reflection.
            path = "Assets/" + AssetManager.ResFolderName + '/' + assetBundleName;
            this.isAdditive = isAdditive;
            var type = Util.GetType("UnityEditor.EditorApplication", "UnityEditor");
            if (isAdditive)
            {
                var method = type.GetMethod("LoadLevelAdditiveAsyncInPlayMode", new System.Type[] { typeof(string) });

                request = method.Invoke(null, new object[] { path }) as UnityEngine.AsyncOperation;
            }
            else
            {
                var method = type.GetMethod("LoadLevelAsyncInPlayMode", new System.Type[] { typeof(string) });

                request = method.Invoke(null, new object[] { path }) as UnityEngine.AsyncOperation;
            }
        }

        public override bool Update()
        {
            // Stays in the manager's list until the editor scene request is done.
            return request != null && !request.isDone;
        }

        public override float progress
        {
            get { return request == null ? 0 : request.progress; }
        }

        protected override bool IsDone()
        {
            if (request != null)
            {
                bool ret = request.isDone;
                if (ret)
                {
                    if (isAdditive)
                    {
                        // activeScene 属性此时并不会即刻生效，
                        // 手动设置是因为以后创建的物体正常情况下
                        // 是应该添加到这个scene中的
                        Util.SetActiveSceneByPath(path);
                    }
                    AssetManager.NotifyLevelLoadComplete();
                }

                return ret;
            }

            return false;
        }
    }
}
