// Engine stand-in: UnityEngine.EventSystems.EventSystem. The first enabled one is `current`; it keeps
// the selected object and raycasts through every enabled raycaster. Pointer input reaches the
// handlers through PlayerHost.Click (PlayerHost.UI.cs), which plays the input module's part.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(e => e == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
			set
			{
				// A value that is not registered is ignored silently here, while Unity logs an
				// error for it.
				int index = m_EventSystems.IndexOf(value);
				if (index > 0)
				{
					m_EventSystems.RemoveAt(index);
					m_EventSystems.Insert(0, value);
				}
			}
		}

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

		/// <summary>Deselects the old object and selects the new one (OnDeselect / OnSelect).</summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected == m_CurrentSelected)
			{
				m_SelectionGuard = false;
				return;
			}
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		/// <summary>All hits of all active raycasters, the topmost first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var module in RaycasterManager.GetRaycasters())
			{
				if (module == null || !module.IsActive()) continue;
				module.Raycast(eventData, raycastResults);
			}
			raycastResults.Sort(RaycastComparer);
		}

		private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
		{
			// When two hits come from different raycasters, Unity first compares their event
			// cameras' depth and puts the deeper camera first. This comparer skips that and starts
			// at sortOrderPriority.
			if (lhs.module != rhs.module)
			{
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
					return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
					return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
			}
			// The raw sortingLayer ID is compared here, whereas Unity compares the layer's order
			// value looked up from that ID.
			if (lhs.sortingLayer != rhs.sortingLayer) return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
			if (lhs.sortingOrder != rhs.sortingOrder) return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			if (lhs.depth != rhs.depth && lhs.module != null && rhs.module != null && lhs.module.rootRaycaster == rhs.module.rootRaycaster)
				return rhs.depth.CompareTo(lhs.depth);
			if (lhs.distance != rhs.distance) return lhs.distance.CompareTo(rhs.distance);
			return lhs.index.CompareTo(rhs.index);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		/// <summary>Called by PlayerHost.Reset.</summary>
		internal static void ResetStatic()
		{
			m_EventSystems.Clear();
		}
	}
}
