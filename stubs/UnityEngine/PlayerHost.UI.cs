// Engine stand-in: the UI part of the host API. Click plays the input module's part for one tap on
// an object; DescribeUI prints the active UI as an indented tree.
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class PlayerHost
	{
		/// <summary>
		/// Taps the active object with that name or path: pointer down (bubbling up to the first
		/// object that handles it), pointer up on that object, and a click when the object that
		/// handles clicks is the one that took the press. Nothing happens when the object's canvas
		/// has no enabled GraphicRaycaster, when a CanvasGroup above it blocks raycasts, or when a
		/// higher-sorted raycasting canvas holds a raycast-target Graphic stretched over it (a modal
		/// cover). Of several active objects with that name or path, the first the tap reaches is
		/// tapped, as a player taps the one in view. False when the object is missing, inactive or
		/// under a disabled canvas, or the tap is blocked, else true (whether or not anything on the
		/// object listened).
		/// </summary>
		public static bool Click(string nameOrPath)
		{
			foreach (var go in new List<GameObject>(FindAll(nameOrPath)))
				if (Tap(go)) return true;
			return false;
		}

		/// <summary>
		/// Taps the n-th (from 1) active object with that name or path, counted in DescribeUI's
		/// order; false when there are fewer or the tap is blocked.
		/// </summary>
		public static bool Click(string nameOrPath, int n)
		{
			var matches = new HashSet<GameObject>(FindAll(nameOrPath));
			var shown = new List<GameObject>();
			VisitShown((t, depth) => { if (matches.Contains(t.gameObject)) shown.Add(t.gameObject); });
			return n >= 1 && n <= shown.Count && Tap(shown[n - 1]);
		}

		/// <summary>
		/// Places the mouse at the screen point where the main camera sees the named world object;
		/// false when there is no such object or no main camera.
		/// </summary>
		public static bool PointAt(string nameOrPath)
		{
			var go = Find(nameOrPath);
			var cam = Camera.main;
			if (go == null || cam == null) return false;
			Input.s_MousePosition = cam.WorldToScreenPoint(go.transform.position);
			return true;
		}

		private static bool Tap(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;

			var canvas = Canvas.FindParentCanvas(go.transform);
			if (canvas == null) return false;
			var raycaster = canvas.GetComponent<GraphicRaycaster>();
			if (raycaster == null || !raycaster.isActiveAndEnabled) return false;

			Vector2 point = ScreenPointOf(go, raycaster.eventCamera);
			if (!Graphic.RaycastFilters(go.transform, point, raycaster.eventCamera)) return false;
			if (IsCovered(canvas, point)) return false;

			var eventSystem = EventSystem.current;
			var eventData = new PointerEventData(eventSystem);
			eventData.pointerId = -1;
			eventData.button = PointerEventData.InputButton.Left;
			eventData.position = point;
			eventData.pressPosition = point;
			eventData.delta = Vector2.zero;
			eventData.eligibleForClick = true;
			eventData.clickCount = 1;
			eventData.clickTime = Time.realtimeSinceStartup;
			eventData.useDragThreshold = true;
			var hit = new RaycastResult
			{
				gameObject = go,
				module = raycaster,
				screenPosition = point,
				sortingOrder = canvas.EffectiveSortingOrder
			};
			eventData.pointerCurrentRaycast = hit;
			eventData.pointerPressRaycast = hit;

			// Press: a press on something that cannot be selected clears the selection.
			if (eventSystem != null)
			{
				var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
				if (selectHandler != eventSystem.currentSelectedGameObject) eventSystem.SetSelectedGameObject(null, eventData);
			}
			var pressed = ExecuteEvents.ExecuteHierarchy(go, eventData, ExecuteEvents.pointerDownHandler);
			if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			eventData.pointerPress = pressed;
			eventData.rawPointerPress = go;

			// Release.
			ExecuteEvents.Execute(eventData.pointerPress, eventData, ExecuteEvents.pointerUpHandler);
			var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			if (eventData.pointerPress != null && eventData.pointerPress == clickHandler && eventData.eligibleForClick)
			{
				ExecuteEvents.Execute(eventData.pointerPress, eventData, ExecuteEvents.pointerClickHandler);
			}
			eventData.eligibleForClick = false;
			eventData.pointerPress = null;
			eventData.rawPointerPress = null;
			return true;
		}

		/// <summary>Centre of the object's rect on screen.</summary>
		private static Vector2 ScreenPointOf(GameObject go, Camera eventCamera)
		{
			Rect r;
			if (RectTransformUtility.TryGetScreenRect(go.transform, out r)) return r.center;
			var cam = eventCamera != null ? eventCamera : Camera.main;
			if (cam != null) return cam.WorldToScreenPoint(go.transform.position);
			return go.transform.position;
		}

		/// <summary>
		/// A raycasting canvas sorted above the target's holds an active raycast-target Graphic
		/// whose RectTransform, and every one up to that canvas, is stretched (anchors (0,0)-(1,1)).
		/// </summary>
		private static bool IsCovered(Canvas target, Vector2 point)
		{
			int order = target.EffectiveSortingOrder;
			foreach (var module in RaycasterManager.GetRaycasters())
			{
				var raycaster = module as GraphicRaycaster;
				if (raycaster == null || !raycaster.isActiveAndEnabled) continue;
				var canvas = raycaster.GetComponent<Canvas>();
				if (canvas == null || canvas == target || !canvas.isActiveAndEnabled || Canvas.UnderDisabledCanvas(canvas.transform)) continue;
				if (canvas.EffectiveSortingOrder <= order) continue;
				var graphics = new List<Graphic>();
				Graphic.CollectGraphics(canvas, graphics);
				foreach (var g in graphics)
				{
					if (!g.raycastTarget || !StretchedOver(g.transform, canvas.transform)) continue;
					if (Graphic.RaycastFilters(g.transform, point, raycaster.eventCamera)) return true;
				}
			}
			return false;
		}

		private static bool StretchedOver(Transform t, Transform canvas)
		{
			for (; t != null; t = t.parent)
			{
				var rt = t as RectTransform;
				if (rt == null) return false;
				if (rt.anchorMin != Vector2.zero || rt.anchorMax != Vector2.one) return false;
				if (t == canvas) return true;
				if (t.parent == canvas) return true;
			}
			return false;
		}

		/// <summary>
		/// The active UI: every active object under each active root canvas (lowest sortingOrder
		/// first) and under no disabled canvas, one a line, indented two spaces a level, with a
		/// Text's contents in quotes, [on]/[off] for a Toggle and (disabled) for a Button that
		/// cannot be pressed.
		/// </summary>
		public static string DescribeUI()
		{
			var sb = new StringBuilder();
			VisitShown((t, depth) => DescribeObject(t, depth, sb));
			return sb.ToString();
		}

		/// <summary>Every object DescribeUI prints, in its order, with its depth.</summary>
		private static void VisitShown(System.Action<Transform, int> visit)
		{
			var roots = new List<Canvas>();
			foreach (var canvas in Object.FindObjectsOfType<Canvas>())
			{
				if (canvas != null && canvas.isActiveAndEnabled && canvas.isRootCanvas) roots.Add(canvas);
			}
			// Stable: equal orders keep the order they were found in.
			var sorted = new List<Canvas>();
			foreach (var c in roots)
			{
				int i = sorted.Count;
				while (i > 0 && sorted[i - 1].sortingOrder > c.sortingOrder) i--;
				sorted.Insert(i, c);
			}
			foreach (var canvas in sorted) VisitShown(canvas.transform, 0, visit);
		}

		private static void VisitShown(Transform t, int depth, System.Action<Transform, int> visit)
		{
			if (!t.gameObject.activeInHierarchy || Canvas.UnderDisabledCanvas(t)) return;
			visit(t, depth);
			for (int i = 0; i < t.childCount; i++) VisitShown(t.GetChild(i), depth + 1, visit);
		}

		private static void DescribeObject(Transform t, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(t.gameObject.name);
			foreach (var component in t.GetComponents<Component>())
			{
				var text = component as Text;
				if (text != null && text.isActiveAndEnabled)
				{
					sb.Append(" \"").Append((text.text ?? "").Replace("\r", "").Replace("\n", "\\n")).Append('"');
				}
				var toggle = component as Toggle;
				if (toggle != null && toggle.isActiveAndEnabled)
				{
					sb.Append(toggle.isOn ? " [on]" : " [off]");
				}
				var button = component as Button;
				if (button != null && !(button.IsActive() && button.IsInteractable()))
				{
					sb.Append(" (disabled)");
				}
			}
			sb.Append('\n');
		}

		/// <summary>Forgets the UI's static state (event systems, raycasters, dirty graphics); part of Reset.</summary>
		internal static void ResetUI()
		{
			EventSystem.ResetStatic();
			RaycasterManager.ResetStatic();
			Graphic.ResetStatic();
		}
	}
}
