using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex {
	/// <summary>
	/// Owns the UI, kept across scene loads: a UI camera (RenderCamera, culling the UI layer), the
	/// root Canvas drawn by it, the UIStack object under the canvas that holds the panel stack,
	/// and an EventSystem. They are built on first use, and again if they have been destroyed.
	/// </summary>
	public class UIPanelManager : Singleton<UIPanelManager> {
		const int UILayer = 5;

		private GameObject root;
		private Camera renderCamera;
		private Canvas canvas;
		private GameObject uiStack;
		private UIPanelStack stack;

		public UIPanelStack panelStack {
			get {
				Build();
				return stack;
			}
		}

		public GameObject UIStack {
			get {
				Build();
				return uiStack;
			}
		}

		public Canvas Canvas {
			get {
				Build();
				return canvas;
			}
		}

		public Camera RenderCamera {
			get {
				Build();
				return renderCamera;
			}
		}

		/// <summary>
		/// Pushes an existing panel object at once (its script is set when this returns).
		/// </summary>
		public void PushUI<T>(GameObject panel, UIPanelItem item) where T : UIScriptBehaviour {
			panelStack.PushUI<T>(panel, item);
			panelStack.ForceUpdate();
		}

		/// <summary>
		/// Closes a panel of the stack, on top or not.
		/// </summary>
		public void PopUI(GameObject panel) {
			panelStack.PopUI(panel);
		}

		/// <summary>
		/// Closes every panel.
		/// </summary>
		public void Clear() {
			panelStack.Clear();
		}

		/// <summary>
		/// Sets the layer of t's object, and of all its descendants when recursive.
		/// </summary>
		public void SetLayer(Transform t, int layer, bool recursive) {
			t.gameObject.layer = layer;
			if (recursive) {
				foreach (Transform child in t) {
					SetLayer(child, layer, true);
				}
			}
		}

		void Build() {
			if (root != null && stack != null) {
				return;
			}

			if (root != null) {
				Object.Destroy(root);
			}

			root = new GameObject("UI");
			Object.DontDestroyOnLoad(root);

			GameObject cameraObject = new GameObject("UICamera");
			cameraObject.layer = UILayer;
			cameraObject.transform.SetParent(root.transform, false);
			renderCamera = cameraObject.AddComponent<Camera>();
			renderCamera.clearFlags = CameraClearFlags.Depth;
			renderCamera.cullingMask = 1 << UILayer;
			renderCamera.orthographic = true;
			renderCamera.depth = 10;

			GameObject canvasObject = new GameObject("UIRoot", typeof(RectTransform));
			canvasObject.layer = UILayer;
			canvasObject.transform.SetParent(root.transform, false);
			canvas = canvasObject.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = renderCamera;
			canvasObject.AddComponent<GraphicRaycaster>();

			uiStack = new GameObject("UIStack", typeof(RectTransform));
			uiStack.layer = UILayer;
			RectTransform rect = uiStack.GetComponent<RectTransform>();
			rect.SetParent(canvasObject.transform, false);
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
			stack = uiStack.AddComponent<UIPanelStack>();

			GameObject eventSystem = new GameObject("EventSystem");
			eventSystem.transform.SetParent(root.transform, false);
			eventSystem.AddComponent<EventSystem>();
		}
	}
}
