/*
 * Plays a story cutscene as a chat between two speech panels, each showing a 3D role-and-car model
 * that its own camera renders into a render texture. LoadResource must run first: it pushes the
 * panel, sets Instance and builds both panels with their cameras. Execute then takes a story's
 * lines, disables the Scene component and advances one line per click through Next. Once the lines
 * run out, Finish destroys the loaded models, pops the panel and restarts the scene. Models are
 * loaded once per role-and-car pair, cached in modelDataList, and moved between cameras as
 * speakers change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
    public class UIStoryDialogue : UIScriptBehaviour
    {
        /// <summary>
        /// One speech panel: its UI transform and text, plus the camera and render texture that
        /// draw its model into the panel's RawImage.
        /// </summary>
        struct Dialogue
        {
            public Camera camera;
            public RenderTexture renderTexture;
            public Transform dialogue;
            public Text text;
        }

        /// <summary>
        /// Cache entry keyed by role and car id; model and bounds stay empty until the load in
        /// SetRoleAndCarModel finishes.
        /// </summary>
        class ModelData
        {
            public int roleId;
            public int carId;
            public GameObject model;
            public Bounds bounds;
        }

        public static UIStoryDialogue Instance { get; private set; }

        Story[] storys;
        int storyIndex;

        Dialogue[] dialogues;
        int dialogueIndex;

        string mainPlayRoleModelPath;
        string mainPlayCarModelPath;

        List<ModelData> modelDataList = new List<ModelData>();

        public static IEnumerator LoadResource()
        {
            var loadOperation = AssetManager.LoadResourceAsync("UI/StoryDialogue.prefab");
            yield return MonoSingleton<Scene>.Instance.StartCoroutine(loadOperation);

            var item = new UIPanelItem();
            item.isModal = false;
            item.hideBelowUI = true;

            var gameObject = GameObject.Instantiate(loadOperation.Asset as GameObject);
            Singleton<UIPanelManager>.Instance.PushUI<UIStoryDialogue>(gameObject, item);
            Instance = item.script as UIStoryDialogue;

            Instance.dialogues = new Dialogue[2];
            // The two cameras sit at y 9999 and -9999, far from each other; the sign of that y
            // later decides which way each car faces.
            Instance.dialogues[0] = Instance.CreateDialogue("DialogueUp", 9999);
            Instance.dialogues[1] = Instance.CreateDialogue("DialogueDown", -9999);
        }

        /// <summary>
        /// Clears the target texture before destroying each camera and render texture, both of
        /// which CreateDialogue made at runtime.
        /// </summary>
        public override void OnClosed()
        {
            Instance = null;
            foreach(var dialogue in dialogues)
            {
                if(dialogue.renderTexture != null && dialogue.camera != null)
                {
                    dialogue.camera.targetTexture = null;
                    GameObject.Destroy(dialogue.camera.gameObject);
                    GameObject.Destroy(dialogue.renderTexture);
                }
            }
            base.OnClosed();
        }

        Dialogue CreateDialogue(string name, float y)
        {
            var dialogue = new Dialogue();
            dialogue.dialogue = this.transform.Find(name);
            // Each panel gets a 512 by 512 texture with a 16-bit depth buffer; the fully
            // transparent background set below lets the RawImage show only the model.
            dialogue.renderTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
            dialogue.renderTexture.Create();
            var rawImage = Util.GetChildRecursion(dialogue.dialogue, "RawImage").GetComponent<RawImage>();
            rawImage.texture = dialogue.renderTexture;
            dialogue.text = Util.GetChildRecursion(dialogue.dialogue, "Text").GetComponent<Text>();

            var go = new GameObject(name);
            go.transform.position = new UnityEngine.Vector3(0, y, 0);
            dialogue.camera = go.AddComponent<Camera>();
            dialogue.camera.clearFlags = CameraClearFlags.SolidColor;
            dialogue.camera.orthographic = true;
            dialogue.camera.aspect = 1.0f;
            dialogue.camera.farClipPlane = 100.0f;
            dialogue.camera.targetTexture = dialogue.renderTexture;
            dialogue.camera.backgroundColor = new Color(0,0,0,0);

            // Panels start hidden and are shown by Next when a line is routed to them.
            dialogue.dialogue.gameObject.SetActive(false);
            return dialogue;
        }

        public void Execute(int storyId, RoleUserInfo playRoleInfo, CarUserInfo playCarInfo)
        {
            var template = Singleton<GameAssetMgr>.Instance.storyDialogueDB.GetRow<StoryDialogueTemplate>(storyId);
            storys = template.storys;
            mainPlayRoleModelPath = playRoleInfo.template.modelPath;
            mainPlayCarModelPath = playCarInfo.template.modelPath;



            // The Scene component stays disabled for the whole dialogue; Finish enables it again.
            MonoSingleton<Scene>.Instance.enabled = false;
            var entryPoint = new UnityEngine.EventSystems.EventTrigger.Entry();
            entryPoint.eventID = EventTriggerType.PointerClick;
            // Every click on the panel advances one line.
            entryPoint.callback.AddListener((t) =>
            {
                Next();
            });
            this.transform.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(entryPoint);

            Next();
        }

        /// <summary>
        /// Every model in modelDataList is destroyed here, including those detached from a camera
        /// by CalculateModelPosition.
        /// </summary>
        public void Finish()
        {
            foreach(var data in modelDataList)
            {
                GameObject.DestroyObject(data.model);
            }
            modelDataList.Clear();
            Singleton<UIPanelManager>.Instance.PopUI(this.gameObject);

            MonoSingleton<Scene>.Instance.StartScene();
            MonoSingleton<Scene>.Instance.enabled = true;
        }

        /// <summary>
        /// The panel slot flips whenever the role differs from the previous line's role. The first
        /// line compares against -1, so roles 0, 0, 5 use slots 1, 1, then 0: DialogueDown,
        /// DialogueDown, DialogueUp. The other panel is never hidden, so both can stay visible with
        /// their last text.
        /// </summary>
        public void Next()
        {
            if(storyIndex >= storys.Length)
            {
                Finish();
                return;
            }
            int lastRoleId = storyIndex == 0 ? -1 : storys[storyIndex - 1].roleId;
            if (lastRoleId != storys[storyIndex].roleId)
                dialogueIndex = (dialogueIndex + 1) % dialogues.Length;
            // Each line starts its own coroutine, so a quick click can begin another load before
            // this one ends.
            StartCoroutine(SetRoleAndCarModel(storys[storyIndex].roleId, storys[storyIndex].carId, dialogues[dialogueIndex].camera));
            dialogues[dialogueIndex].text.text = storys[storyIndex].content;
            dialogues[dialogueIndex].dialogue.gameObject.SetActive(true);
            storyIndex++;
        }

        IEnumerator SetRoleAndCarModel(int roleId, int carId, Camera camera)
        {
            for(int i = 0; i < modelDataList.Count; i++)
            {
                if(modelDataList[i].roleId == roleId && modelDataList[i].carId == carId)
                {
                    // A model still loading is placed by its own load.
                    if (modelDataList[i].model != null)
                        CalculateModelPosition(camera, modelDataList[i].model, modelDataList[i].bounds);
                    yield break;
                }
            }

            var modelData = new ModelData();
            modelData.roleId = roleId;
            modelData.carId = carId;


            // The entry is added before loading, so a later request for the same pair finds it and
            // does not start a second load.
            modelDataList.Add(modelData);

            string roleModelPath, carModelPath;
            // Role id 0 stands for the player's own role and car, taken from Execute; other ids
            // are looked up in the role and car tables.
            if(roleId == 0)
            {
                roleModelPath = mainPlayRoleModelPath;
                carModelPath = mainPlayCarModelPath;
            }
            else
            {
                roleModelPath = Singleton<GameAssetMgr>.Instance.roleDB.GetRow<RoleTemplate>(roleId).modelPath;
                carModelPath = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(carId).modelPath;
            }

            var roleLoadOperation = AssetManager.LoadResourceAsync(roleModelPath);
            yield return StartCoroutine(roleLoadOperation);

            var carLoadOperation = AssetManager.LoadResourceAsync(carModelPath);
            yield return StartCoroutine(carLoadOperation);

            GameObject roleObject = GameObject.Instantiate(roleLoadOperation.Asset as GameObject);
            GameObject carObject = GameObject.Instantiate(carLoadOperation.Asset as GameObject);
            // Under the up camera at y 9999 the car turns to 150 degrees, and under the down
            // camera at -9999 to 210 degrees, mirrored around 180.
            carObject.transform.localEulerAngles = new UnityEngine.Vector3(0, 180 - 30 * Mathf.Sign(camera.transform.localPosition.y), 0);


            // Every MonoBehaviour on the car is switched off so its scripts do not run while it is
            // shown.
            Util.EnableComponents<MonoBehaviour>(carObject, false);

            // The role sits on the car's Seat child when one exists, otherwise on the car root.
            roleObject.transform.SetParent(Util.GetChildRecursion(carObject.transform, "Seat") ?? carObject.transform, false);

            Animator animator = roleObject.GetComponentInChildren<Animator>();
            animator.Play("Show", 0);

            modelData.model = carObject;
            modelData.bounds = CalculateBounds(carObject);

            CalculateModelPosition(camera, modelData.model, modelData.bounds);
        }

        /// <summary>
        /// Unions the bounds of enabled renderers on layer 8 only, starting from the first such
        /// renderer; with none it returns zero-size bounds at the origin.
        /// </summary>
        Bounds CalculateBounds(GameObject gameObject)
        {
            Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            for(int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].enabled && renderers[i].gameObject.layer == 8)
                {
                    if (bounds.extents == Vector3.zero)
                    {
                        bounds = renderers[i].bounds;
                    }
                    else
                    {
                        bounds.Encapsulate(renderers[i].bounds);
                    }
                }
            }
            return bounds;
        }

        void CalculateModelPosition(Camera camera, GameObject model, Bounds bounds)
        {
            // Hides and unparents the camera's children from last to first. If the model is found
            // among them, the loop returns at once, leaving it in place and detaching only the
            // children after it.
            for (int i = camera.transform.childCount - 1; i >= 0; i--) // delete back
            {
                var child = camera.transform.GetChild(i);
                if (child == model.transform)
                    return;
                child.gameObject.SetActive(false);
                child.SetParent(null);
            }



            camera.orthographicSize = 2.5f;
            // A model under the other camera is moved here by SetParent. Its local position (0,
            // -1.5, 10) puts it in front of the camera and within its far clip of 100.
            model.transform.SetParent(camera.transform, false);
            model.SetActive(true);
            model.transform.localPosition = new Vector3(0, -1.5f, 10);
        }
    }
}
