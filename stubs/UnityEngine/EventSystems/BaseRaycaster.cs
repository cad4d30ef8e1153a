// Engine stand-in: UnityEngine.EventSystems.BaseRaycaster; enabled raycasters register themselves.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority { get { return int.MinValue; } }
		public virtual int renderOrderPriority { get { return int.MinValue; } }

		/// <summary>The raycaster of the root canvas above this one (this one when none is above).</summary>
		public BaseRaycaster rootRaycaster
		{
			// This walks the parents again on every get. Unity caches the root raycaster and
			// clears that cache when the parent changes.
			get
			{
				BaseRaycaster root = this;
				for (var t = transform.parent; t != null; t = t.parent)
				{
					var r = t.GetComponent<BaseRaycaster>();
					if (r != null) root = r;
				}
				return root;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			RaycasterManager.AddRaycaster(this);
		}

		protected override void OnDisable()
		{
			RaycasterManager.RemoveRaycasters(this);
			base.OnDisable();
		}
	}

	internal static class RaycasterManager
	{
		private static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		public static void AddRaycaster(BaseRaycaster baseRaycaster)
		{
			if (!s_Raycasters.Contains(baseRaycaster)) s_Raycasters.Add(baseRaycaster);
		}

		public static List<BaseRaycaster> GetRaycasters()
		{
			// Unity returns its live list as it stands. This one drops destroyed entries and hands
			// out a copy.
			s_Raycasters.RemoveAll(r => r == null);
			return new List<BaseRaycaster>(s_Raycasters);
		}

		public static void RemoveRaycasters(BaseRaycaster baseRaycaster)
		{
			s_Raycasters.Remove(baseRaycaster);
		}

		internal static void ResetStatic()
		{
			s_Raycasters.Clear();
		}
	}
}
