// Engine stand-in: UnityEngine.Input. Keys, axes, the mouse and touches are set by the host
// (PlayerHost); a key press or release shows in GetKeyDown / GetKeyUp during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> s_Queued = new List<KeyValuePair<KeyCode, bool>>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static Vector3 s_MousePosition;
		internal static Vector3 s_Acceleration;

		internal static void QueueKey(KeyCode key, bool down)
		{
			s_Queued.Add(new KeyValuePair<KeyCode, bool>(key, down));
		}

		internal static void SetAxis(string axis, float value)
		{
			s_Axes[axis] = Mathf.Clamp(value, -1f, 1f);
		}

		// Applies the queued presses and releases: one change per key per frame, the rest wait.
		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			HashSet<KeyCode> changed = new HashSet<KeyCode>();
			for (int i = 0; i < s_Queued.Count; i++)
			{
				KeyCode key = s_Queued[i].Key;
				if (changed.Contains(key)) continue;
				bool down = s_Queued[i].Value;
				s_Queued.RemoveAt(i);
				i--;
				changed.Add(key);
				if (down && s_Held.Add(key)) s_Down.Add(key);
				else if (!down && s_Held.Remove(key)) s_Up.Add(key);
			}
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_Queued.Clear();
			s_Axes.Clear();
			s_Touches.Clear();
			s_MousePosition = Vector3.zero;
			s_Acceleration = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float v;
			if (s_Axes.TryGetValue(axisName, out v) && v != 0f) return v;
			// Keys give -1, 0 or 1 at once here, like GetAxisRaw, whereas Unity's GetAxis eases
			// keyboard input in and out over several frames.
			if (axisName == "Horizontal")
				return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
			if (axisName == "Vertical")
				return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
			// An unknown axis name gives 0 here, whereas Unity throws for an axis that is not set
			// up in the Input Manager.
			return 0f;
		}

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector3 acceleration { get { return s_Acceleration; } }

		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// This Touch has only position and phase, whereas Unity's also carries fingerId, deltaPosition
	/// and tapCount.
	/// </summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}
}
