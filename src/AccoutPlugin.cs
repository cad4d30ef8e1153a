using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// The channel SDK: login, payment, analytics and the channel's own menus. It lives on its own
	/// object, kept across scenes. Answers come back through OnCreate (once the SDK is up),
	/// OnMethod (the reply to CallMethod) and OnPay (the reply to Pay).
	/// </summary>
	public abstract class AccoutPlugin : MonoBehaviour
	{
		public class Result
		{
			public bool success;
			/// <summary>
			/// The player cancelled; nothing needs to be shown.
			/// </summary>
			public bool isCancel;
			/// <summary>
			/// Text for the player when the call failed.
			/// </summary>
			public string tip;
			public Dictionary<string, string> ext;
		}

		public delegate void CallbackHandler(Result result);
		public delegate void MethodHandler(string method, Result result);

		public event CallbackHandler OnCreate;
		public event MethodHandler OnMethod;
		/// <summary>
		/// The one listener of payment answers; a screen that pays sets it (and puts back the one
		/// before when it closes).
		/// </summary>
		public CallbackHandler OnPay;

		protected bool exitActionEnabled = true;

		public static T Create<T>() where T : AccoutPlugin
		{
			GameObject go = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(go);
			return go.AddComponent<T>();
		}

		protected void NotifyCreate(Result result)
		{
			if (OnCreate != null)
				OnCreate(result);
		}

		protected void NotifyMethod(string method, Result result)
		{
			if (OnMethod != null)
				OnMethod(method, result);
		}

		protected void NotifyPay(Result result)
		{
			if (OnPay != null)
				OnPay(result);
		}

		public abstract void Pay(PayInfo info);

		/// <summary>
		/// Asks the SDK to do something ("CDKey", "moreGame", "OnExit", "OnPauseGame"...); a reply,
		/// if any, comes through OnMethod.
		/// </summary>
		public abstract void CallMethod(string method, Dictionary<string, string> args = null);

		public abstract void LogEvent(string eventId, Dictionary<string, string> args = null);

		public abstract void LogValue(string key, int value);

		public virtual void LogLevelStart(int levelId)
		{
			LogEvent("LevelStart_" + levelId);
		}

		public virtual void LogLevelFinish(bool win, int levelId)
		{
			LogEvent((win ? "LevelWin_" : "LevelFail_") + levelId);
		}

		/// <summary>
		/// Whether the back key may bring up the channel's exit menu.
		/// </summary>
		public virtual void EnableExitAction(bool enable)
		{
			exitActionEnabled = enable;
		}

		/// <summary>
		/// True when the channel shows its own exit menu, so the game must not show one.
		/// </summary>
		public abstract bool HasExitAction();

		public abstract int GetChannelId();

		public abstract int GetFamilyId();
	}
}
