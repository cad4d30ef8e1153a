// Plugin stand-in: DOTween Pro's DOTweenAnimation (namespace DG.Tweening), the component whose tween is set up in
// the editor. It keeps the tween's timing (delay, duration, loops; -1 loops forever) and runs it on the engine's
// frames in scaled time; DOPlay starts or resumes it, DOPause pauses it.
using UnityEngine;

namespace DG.Tweening
{
	public class DOTweenAnimation : MonoBehaviour
	{
		public float delay;
		public float duration = 1f;
		public int loops = 1;
		public bool autoPlay = true;

		bool playing;
		bool complete;
		float elapsed;

		void Start()
		{
			if (autoPlay)
				DOPlay();
		}

		void Update()
		{
			if (!playing)
				return;
			elapsed += Time.deltaTime;
			if (loops >= 0 && elapsed >= delay + duration * Mathf.Max(loops, 1))
			{
				playing = false;
				complete = true;
			}
		}

		public void DOPlay()
		{
			if (!complete)
				playing = true;
		}

		public void DOPause()
		{
			playing = false;
		}
	}
}
