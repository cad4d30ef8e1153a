/*
 * Holds the options and runtime state of one panel in a UIPanelStack: public flags and params set
 * by callers, and internal canvas, animator and state fields kept by code in the same assembly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex {
	public class UIPanelItem {
		internal bool isHidden = false;

		/// <summary>
		/// New items start in the Enter state.
		/// </summary>
		internal State state = State.Enter;
		internal Canvas canvas = null;
		internal GraphicRaycaster graphicRaycaster = null;
		internal Animator animator;
		internal int canvasOrder  = 0;

		public bool isModal = true;
		public bool hideBelowUI = false;
		public bool isCached = false;
		public bool isResourcePrefab = false;
		public bool isNeedAnimation = true;
		public  bool isBlockStack = false;

		public object userData;
		public int param1;
		public int param2;
		public int param3;

		public UIScriptBehaviour script {
			get; internal set;
		}

		/// <summary>
		/// Read-only from outside; canvasOrder is set internally.
		/// </summary>
		public int CanvasOrder {
			get {
				return canvasOrder;
			}
		}

        internal enum State
        {
			Enter,
			Exit,
		}
		
		public string path {
			get; internal set;
		}
		
		public GameObject panel {
			get; internal set;
		}

		public GameObject resourcePrefab {
			get; internal set;
		}
	}
}
