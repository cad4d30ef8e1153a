/*
 * Splash screen: once the plugin reports creation it applies the raw extras as switches, waits
 * time seconds, fades the CanvasGroup from opaque to clear over fadeTime and loads sceneName,
 * while exit-menu events pause or resume the game.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jalledex;

namespace Jalledex
{
	public class GameMain : MonoBehaviour
	{
		public CanvasGroup group;
		public float time = 2f;
		public float fadeTime = 1f;
		public string sceneName = "GameStart";
		IEnumerator FadeOutAndLoadScene()
		{
			yield return new WaitForSeconds (time);
			float t = 0f;
			while (t <= fadeTime) {
				t += Time.deltaTime;
				// With fadeTime 1 and a 0.25 s frame, alpha drops to 0.75 after the first step.
				float alpha = 1f - (t / fadeTime);
				group.alpha = alpha;
				yield return null;
			}
			SceneManager.LoadScene (sceneName);
		}
		void Awake()
		{
			Account.plugin.OnCreate += (r) => {
				SwitchDefine.OnRecvSwitch(r.ext);
				StartCoroutine(FadeOutAndLoadScene());
			};
			Account.plugin.OnMethod += (string m,AccoutPlugin.Result r) => {
				if("ShowExitMenu".Equals(m))
				{
					Utility.PauseGame(true);
				}
				else if("HideExitMenu".Equals(m))
				{
					Utility.ResumeGame();
				}
            };
		}
	}
}
