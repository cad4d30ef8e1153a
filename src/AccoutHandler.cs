/*
 * Hooks the account plugin's creation and method events when enabled and keeps its object across
 * scene loads. The creation result goes into OnCreateResult, which GameStart polls before
 * starting. On success, the "control" entries of the JSON "param" extra become string switches for
 * SwitchDefine. A failed ShowExitMenu quits the app, and the game is saved on quit and on pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Jalledex;

namespace Jalledex
{
	public class AccoutHandler : MonoBehaviour
	{
		/// <summary>
		/// Set for failed results too, so a failure still ends GameStart's wait.
		/// </summary>
		public static AccoutPlugin.Result OnCreateResult;
		private bool isStart;
		private void OnEnable()
		{
			BuglyAgent.EnableExceptionHandler();
			DontDestroyOnLoad (gameObject);
			Account.plugin.OnCreate += (r) => {
				OnCreateResult = r;
				if(!r.success)
					return;
				Dictionary<string,string> ext = new Dictionary<string, string>();
				try
				{
					string param = string.Empty;
					if(r.ext!=null)
						r.ext.TryGetValue("param",out param);
					if(!string.IsNullOrEmpty(param))
					{
						// A null or undecodable JSON value throws here; the catch logs it and
						// SwitchDefine is then not called.
						Hashtable json = MiniJson.JsonDecode(param) as Hashtable;
						Hashtable control = json["control"] as Hashtable;
						if(control!=null)
						{
							foreach(DictionaryEntry kv in control)
								ext[kv.Key.ToString()] = kv.Value.ToString();
						}
					}
					SwitchDefine.OnRecvSwitch(ext);
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			};
			Account.plugin.OnMethod += (string m,AccoutPlugin.Result r) => {
				if("ShowExitMenu".Equals(m))
				{
					if(r.success)
					{
					}
					else
						Application.Quit();
				}
				else if("HideExitMenu".Equals(m))
				{
				}
			};
		}
		private void Start()
		{
			isStart = true;
		}
		private void OnApplicationQuit()
		{
			Account.SaveGame();
		}
		void OnApplicationPause(bool pause)
		{
			if(!isStart)
				return;
			if(pause)
			{
				Account.SaveGame();
			}
			else
			{
				Account.plugin.CallMethod("OnPauseGame",null);
			}
		}
	}
}
