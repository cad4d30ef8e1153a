using UnityEngine;

namespace Jalledex.EffectFadeOut
{
	/// <summary>
	/// Ends an effect instance for AutoDestroyEffect. The effect's particle systems play out, looping
	/// ones stopped; with a fadeTime they all stop emitting at once and the renderers' material
	/// colours fade out over fadeTime. Update tells whether the effect still shows. Finalisation puts the colours back, so
	/// a pooled effect comes back as it was.
	/// </summary>
	public class EffectFadeOutMgr
	{
		private ParticleSystem[] particles;
		private Renderer[] renderers;
		private Color[] colors;
		private float fadeTime;
		private float passedTime;

		public void Initialization(GameObject go, float fadeTime)
		{
			this.fadeTime = fadeTime;
			passedTime = 0f;
			particles = go.GetComponentsInChildren<ParticleSystem>();
			renderers = fadeTime > 0f ? go.GetComponentsInChildren<Renderer>() : new Renderer[0];
			colors = new Color[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i].sharedMaterial == null)
				{
					// Nothing to fade.
					renderers[i] = null;
					continue;
				}
				colors[i] = renderers[i].material.color;
			}
			// Looping systems would never end on their own; with a fade every system stops emitting.
			for (int i = 0; i < particles.Length; i++)
			{
				if (fadeTime > 0f || particles[i].main.loop)
				{
					particles[i].Stop(false);
				}
			}
		}

		/// <summary>
		/// Called once a frame; false once the fade is over and no particle is left.
		/// </summary>
		public bool Update()
		{
			passedTime += Time.deltaTime;
			bool showing = passedTime < fadeTime;
			float alpha = fadeTime > 0f ? Mathf.Clamp01(1f - passedTime / fadeTime) : 0f;
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i] != null)
				{
					Color c = colors[i];
					c.a *= alpha;
					renderers[i].material.color = c;
				}
			}
			for (int i = 0; i < particles.Length; i++)
			{
				if (particles[i] != null && particles[i].IsAlive())
				{
					showing = true;
				}
			}
			return showing;
		}

		public void Finalisation(GameObject go)
		{
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i] != null)
				{
					renderers[i].material.color = colors[i];
				}
			}
		}
	}
}
