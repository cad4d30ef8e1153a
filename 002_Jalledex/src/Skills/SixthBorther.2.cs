using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex.Skills
{
	// shield skill
	public class SixthBorther : Skill 
	{
		private GameObject effectPrefab;

		private static GameObject roundPrefab;

		private GameObject effectObject;

		private int oldLayer;

		private GoldMagnetEffect goldMagnetEffect;

		private List<Renderer> renderList = new List<Renderer> ();

		private List<Material> shaderList = new List<Material> ();

		public static readonly Color alphaBlend = new Color(1, 1, 1, 0.35f);

		public override IEnumerator LoadResource()
		{
			LoadOperation effectOperation = AssetManager.LoadResourceAsync("Skill/Liuwa/Liuwa_touming.preab");
			yield return Scene.Instance.StartCoroutine(effectOperation);

			LoadOperation roundOperation = AssetManager.LoadResourceAsync("Skill/Liuwa/liuwaguangqiuhudun.preab");
			yield return Scene.Instance.StartCoroutine (roundOperation);

			effectPrefab = effectOperation.Asset as GameObject;

			roundPrefab = roundOperation.Asset as GameObject;
		}

		public override void Begin ()
		{
			base.Begin ();

			// shieldStatus is a counter. This increment pairs with the decrement in End, on top of
			// the one made by Skill.Execute.
			kartRole.shieldStatus += 1;

			goldMagnetEffect = Utility.CreateGoldMagnetEffect(this.kartRole);

			// The physics layer is saved so End can put it back. It stays on layer 16 while the
			// skill runs.
			oldLayer = kartRole.carController.Motor.PhysicsGameObject.layer;
			kartRole.carController.Motor.PhysicsGameObject.layer = 16;

			// shaderList[i] must pair with renderList[i]. Both are cleared so a second cast
			// doesn't restore stale materials.
			shaderList.Clear ();
			renderList.Clear ();

			var meshRenders = kartRole.GetComponentsInChildren<MeshRenderer>();
			var skinnedMeshRenders = kartRole.GetComponentsInChildren<SkinnedMeshRenderer>();

			renderList.AddRange (meshRenders);
			renderList.AddRange (skinnedMeshRenders);

			var mat = Singleton<GameAssetMgr>.Instance.gameConfig.carAlphaBlend;
			for (int i = 0; i < renderList.Count; i++)
			{
				// The original shared material is saved before it is replaced. Reading .material
				// afterwards gives a per-renderer copy, so the texture and colour changes leave
				// carAlphaBlend itself untouched.
				shaderList.Add(renderList[i].sharedMaterial);

				renderList[i].material = mat;
				renderList [i].material.mainTexture = shaderList [i].mainTexture;
				renderList [i].material.color = SixthBorther.alphaBlend;
			}

			effectObject = GameObjectPool.Instantiate(effectPrefab, Vector3.zero, Quaternion.identity);

			effectObject.transform.SetParent (kartRole.transform, false);

			CreateVertigoTrigger (roundPrefab);
		}

		public override void End ()
		{
			base.End ();

			kartRole.shieldStatus -= 1;

			kartRole.carController.Motor.PhysicsGameObject.layer = oldLayer;

			for (int i = 0; i < renderList.Count; i++)
			{
				// Putting the saved shared materials back drops the translucent copies.
				renderList[i].sharedMaterial = shaderList[i];
			}

			goldMagnetEffect.Finished();

			// The effect object is handed to AutoDestroyEffect instead of being destroyed
			// immediately.
			effectObject.AddComponent<AutoDestroyEffect>();
		}
	}
}
