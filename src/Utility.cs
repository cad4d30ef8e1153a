/*
 * Static helpers for a kart game: generic comparisons and a best-match search, dictionary lookup,
 * rounding and list shuffling, plus coroutines that load assets through AssetManager and then pool
 * or instantiate effects, play sounds, set sprites or build car and driver display models. The
 * coroutines must be started by a MonoBehaviour, and the extension wrappers do that on the caller.
 * The model and effect coroutines turn panel-stack input off while loading and back on when done.
 * PauseGame and ResumeGame share a counter so nested pauses resolve in order.
 */
namespace Jalledex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public static class Utility
    {
        /// <summary>
        /// Number of PauseGame calls not yet matched by ResumeGame; time and volume are restored
        /// only when it falls back to zero, so two pauses need two resumes.
        /// </summary>
        private static int pauseCnt;

        //泛型方法, 判断大小
        public static bool GreaterThan<T>(T x, T y) where T : IComparable<T>
        {
            // Strict: equal values give false.
            return x.CompareTo(y) > 0;
        }

        //泛型方法, 判断大小
        public static bool LessThan<T>(T x, T y) where T : IComparable<T>
        {
            return x.CompareTo(y) < 0;
        }

        /// <summary>
        /// 根据工厂搜索列表最适合的一个
        /// </summary>
        /// <param name="factorComparer">比较方法。 第一个参数是起始factor，第二个是当前list元素工厂的值</param>
        public static T SearchElementByFactor<T>(List<T> list, Func<T, float> elementFactor, Func<float, float, bool> factorComparer, float factor)
        {
            // The result starts at index 0, so the first element is returned when the comparer
            // never accepts, and an empty list makes list[index] throw
            // ArgumentOutOfRangeException.
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                float tmpFactor = elementFactor(list[i]);
                if (factorComparer(factor, tmpFactor))
                {
                    index = i;
                    // The running factor becomes the accepted value, so each later element must
                    // beat the best so far. Example: comparer (a, b) => b < a, start
                    // float.MaxValue, values 3, 1, 2: 3 is taken, then 1, and 2 is rejected, so
                    // the element with 1 is returned; with a strict comparer ties keep the earlier
                    // element.
                    factor = tmpFactor;
                }
            }
            return list[index];
        }

        public static T GetValue<T>(this Dictionary<string, object> dict, string key)
        {
            object value = null;
            // A missing key gives default(T); a stored value of another type makes the (T) cast
            // throw InvalidCastException.
            if (dict.TryGetValue(key, out value))
            {
                return (T) value;
            }
            return default(T);
        }

        public static int RoundToInt(this float f)
        {
            // Rounds half up from the floor: 2.5 gives 3, 2.49 gives 2 and -2.7 gives -3.
            var floor = Mathf.FloorToInt(f);
            // Negative halves round up too: -2.5 has floor -3 and fraction 0.5, so it gives -2.
            var fraction = f - floor;
            return ((fraction >= 0.5f) ? (floor + 1) : floor);
        }


        public static void DetachTo(this GameObject go, GameObject to)
        {
            // SetParent keeps the world position here, and the object is then deactivated.
            go.transform.SetParent(to.transform);
            go.SetActive(false);
        }

        public static IEnumerator PlayEffect1(MonoBehaviour mono, Transform parent, string path)
        {
            // Waits for the load, then takes an instance from GameObjectPool, makes sure it has
            // AutoDestroyEffect and attaches it to parent; nothing happens if the asset didn't
            // load.
            LoadOperation op = AssetManager.LoadResourceAsync(path);
            yield return mono.StartCoroutine(op);
            if (op.Asset != null)
            {
                GameObject effect = BasePool<GameObjectPool, GameObject>.Instantiate(op.Asset as GameObject, Vector3.zero, Quaternion.identity);
                Util.GetOrAddComponent<AutoDestroyEffect>(effect);
                // With false, the instance's current position and rotation become local values
                // rather than its world pose being kept.
                effect.transform.SetParent(parent, false);
            }
        }

        public static void PlayEffect(this MonoBehaviour mono, Transform parent, string path)
        {
            // The coroutine belongs to mono, so deactivating or destroying its GameObject stops
            // the load and the effect never appears.
            mono.StartCoroutine(PlayEffect1(mono, parent, path));
        }

        public static string GetAudioEffectPath(KartRole kartRole, int audioIndex)
        {
            // Returns an empty string for an index outside the template's audio list; otherwise
            // index 1 gives "Audio/" followed by the second entry.
            RoleTemplate template = kartRole.roleUserInfo.template;
            string[] audioPaths = template.audioPaths;
            if ((audioIndex < 0) || (audioIndex >= audioPaths.Length))
            {
                return string.Empty;
            }
            return ("Audio/" + audioPaths[audioIndex]);
        }

        public static IEnumerator PlayAudioEffect(string path)
        {
            LoadOperation op = AssetManager.LoadResourceAsync(path);
            // The load runs on the Scene singleton instead of on a caller, so no particular caller
            // has to stay active while it loads.
            yield return MonoSingleton<Scene>.Instance.StartCoroutine(op);
            Singleton<SoundManager>.Instance.PlayEffect(op.Asset as AudioClip, false);
        }

        public static IEnumerator PlayAudioEffect2(MonoBehaviour mono, string path)
        {
            LoadOperation op = AssetManager.LoadResourceAsync(path);
            yield return mono.StartCoroutine(op);
            Singleton<SoundManager>.Instance.PlayEffect(op.Asset as AudioClip, false);
        }

        public static void PlayAudioEffect(this MonoBehaviour mono, string path)
        {
            // StartCoroutine can't run on an inactive behaviour, so the request is dropped and no
            // sound plays.
            if (mono.isActiveAndEnabled)
            {
                mono.StartCoroutine(PlayAudioEffect2(mono, path));
            }
        }

        //获取组件，只要挂在KartMotor下都可以
        public static T GetKartComponent<T>(this Collider c) where T: Component
        {
            // Returns null when no KartMotor is found; otherwise GetComponent looks only on the
            // motor's own GameObject.
            KartMotor km = KartMotor.Get(c);
            if (km != null)
            {
                return km.GetComponent<T>();
            }
            return null;
        }

        public static string GetTxt(string key)
        {
            return Singleton<Engine>.Instance.Localization.Get(key);
        }

        public static IEnumerator ShowRoleModel(MonoBehaviour mono, Func<GameObject> getParent, CarTemplate carTemplate, RoleTemplate roleTemplate = null, bool uiLayer = false)
        {
            // Input stays off through both loads and is turned back on at each exit: the early
            // break when the car model fails and the normal end.
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(false);
            GameObject roleModel = null;
            if (roleTemplate != null)
            {
                LoadOperation roleOp = AssetManager.LoadResourceAsync(roleTemplate.modelPath);
                yield return mono.StartCoroutine(roleOp);
                roleModel = roleOp.Asset as GameObject;
            }
            LoadOperation op = AssetManager.LoadResourceAsync(carTemplate.showModelPath);
            yield return mono.StartCoroutine(op);
            GameObject carModel = op.Asset as GameObject;
            if (carModel == null)
            {
                Singleton<UIPanelManager>.Instance.panelStack.EnableInput(true);
                yield break;
            }
            // getParent runs only after both loads, so a delegate that clears the parent removes
            // the old model just before the new one is attached.
            GameObject parent = getParent();
            carModel = UnityEngine.Object.Instantiate(carModel);
            Util.EnableComponents<MonoBehaviour>(carModel, false);
            GameObject body =  Util.GetChildRecursion(carModel, "Body");
            // Negating Body's local height puts Body level with the parent's origin: Body at y 0.4
            // places the car at -0.4. Without a Body the car sits at 0.
            float offset = body != null ?  -body.transform.localPosition.y : 0;
            Vector3 localPosition = new Vector3(0f, offset, 0f);
            if (uiLayer)
            {
                // 5 is Unity's built-in UI layer; the true argument is passed on to SetLayer.
                Singleton<UIPanelManager>.Instance.SetLayer(carModel.transform, 5, true);
            }
            carModel.transform.SetParent(parent.transform, false);
            carModel.transform.localPosition = localPosition;
            carModel.transform.localRotation = Quaternion.identity;
            if (roleModel != null)
            {
                roleModel = UnityEngine.Object.Instantiate(roleModel);
                if (uiLayer)
                {
                    Singleton<UIPanelManager>.Instance.SetLayer(roleModel.transform, 5, true);
                }
                roleModel.GetComponent<Animator>().Play("Base Layer.Show");
                // The driver sits on a Seat child found anywhere in the car's hierarchy, or on the
                // car root when there is none.
                roleModel.transform.SetParent(Util.GetChildRecursion(carModel.transform, "Seat") ?? carModel.transform, false);
                roleModel.transform.localPosition = Vector3.zero;
                roleModel.transform.localRotation = Quaternion.identity;
            }
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(true);
        }

        public static IEnumerator ShowRoleModel(MonoBehaviour mono, UI3DModelPanel modelPanel, CarTemplate carTemplate, RoleTemplate roleTemplate = null)
        {
            // Always uses the UI layer. The delegate finds the panel's "scene" child, destroys
            // what it holds, makes it the rotate target and returns it as the parent.
            yield return mono.StartCoroutine(ShowRoleModel(mono, delegate {
                GameObject scene = Util.GetChildRecursion(modelPanel.gameObject, "scene");
                Util.DestroyChildrenImmediate(scene);
                modelPanel.RotateTarget = scene;
                return scene;
            }, carTemplate, roleTemplate, true));
        }

        public static void ClearCarStrengthEffect(GameObject carObject)
        {
            // Undoes ShowCarStrengthEffect: clears every wheel's EffectPoint and removes the body
            // effect. That effect is parented under Body, so it is searched for recursively rather
            // than as a direct child.
            Transform wheels = carObject.transform.Find("Wheels");
            if (wheels != null)
            {
                foreach (Transform wheel in wheels)
                {
                    Transform effectPoint = wheel.Find("EffectPoint");
                    if (effectPoint != null)
                    {
                        Util.DestroyChildrenImmediate(effectPoint.gameObject);
                    }
                }
            }
            Transform strengthEffect = Util.GetChildRecursion(carObject.transform, "StrengthEffect");
            if (strengthEffect != null)
            {
                UnityEngine.Object.DestroyImmediate(strengthEffect.gameObject);
            }
        }

        public static IEnumerator ShowCarStrengthEffect(MonoBehaviour mono, GameObject carObject, CarStrengthTemplate template, bool uiLayer = false)
        {
            // Input is off from here until the final line.
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(false);
            Transform wheels = carObject.transform.Find("Wheels");
            if ((wheels != null) && !string.IsNullOrEmpty(template.wheelEffectPath))
            {
                foreach (Transform wheel in wheels)
                {
                    Transform effectPnt = wheel.Find("EffectPoint");
                    if (effectPnt != null)
                    {
                        // The wheel effect is loaded again for each wheel that has an EffectPoint,
                        // one wheel after another.
                        LoadOperation effectOp = AssetManager.LoadResourceAsync(template.wheelEffectPath);
                        yield return mono.StartCoroutine(effectOp);
                        GameObject effectPrefab = effectOp.Asset as GameObject;
                        if (effectPrefab != null)
                        {
                            effectPrefab = UnityEngine.Object.Instantiate(effectPrefab);
                            if (effectPrefab != null)
                            {
                                if (uiLayer)
                                {
                                    Singleton<UIPanelManager>.Instance.SetLayer(effectPrefab.transform, 5, true);
                                }
                                effectPrefab.transform.SetParent(effectPnt, false);
                                // The effect's rotation inside EffectPoint is set to the wheel's
                                // rotation inside Wheels.
                                effectPrefab.transform.localRotation = wheel.localRotation;
                            }
                        }
                    }
                }
            }
            Transform strengthEffect = carObject.transform.Find("StrengthEffect");
            if (!string.IsNullOrEmpty(template.carEffectPath))
            {
                LoadOperation effectOp = AssetManager.LoadResourceAsync(template.carEffectPath);
                yield return mono.StartCoroutine(effectOp);
                GameObject effectPrefab = effectOp.Asset as GameObject;
                if (effectPrefab != null)
                {
                    effectPrefab = UnityEngine.Object.Instantiate(effectPrefab);
                    // This name is how ClearCarStrengthEffect finds it later.
                    effectPrefab.name = "StrengthEffect";
                    if (uiLayer)
                    {
                        Singleton<UIPanelManager>.Instance.SetLayer(effectPrefab.transform, 5, true);
                    }
                    // Body is looked up only as a direct child of the car; if it is missing,
                    // SetParent(null) leaves the effect at the scene root.
                    effectPrefab.transform.SetParent(carObject.transform.Find("Body"), false);
                }
            }
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(true);
        }

        public static IList<T> Shuffle<T>(this IList<T> list)
        {
            System.Random random = new System.Random();
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Each position is swapped with an index drawn from [i, Count), so every order is
                // equally likely. The list is changed in place and returned for chaining.
                index = random.Next(i, list.Count);
                if (index != i)
                {
                    SwapListElement<T>(list, i, index);
                }
            }
            return list;
        }

        public static void SwapListElement<T>(this IList<T> list, int index1, int index2)
        {
            // Equal indices leave the list unchanged; an out-of-range index throws.
            T temp = list[index1];
            list[index1] = list[index2];
            list[index2] = temp;
        }

        public static GoldMagnetEffect CreateGoldMagnetEffect(KartRole kartRole)
        {
            // The magnet object is parented under the kart's physics object, so it moves with it.
            GameObject magnet = new GameObject("GoldMagnet");
            magnet.transform.SetParent(kartRole.carController.Motor.PhysicsGameObject.transform, false);
            GoldMagnetEffect effect = magnet.AddComponent<GoldMagnetEffect>();
            // AddComponent has already run the component's Awake, so kartRole is only visible from
            // Start onward.
            effect.kartRole = kartRole;
            return effect;
        }

        public static GameObject CreateSmogEffect(KartRole kartRole, GameObject smogPrefab)
        {
            // The smog is taken from the pool and attached under the kart with its current values
            // used as local position and rotation.
            GameObject smog = BasePool<GameObjectPool, GameObject>.Instantiate(smogPrefab, Vector3.zero, Quaternion.identity);
            smog.transform.SetParent(kartRole.transform, false);
            smog.AddComponent<AutoDestroyEffect>();
            return smog;
        }

        public static void DecelerationEffect(KartRole kartRole, Action<Jalledex.DecelerationEffect> execute)
        {
            // Each call adds a new component and hands it to execute to set up; Awake has already
            // run by then.
            execute(kartRole.gameObject.AddComponent<Jalledex.DecelerationEffect>());
        }

        public static IEnumerator SetImageSprite(Image image, string iconPath)
        {
            LoadOperation loadOperation = AssetManager.LoadResourceAsync(iconPath, typeof(Sprite));
            yield return Singleton<Engine>.Instance.StartCoroutine(loadOperation);
            // If the load fails or the asset is not a Sprite, the image's sprite becomes null.
            image.sprite = loadOperation.Asset as Sprite;
        }

        public static void PushUI<T>(string path, UIPanelItem item) where T : UIScriptBehaviour
        {
            // Input is turned off before the push and isn't turned back on here.
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(false);

            Singleton<UIPanelManager>.Instance.panelStack.PushUI<T>(path, item);
        }

        public static void PushUI<T>(GameObject prefab, UIPanelItem item) where T : UIScriptBehaviour
        {
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(false);
            // Unlike the path overload, this one pushes a fresh copy of the prefab and forces a
            // panel-stack update right away.
            Singleton<UIPanelManager>.Instance.panelStack.PushUI<T>(GameObject.Instantiate<GameObject>(prefab), item);
            Singleton<UIPanelManager>.Instance.panelStack.ForceUpdate();
        }

        public static void SetFPS(int renderFPS, int phyFPS)
        {
            Application.targetFrameRate = renderFPS;
            // Physics runs at phyFPS steps per second: 50 gives a 0.02 second step. Zero divides
            // as float and gives infinity.
            Time.fixedDeltaTime = 1f / phyFPS;
        }

        public static void PauseGame(bool pauseMusic = true)
        {
            pauseCnt++;
            // A zero time scale stops scaled time and FixedUpdate; sound is muted through the
            // global listener volume only when pauseMusic is true.
            Time.timeScale = 0f;
            if (pauseMusic)
            {
                AudioListener.volume = 0f;
            }
        }

        public static void ResumeGame()
        {
            pauseCnt--;
            // ResumeGame always restores full volume, even if the pause didn't mute. Resetting the
            // counter to zero keeps extra resumes from making later pauses need extra resumes.
            if (pauseCnt <= 0)
            {
                Time.timeScale = 1f;
                AudioListener.volume = 1f;
                pauseCnt = 0;
            }
        }

        public static void Pay(ShopTemplate shopItem)
        {
            // Copies price, name, buy count and product id into a PayInfo and hands it to the
            // account plugin.
            PayInfo info = new PayInfo();
            info.ProductPrice = shopItem.price;
            info.ProductName = shopItem.name;
            info.ProductCount = shopItem.buyCount;
            info.ProductId = shopItem.productId;
            Account.plugin.Pay(info);
        }
    }
}
