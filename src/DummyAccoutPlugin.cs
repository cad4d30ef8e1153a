using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// The plugin of a desktop build, where there is no channel SDK: it reports itself created on
	/// its first frame (so the listeners added when it was made hear it), logs events, answers
	/// every payment unpaid and refuses every gift code.
	/// </summary>
	public class DummyAccoutPlugin : AccoutPlugin
	{
		const string PayUnavailableTip = "Payment is not available in this version.";
		const string CDKeyRefusedTip = "This gift code is not valid.";

		IEnumerator Start()
		{
			yield return null;
			Result result = new Result();
			result.success = true;
			result.ext = new Dictionary<string, string>();
			NotifyCreate(result);
		}

		public override void Pay(PayInfo info)
		{
			Debugger.Log("Pay {0} ({1}) x{2}: {3}", info.ProductName, info.ProductId, info.ProductCount, info.ProductPrice);
			Result result = new Result();
			result.success = false;
			result.tip = PayUnavailableTip;
			NotifyPay(result);
		}

		public override void CallMethod(string method, Dictionary<string, string> args = null)
		{
			Debugger.Log("CallMethod {0}{1}", method, Format(args));
			if (method == "CDKey")
			{
				Result result = new Result();
				result.success = false;
				result.tip = CDKeyRefusedTip;
				result.ext = new Dictionary<string, string>();
				NotifyMethod(method, result);
			}
			else if (method == "OnExit")
			{
				Application.Quit();
			}
		}

		public override void LogEvent(string eventId, Dictionary<string, string> args = null)
		{
			Debugger.Log("LogEvent {0}{1}", eventId, Format(args));
		}

		public override void LogValue(string key, int value)
		{
			Debugger.Log("LogValue {0} {1}", key, value);
		}

		public override bool HasExitAction()
		{
			return false;
		}

		public override int GetChannelId()
		{
			return 0;
		}

		public override int GetFamilyId()
		{
			return 0;
		}

		static string Format(Dictionary<string, string> args)
		{
			if (args == null || args.Count == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder(" {");
			foreach (KeyValuePair<string, string> pair in args)
				sb.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
			return sb.Append(" }").ToString();
		}
	}
}
