/*
 * Represents one queued push or pop on a UIPanelStack, which Begin starts through Engine.Instance.
 */
using UnityEngine;

namespace Jalledex {
	public class PanelTask {
		public UIPanelStack stack;
		public string path;
		public GameObject prefab;
		public UIPanelItem item;
		public bool isPush;
		public bool isFinish;
		public float startTime;
		public System.Type scriptType;

		internal void Begin() {
			startTime = Time.time;
			if(isPush) {
				Engine.Instance.StartCoroutine(stack.DoPushUICoroutine(path, prefab, item, this));
				return;
			}
			
			UIPanelItem topItem = stack.GetTop();
			
			//if the top panel is this prefab, pop it
			if(topItem != null && topItem.panel == prefab) {
				Engine.Instance.StartCoroutine(stack.DoPopTopUI(topItem, this));
				return;
			}
			// The prefab is not the top panel, so it is destroyed at once and the task finishes
			// synchronously without a coroutine.
			UnityEngine.Object.DestroyImmediate(prefab);
			isFinish = true;
		}
	}
}
