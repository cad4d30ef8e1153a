/*
 * Each outgoing call serializes its arguments as a JSON object of strings and passes it, with a
 * method name, through one extern call. The string returned is read only by the exit-action,
 * channel and family queries. Replies arrive later as JSON text on the three OnNative handlers.
 * Each handler turns that text into a Result through ReadResult and passes it to the matching
 * Notify method of the base class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Jalledex
{
	/// <summary>
	/// The plugin of a device build: calls go to the channel SDK through the native bridge, and
	/// the SDK answers by sending OnNativeCreate, OnNativeMethod or OnNativePay to this object
	/// with a JSON result {"method", "success", "isCancel", "tip", "ext"}. Only made on a device.
	/// </summary>
	public class NativeAccountPlugin : AccoutPlugin
	{
		[DllImport("__Internal")]
		static extern string AccoutPlugin_Call(string method, string json);

		string Call(string method, Dictionary<string, string> args)
		{
			// A null argument map is serialized as an empty map, not as null.
			return AccoutPlugin_Call(method, JsonSerializer.Serialize(args ?? new Dictionary<string, string>()));
		}

		public override void Pay(PayInfo info)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			// Invariant culture keeps the decimal separator a dot on any device locale, so 6.5 is
			// never sent as "6,5".
			args["price"] = info.ProductPrice.ToString(CultureInfo.InvariantCulture);
			args["name"] = info.ProductName;
			args["count"] = info.ProductCount.ToString();
			args["productId"] = info.ProductId;
			Call("Pay", args);
		}

		public override void CallMethod(string method, Dictionary<string, string> args = null)
		{
			Call(method, args);
		}

		public override void LogEvent(string eventId, Dictionary<string, string> args = null)
		{
			// Copies the caller's map so adding eventId leaves it unchanged; an "eventId" already
			// in args is overwritten.
			Dictionary<string, string> all = args == null ? new Dictionary<string, string>() : new Dictionary<string, string>(args);
			all["eventId"] = eventId;
			Call("LogEvent", all);
		}

		public override void LogValue(string key, int value)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			args["key"] = key;
			args["value"] = value.ToString();
			Call("LogValue", args);
		}

		public override void EnableExitAction(bool enable)
		{
			base.EnableExitAction(enable);
			Dictionary<string, string> args = new Dictionary<string, string>();
			args["enable"] = enable ? "1" : "0";
			Call("EnableExitAction", args);
		}

		public override bool HasExitAction()
		{
			return Call("HasExitAction", null) == "1";
		}

		public override int GetChannelId()
		{
			int id;
			// An answer that is null or not an integer leaves id at 0.
			int.TryParse(Call("GetChannelId", null), out id);
			return id;
		}

		public override int GetFamilyId()
		{
			int id;
			int.TryParse(Call("GetFamilyId", null), out id);
			return id;
		}

		void OnNativeCreate(string json)
		{
			NotifyCreate(ReadResult(json));
		}

		void OnNativeMethod(string json)
		{
			Hashtable table = MiniJson.JsonDecode(json) as Hashtable;
			// An undecodable text or a missing "method" gives an empty method name.
			string method = table != null && table["method"] != null ? table["method"].ToString() : string.Empty;
			NotifyMethod(method, ReadResult(json));
		}

		void OnNativePay(string json)
		{
			NotifyPay(ReadResult(json));
		}

		static Result ReadResult(string json)
		{
			Result result = new Result();
			result.ext = new Dictionary<string, string>();
			Hashtable table = MiniJson.JsonDecode(json) as Hashtable;
			// Text that is not a JSON object becomes the tip as it is, and success and isCancel
			// are not set.
			if (table == null)
			{
				result.tip = json;
				return result;
			}
			// Only a JSON boolean true counts, so "true" or 1 reads as false.
			result.success = table["success"] is bool && (bool)table["success"];
			result.isCancel = table["isCancel"] is bool && (bool)table["isCancel"];
			result.tip = table["tip"] == null ? string.Empty : table["tip"].ToString();
			Hashtable ext = table["ext"] as Hashtable;
			if (ext != null)
			{
				foreach (DictionaryEntry entry in ext)
				{
					// Null values become empty strings, so ext never holds null.
					result.ext[entry.Key.ToString()] = entry.Value == null ? string.Empty : entry.Value.ToString();
				}
			}
			return result;
		}
	}
}
