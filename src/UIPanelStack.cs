using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex {
	/// <summary>
	/// The stack of open panels, on the UI root's UIStack object. Pushes and pops are queued as
	/// PanelTasks and run one after another from the next Update (or ForceUpdate). Each panel gets
	/// its own sorting Canvas, higher up the stack drawing higher, and a GraphicRaycaster that
	/// EnableInput switches. A modal panel gets a backdrop "modal" below it that covers the panels
	/// underneath and pops it when clicked; a hideBelowUI panel hides the panels under it.
	/// </summary>
	public class UIPanelStack : MonoBehaviour {
		const int OrderStep = 10;
		const string ModalName = "modal";

		private List<UIPanelItem> items = new List<UIPanelItem>();
		private List<PanelTask> tasks = new List<PanelTask>();
		private PanelTask current;
		private bool isInputEnabled = true;

		/// <summary>
		/// Raised with the path and item once a pushed panel has its script and click handlers
		/// and OnOpened has run up to its first yield.
		/// </summary>
		public event System.Action<string, UIPanelItem> OnPushPanel;

		/// <summary>
		/// Raised when a panel has left the stack.
		/// </summary>
		public event System.Action<string, UIPanelItem> OnDestroyPanel;

		/// <summary>
		/// Queues a push of a new instance of the prefab at prefabPath with a T script.
		/// </summary>
		public void PushUI<T>(string prefabPath, UIPanelItem item) where T : UIScriptBehaviour {
			AddTask(prefabPath, null, item, true, typeof(T));
		}

		/// <summary>
		/// Queues a push of an existing panel object. Its T script is added now, so item.script
		/// can be read as soon as this returns.
		/// </summary>
		public void PushUI<T>(GameObject panel, UIPanelItem item) where T : UIScriptBehaviour {
			item.panel = panel;
			item.path = panel.name;
			SetScript(item, Util.GetOrAddComponent<T>(panel));
			AddTask(item.path, panel, item, true, typeof(T));
		}

		/// <summary>
		/// Queues closing the panel: it is popped if it is on top when the task runs, and
		/// destroyed (and so taken off the stack) otherwise.
		/// </summary>
		internal void PopUI(GameObject panel) {
			if (panel == null) {
				return;
			}
			AddTask(null, panel, null, false, null);
		}

		void AddTask(string path, GameObject prefab, UIPanelItem item, bool isPush, System.Type scriptType) {
			PanelTask task = new PanelTask();
			task.stack = this;
			task.path = path;
			task.prefab = prefab;
			task.item = item;
			task.isPush = isPush;
			task.scriptType = scriptType;
			tasks.Add(task);
		}

		/// <summary>
		/// Runs the queued tasks now, as far as each finishes at once; a push waiting for its
		/// prefab holds the ones after it.
		/// </summary>
		public void ForceUpdate() {
			while (current == null || current.isFinish) {
				current = null;
				if (tasks.Count == 0) {
					return;
				}

				current = tasks[0];
				tasks.RemoveAt(0);
				current.Begin();
			}
		}

		void Update() {
			ForceUpdate();
		}

		public UIPanelItem GetTop() {
			return items.Count > 0 ? items[items.Count - 1] : null;
		}

		public int GetCount() {
			return items.Count;
		}

		public bool HasPushTask() {
			if (current != null && !current.isFinish && current.isPush) {
				return true;
			}
			return tasks.Exists(task => task.isPush);
		}

		/// <summary>
		/// Switches the raycasters of every panel, so no panel takes clicks while input is off.
		/// Panels pushed later follow the same setting.
		/// </summary>
		public void EnableInput(bool enable) {
			isInputEnabled = enable;
			foreach (UIPanelItem item in items) {
				ApplyInput(item);
			}
		}

		public IEnumerator DoPushUICoroutine(string path, GameObject prefab, UIPanelItem item, PanelTask task) {
			GameObject panel = prefab;
			if ((object)prefab == null) {
				LoadOperation op = AssetManager.LoadResourceAsync(path, typeof(GameObject));
				if (op != null) {
					yield return op;
				}

				GameObject resource = op != null ? op.Asset as GameObject : null;

				if (resource == null) {
					Debugger.Error("UIPanelStack: can't load panel {0}", path);
					task.isFinish = true;
					yield break;
				}

				panel = Object.Instantiate(resource);
				panel.name = resource.name;
				item.path = path;
				item.panel = panel;
				item.resourcePrefab = resource;
				item.isResourcePrefab = true;
			}

			// A panel object destroyed before its push ran is not pushed.
			if (panel != null) {
				Open(panel, item, task.scriptType);
			}
			task.isFinish = true;
		}

		void Open(GameObject panel, UIPanelItem item, System.Type scriptType) {
			panel.transform.SetParent(transform, false);
			if (item.script == null) {
				Component script = panel.GetComponent(scriptType);
				if (script == null) {
					script = panel.AddComponent(scriptType);
				}
				SetScript(item, (UIScriptBehaviour)script);
			}

			item.canvas = Util.GetOrAddComponent<Canvas>(panel);
			item.canvas.overrideSorting = true;
			item.graphicRaycaster = Util.GetOrAddComponent<GraphicRaycaster>(panel);
			item.animator = panel.GetComponent<Animator>();
			item.state = UIPanelItem.State.Enter;
			items.Add(item);

			if (item.isModal) {
				CreateModal(item);
			}

			InstallClickedHandlers(item);
			ApplyInput(item);
			Refresh();

			// OnPushPanel follows the first part of OnOpened.
			IEnumerator opened = item.script.OnOpened();
			if (opened != null) {
				Singleton<Engine>.Instance.StartCoroutine(RunOpened(item.script, opened));
			}
			if (OnPushPanel != null) {
				OnPushPanel(item.path, item);
			}
		}

		public IEnumerator DoPopTopUI(UIPanelItem item, PanelTask task) {
			if (items.Contains(item)) {
				Close(item);
			}
			if (item.panel != null) {
				Object.Destroy(item.panel);
			}
			task.isFinish = true;
			yield break;
		}

		/// <summary>
		/// Closes every panel and drops the queued tasks.
		/// </summary>
		internal void Clear() {
			tasks.Clear();
			if (current != null) {
				current.isFinish = true;
				current = null;
			}

			List<UIPanelItem> closing = new List<UIPanelItem>(items);
			items.Clear();
			for (int i = closing.Count - 1; i >= 0; i--) {
				UIPanelItem item = closing[i];
				item.state = UIPanelItem.State.Exit;
				if (item.script != null) {
					item.script.OnClosed();
				}

				if (OnDestroyPanel != null) {
					OnDestroyPanel(item.path, item);
				}

				if (item.panel != null) {
					Object.Destroy(item.panel);
				}
			}
		}

		/// <summary>
		/// Called by a panel script being destroyed while its panel is still on the stack.
		/// </summary>
		internal void OnPanelDestroyed(UIPanelItem item) {
			if (items.Contains(item)) {
				Close(item);
			}
		}

		/// <summary>
		/// Takes the panel off the stack and closes it; the panel that comes back on top is
		/// resumed.
		/// </summary>
		void Close(UIPanelItem item) {
			UIPanelItem top = GetTop();
			items.Remove(item);
			item.state = UIPanelItem.State.Exit;
			if (item.script != null) {
				item.script.OnClosed();
			}

			Refresh();
			UIPanelItem newTop = GetTop();
			if (newTop != null && newTop != top && newTop.script != null) {
				newTop.script.OnResumed();
			}

			if (OnDestroyPanel != null) {
				OnDestroyPanel(item.path, item);
			}
		}

		void SetScript(UIPanelItem item, UIScriptBehaviour script) {
			item.script = script;
			script.item = item;
			script.stack = this;
		}

		/// <summary>
		/// Gives each panel its sorting order by its place on the stack (the modal backdrop one
		/// below), and shows the panels from the top down to the first hideBelowUI one. The ones
		/// under it are hidden by disabling their canvas: not drawn and not clicked, but still
		/// active, so their scripts and coroutines keep running.
		/// </summary>
		void Refresh() {
			bool visible = true;
			for (int i = items.Count - 1; i >= 0; i--) {
				UIPanelItem item = items[i];
				item.canvasOrder = (i + 1) * OrderStep;
				if (item.canvas != null) {
					item.canvas.sortingOrder = item.canvasOrder;
					item.canvas.enabled = visible;
				}

				Canvas modalCanvas = GetModalComponent<Canvas>(item);
				if (modalCanvas != null) {
					modalCanvas.sortingOrder = item.canvasOrder - 1;
				}

				item.isHidden = !visible;

				if (item.hideBelowUI) {
					visible = false;
				}
			}
		}

		void ApplyInput(UIPanelItem item) {
			if (item.graphicRaycaster != null) {
				item.graphicRaycaster.enabled = isInputEnabled;
			}

			GraphicRaycaster modalRaycaster = GetModalComponent<GraphicRaycaster>(item);
			if (modalRaycaster != null) {
				modalRaycaster.enabled = isInputEnabled;
			}
		}

		/// <summary>
		/// A full-screen, see-through dark Image on its own canvas, first child of the panel.
		/// </summary>
		void CreateModal(UIPanelItem item) {
			GameObject modal = new GameObject(ModalName, typeof(RectTransform));
			modal.layer = item.panel.layer;
			RectTransform rect = modal.GetComponent<RectTransform>();
			rect.SetParent(item.panel.transform, false);
			rect.SetAsFirstSibling();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
			rect.anchoredPosition = Vector2.zero;

			Canvas canvas = modal.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			modal.AddComponent<GraphicRaycaster>();
			Image image = modal.AddComponent<Image>();
			image.color = new Color(0f, 0f, 0f, 0.5f);
			image.raycastTarget = true;
		}

		T GetModalComponent<T>(UIPanelItem item) where T : Component {
			if (!item.isModal || item.panel == null) {
				return null;
			}

			Transform modal = item.panel.transform.Find(ModalName);
			return modal != null ? modal.GetComponent<T>() : null;
		}

		/// <summary>
		/// Puts each handler on an EventTrigger of the child it names. Without a "modal" handler,
		/// a click on the backdrop pops the panel.
		/// </summary>
		void InstallClickedHandlers(UIPanelItem item) {
			Dictionary<string, EventTrigger.PointerHandler> handlers = item.script.GetClickedHandlers();
			bool hasModalHandler = false;
			if (handlers != null) {
				foreach (KeyValuePair<string, EventTrigger.PointerHandler> pair in handlers) {
					GameObject child = Util.GetChildRecursion(item.panel, pair.Key);
					if (child == null) {
						Debugger.Warning("UIPanelStack: {0} has no {1}", item.path, pair.Key);
						continue;
					}

					Util.GetOrAddComponent<EventTrigger>(child).onClicked += pair.Value;
					hasModalHandler |= pair.Key == ModalName;
				}
			}

			if (item.isModal && !hasModalHandler) {
				GameObject panel = item.panel;
				Util.GetOrAddComponent<EventTrigger>(item.panel.transform.Find(ModalName).gameObject).onClicked += (trigger, data) => PopUI(panel);
			}
		}

		/// <summary>
		/// Runs OnOpened on the engine; it ends with the panel.
		/// </summary>
		IEnumerator RunOpened(UIScriptBehaviour script, IEnumerator opened) {
			while (script != null && opened.MoveNext()) {
				yield return opened.Current;
			}
		}
	}
}
