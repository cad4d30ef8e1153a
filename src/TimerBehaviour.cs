using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// A behaviour whose bool OnTimerUpdate(float) and bool OnTimerFixedUpdate(float), declared
	/// by a subclass with any access, are found by name and called by timers: the first with the
	/// scaled frame time every frame, the second with the fixed step every physics step. Only the
	/// most derived declaration runs. A callback that returns false is not called again until the
	/// behaviour is enabled again. Timers start in OnEnable and stop in OnDisable and OnDestroy;
	/// a behaviour that is disabled or destroyed without them is skipped.
	/// </summary>
	public class TimerBehaviour : MonoBehaviour {
		private static Dictionary<System.Type, MethodInfo[]> timerMethods = new Dictionary<System.Type, MethodInfo[]>();

		private Timer updateTimer;
		private Timer fixedUpdateTimer;

		/// <summary>
		/// The global frame timer; its deltaTime is the scaled time of the current frame.
		/// </summary>
		public Timer RootTimer {
			get { return Timer.Root; }
		}

		/// <summary>
		/// This behaviour's frame timer; PassedTime counts from the last enable.
		/// </summary>
		public Timer UpdateTimer {
			get {
				if (updateTimer == null) {
					CreateTimers();
				}
				return updateTimer;
			}
		}

		protected virtual void Awake() {
		}

		protected virtual void Start() {
		}

		protected virtual void OnEnable() {
			if (updateTimer == null) {
				CreateTimers();
			}

			updateTimer.Start();
			if (fixedUpdateTimer != null) {
				fixedUpdateTimer.Start();
			}
		}

		protected virtual void OnDisable() {
			StopTimers();
		}

		protected virtual void OnDestroy() {
			StopTimers();
		}

		void StopTimers() {
			if (updateTimer != null) {
				updateTimer.Stop();
			}

			if (fixedUpdateTimer != null) {
				fixedUpdateTimer.Stop();
			}
		}

		void CreateTimers() {
			MethodInfo[] methods = GetTimerMethods(GetType());
			TimerPriorityAttribute attribute = System.Attribute.GetCustomAttribute(GetType(), typeof(TimerPriorityAttribute), true) as TimerPriorityAttribute;
			int priority = attribute != null ? attribute.Priority : 0;

			updateTimer = new Timer(CreateTick(methods[0]), TimerUpdateMode.GameSpeed);
			updateTimer.Priority = priority;
			if (methods[1] != null) {
				fixedUpdateTimer = new Timer(CreateTick(methods[1]), TimerUpdateMode.FixedUpdate);
				fixedUpdateTimer.Priority = priority;
			}
		}

		/// <summary>
		/// Without a callback the timer only counts time. A destroyed behaviour stops its timer; a
		/// disabled one is skipped.
		/// </summary>
		System.Func<float, bool> CreateTick(MethodInfo method) {
			System.Func<float, bool> callback = null;
			if (method != null) {
				callback = (System.Func<float, bool>)System.Delegate.CreateDelegate(typeof(System.Func<float, bool>), this, method);
			}

			return delta => {
				if (this == null) {
					return false;
				}

				if (callback == null || !isActiveAndEnabled) {
					return true;
				}

				return callback(delta);
			};
		}

		/// <summary>
		/// The most derived OnTimerUpdate and OnTimerFixedUpdate of the type, or null.
		/// </summary>
		static MethodInfo[] GetTimerMethods(System.Type type) {
			MethodInfo[] methods;
			if (timerMethods.TryGetValue(type, out methods)) {
				return methods;
			}

			methods = new MethodInfo[] { FindMethod(type, "OnTimerUpdate"), FindMethod(type, "OnTimerFixedUpdate") };
			timerMethods[type] = methods;
			return methods;
		}

		static MethodInfo FindMethod(System.Type type, string name) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (System.Type t = type; t != null && t != typeof(TimerBehaviour); t = t.BaseType) {
				MethodInfo method = t.GetMethod(name, flags, null, new System.Type[] { typeof(float) }, null);
				if (method != null && method.ReturnType == typeof(bool)) {
					return method;
				}
			}
			return null;
		}
	}
}
