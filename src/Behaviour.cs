using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// The project's base behaviour. It declares no messages, so each subclass keeps its own
	/// Start, Update, OnEnable and OnDisable.
	/// </summary>
	public class Behaviour : MonoBehaviour {
	}
}
