using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// Pools GameObjects: a returned instance is deactivated, and is activated again at its new
	/// pose when reused. Components added at runtime stay on it.
	/// </summary>
	public class GameObjectPool : BasePool<GameObjectPool, GameObject> {
		protected override bool IsAlive(GameObject obj) {
			return obj != null;
		}

		protected override GameObject Create(GameObject prefab, bool placed, Vector3 position, Quaternion rotation) {
			GameObject obj = placed ? Object.Instantiate(prefab, position, rotation) : Object.Instantiate(prefab);
			obj.SetActive(true);
			return obj;
		}

		protected override void OnSpawn(GameObject obj, GameObject prefab, bool placed, Vector3 position, Quaternion rotation) {
			if (placed) {
				obj.transform.position = position;
				obj.transform.rotation = rotation;
			} else {
				obj.transform.localPosition = prefab.transform.localPosition;
				obj.transform.localRotation = prefab.transform.localRotation;
			}
			obj.SetActive(true);
		}

		protected override void OnRecycle(GameObject obj) {
			obj.SetActive(false);
		}

		protected override void Release(GameObject obj) {
			Object.Destroy(obj);
		}
	}
}
