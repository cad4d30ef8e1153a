using System.Collections.Generic;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// A pool of instances per prefab, reached through static members. Instantiate reuses a
	/// returned instance of the same prefab when there is one, else makes a new one;
	/// DestroyObject gives an instance back, and destroys an object the pool did not make.
	/// TPool says how instances are made, woken, put to sleep and destroyed.
	/// </summary>
	public abstract class BasePool<TPool, TObj> where TPool : BasePool<TPool, TObj>, new() where TObj : class {
		private static TPool pool;

		private Dictionary<TObj, Stack<TObj>> freeObjects = new Dictionary<TObj, Stack<TObj>>();
		private Dictionary<TObj, TObj> prefabOfObject = new Dictionary<TObj, TObj>();
		private HashSet<TObj> sleeping = new HashSet<TObj>();

		protected static TPool Pool {
			get {
				if (pool == null) {
					pool = new TPool();
				}
				return pool;
			}
		}

		/// <summary>
		/// An instance placed as the prefab is.
		/// </summary>
		public static TObj Instantiate(TObj prefab) {
			return Pool.Spawn(prefab, false, Vector3.zero, Quaternion.identity);
		}

		public static TObj Instantiate(TObj prefab, Vector3 position, Quaternion rotation) {
			return Pool.Spawn(prefab, true, position, rotation);
		}

		public static void DestroyObject(TObj obj) {
			Pool.Recycle(obj);
		}

		TObj Spawn(TObj prefab, bool placed, Vector3 position, Quaternion rotation) {
			if (!IsAlive(prefab)) {
				return null;
			}

			Stack<TObj> free;
			if (freeObjects.TryGetValue(prefab, out free)) {
				while (free.Count > 0) {
					TObj obj = free.Pop();
					sleeping.Remove(obj);
					if (!IsAlive(obj)) {
						prefabOfObject.Remove(obj);
						continue;
					}

					OnSpawn(obj, prefab, placed, position, rotation);
					return obj;
				}
			}

			TObj created = Create(prefab, placed, position, rotation);
			prefabOfObject[created] = prefab;
			return created;
		}

		void Recycle(TObj obj) {
			if (obj == null || !IsAlive(obj)) {
				return;
			}

			TObj prefab;
			if (!prefabOfObject.TryGetValue(obj, out prefab)) {
				Release(obj);
				return;
			}

			if (sleeping.Contains(obj)) {
				return;
			}

			Stack<TObj> free;
			if (!freeObjects.TryGetValue(prefab, out free)) {
				free = new Stack<TObj>();
				freeObjects[prefab] = free;
			}

			OnRecycle(obj);
			sleeping.Add(obj);
			free.Push(obj);
		}

		protected abstract bool IsAlive(TObj obj);

		protected abstract TObj Create(TObj prefab, bool placed, Vector3 position, Quaternion rotation);

		protected abstract void OnSpawn(TObj obj, TObj prefab, bool placed, Vector3 position, Quaternion rotation);

		protected abstract void OnRecycle(TObj obj);

		protected abstract void Release(TObj obj);
	}
}
