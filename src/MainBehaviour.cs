using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// The behaviour on the engine's persistent object: it runs the engine's coroutines and ticks
	/// the root timers.
	/// </summary>
	public class MainBehaviour : MonoBehaviour {
		void Update() {
			Timer.Root.Update(Time.deltaTime);
		}

		void FixedUpdate() {
			Timer.FixedRoot.Update(Time.fixedDeltaTime);
		}
	}
}
