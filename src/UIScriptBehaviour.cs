using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// The script of a panel. The panel stack adds it to the panel, sets item, installs the click
	/// handlers it returns, runs OnOpened as a coroutine, calls OnResumed when the panel is on
	/// top again and OnClosed when it leaves the stack (popped, cleared or destroyed).
	/// </summary>
	public class UIScriptBehaviour : MonoBehaviour {
		internal UIPanelStack stack;

		public UIPanelItem item {
			get; internal set;
		}

		/// <summary>
		/// Null, or a coroutine run after the panel is set up.
		/// </summary>
		public virtual IEnumerator OnOpened() {
			return null;
		}

		public virtual void OnClosed() {
		}

		public virtual void OnResumed() {
		}

		/// <summary>
		/// Click handlers keyed by child name or path under the panel; "modal" is the backdrop of
		/// a modal panel.
		/// </summary>
		public virtual Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers() {
			return new Dictionary<string, EventTrigger.PointerHandler>();
		}

		/// <summary>
		/// A panel destroyed directly leaves the stack here.
		/// </summary>
		protected virtual void OnDestroy() {
			if (stack != null && item != null) {
				stack.OnPanelDestroyed(item);
			}
		}
	}
}
