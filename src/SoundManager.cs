using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// Plays music on one source and each sound effect on its own pooled object under the engine
	/// object. An effect source can be paused, resumed and stopped here, or given back with
	/// GameObjectPool.DestroyObject; a one-shot effect goes back to the pool by itself when its
	/// clip ends. Disabled music or effects are played muted.
	/// </summary>
	public class SoundManager : Singleton<SoundManager> {
		private GameObject effectTemplate;
		private AudioSource musicSource;
		private bool isMusicEnable = true;
		private bool isEffectEnable = true;
		private List<AudioSource> effects = new List<AudioSource>();
		private Dictionary<AudioSource, int> plays = new Dictionary<AudioSource, int>();
		private int playCount;

		public bool IsMusicEnable {
			get { return isMusicEnable; }
			set {
				isMusicEnable = value;
				if (musicSource != null) {
					musicSource.mute = !value;
				}
			}
		}

		public bool IsEffectEnable {
			get { return isEffectEnable; }
			set {
				isEffectEnable = value;
				effects.RemoveAll(source => source == null);
				foreach (AudioSource source in effects) {
					source.mute = !value;
				}
			}
		}

		/// <summary>
		/// Plays clip as the music, replacing the music playing.
		/// </summary>
		public void PlayMusic(AudioClip clip, bool loop) {
			if (musicSource == null) {
				GameObject music = new GameObject("Music");
				music.transform.SetParent(Singleton<Engine>.Instance.GameObject.transform, false);
				musicSource = music.AddComponent<AudioSource>();
			}

			musicSource.Stop();
			musicSource.clip = clip;
			musicSource.loop = loop;
			musicSource.mute = !isMusicEnable;
			if (clip != null) {
				musicSource.Play();
			}
		}

		/// <summary>
		/// Plays clip on a pooled source and returns it; a null clip gives a silent source, so
		/// callers can still pause, resume and give it back.
		/// </summary>
		public AudioSource PlayEffect(AudioClip clip, bool loop) {
			GameObject obj = GameObjectPool.Instantiate(EffectTemplate);
			obj.transform.SetParent(Singleton<Engine>.Instance.GameObject.transform, false);
			AudioSource source = obj.GetComponent<AudioSource>();
			source.clip = clip;
			source.loop = loop;
			source.mute = !isEffectEnable;
			effects.RemoveAll(s => s == null);
			if (!effects.Contains(source)) {
				effects.Add(source);
			}

			int play = ++playCount;
			plays[source] = play;
			if (clip != null) {
				source.Play();
				if (!loop) {
					Singleton<Engine>.Instance.StartCoroutine(ReturnWhenDone(source, play, clip.length));
				}
			}
			return source;
		}

		public void StopEffect(AudioSource source) {
			if (source == null) {
				return;
			}

			source.Stop();
			plays.Remove(source);
			GameObjectPool.DestroyObject(source.gameObject);
		}

		public void PauseEffect(AudioSource source) {
			if (source != null) {
				source.Pause();
			}
		}

		public void ResumeEffect(AudioSource source) {
			if (source != null) {
				source.UnPause();
			}
		}

		/// <summary>
		/// The inactive source that effect objects are made from.
		/// </summary>
		GameObject EffectTemplate {
			get {
				if (effectTemplate == null) {
					effectTemplate = new GameObject("AudioEffect");
					effectTemplate.SetActive(false);
					effectTemplate.transform.SetParent(Singleton<Engine>.Instance.GameObject.transform, false);
					effectTemplate.AddComponent<AudioSource>();
				}
				return effectTemplate;
			}
		}

		/// <summary>
		/// Gives a one-shot source back after its clip's length in real time, unless it has been
		/// given back or played again meanwhile.
		/// </summary>
		IEnumerator ReturnWhenDone(AudioSource source, int play, float length) {
			float passed = 0;
			while (passed < length) {
				yield return null;
				passed += Time.unscaledDeltaTime;
			}

			int current;
			if (source != null && plays.TryGetValue(source, out current) && current == play) {
				StopEffect(source);
			}
		}
	}
}
