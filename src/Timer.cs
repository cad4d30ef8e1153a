using System.Collections.Generic;

namespace Jalledex {
	/// <summary>
	/// A callback run by the engine every Duration seconds (0: every update) while it returns
	/// true. Started timers hang under the root timer of their mode, which the engine's
	/// MainBehaviour ticks, in order of priority.
	/// </summary>
	public class Timer {
		private static Timer root;
		private static Timer fixedRoot;

		private System.Func<float, bool> tick;
		private TimerUpdateMode mode;
		private List<Timer> children;
		private float waited;

		/// <summary>
		/// Seconds between two calls; 0 calls on every update.
		/// </summary>
		public float Duration { get; set; }

		/// <summary>
		/// A higher priority runs earlier among the timers of one root.
		/// </summary>
		public int Priority { get; set; }

		/// <summary>
		/// The time of the last update this timer received.
		/// </summary>
		public float deltaTime { get; private set; }

		/// <summary>
		/// Time counted since Start.
		/// </summary>
		public float PassedTime { get; private set; }

		public bool IsRunning { get; private set; }

		/// <summary>
		/// The per-frame timer with scaled time, root of every GameSpeed timer.
		/// </summary>
		public static Timer Root {
			get {
				if (root == null) {
					root = new Timer(null, TimerUpdateMode.GameSpeed);
					root.IsRunning = true;
				}
				return root;
			}
		}

		/// <summary>
		/// The physics-step timer, root of every FixedUpdate timer.
		/// </summary>
		public static Timer FixedRoot {
			get {
				if (fixedRoot == null) {
					fixedRoot = new Timer(null, TimerUpdateMode.FixedUpdate);
					fixedRoot.IsRunning = true;
				}
				return fixedRoot;
			}
		}

		/// <summary>
		/// tick receives the time since its last call and returns false to stop.
		/// </summary>
		public Timer(System.Func<float, bool> tick, TimerUpdateMode mode) {
			this.tick = tick;
			this.mode = mode;
		}

		/// <summary>
		/// (Re)starts the timer from 0 under its root, and makes sure the engine that ticks it
		/// exists.
		/// </summary>
		public void Start() {
			PassedTime = 0;
			deltaTime = 0;
			waited = 0;
			IsRunning = true;
			Timer parent = mode == TimerUpdateMode.FixedUpdate ? FixedRoot : Root;
			parent.Insert(this);
			_ = Singleton<Engine>.Instance.GameObject;
		}

		public void Stop() {
			IsRunning = false;
		}

		void Insert(Timer timer) {
			if (children == null) {
				children = new List<Timer>();
			}

			children.Remove(timer);
			int index = children.Count;
			while (index > 0 && children[index - 1].Priority < timer.Priority) {
				index--;
			}
			children.Insert(index, timer);
		}

		/// <summary>
		/// Advances this timer and then, in order, the timers under it. Timers stopped or started
		/// during the update are taken off or run from the next update.
		/// </summary>
		internal void Update(float delta) {
			deltaTime = delta;
			PassedTime += delta;

			if (tick != null) {
				waited += delta;
				if (waited >= Duration) {
					float elapsed = waited;
					waited = 0;
					if (!tick(elapsed)) {
						IsRunning = false;
					}
				}
			}

			if (children == null || children.Count == 0) {
				return;
			}

			Timer[] current = children.ToArray();
			for (int i = 0; i < current.Length; i++) {
				if (current[i].IsRunning) {
					current[i].Update(delta);
				}
			}

			children.RemoveAll(t => !t.IsRunning);
		}
	}
}
