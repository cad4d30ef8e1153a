/*
 * Respawns a kart on the track with a blinking ghost look. Start raises shieldStatus, swaps each
 * car-layer renderer to the alpha-blend material while keeping its texture, places the kart on the
 * path facing along it and disables the controller. Update blinks for one second and then destroys
 * the component, and OnDestroy undoes these changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalledex
{
	public class ResetEffect : MonoBehaviour
	{
		float totalTime = 1.0f;
		KartRole kartRole;
		float passedTime;
		float step;
		List<Renderer> renderList = new List<Renderer>();
		List<Material> materialList = new List<Material>();

		void Start()
		{
			kartRole = GetComponent<KartRole>();
			kartRole.shieldStatus++;

			materialList.Clear();
			renderList.Clear();

			MeshRenderer[] meshR = kartRole.GetComponentsInChildren<MeshRenderer>();
			SkinnedMeshRenderer[] skinnedR = kartRole.GetComponentsInChildren<SkinnedMeshRenderer>();

            for (int i = 0; i < meshR.Length; i++)
            {
                var gameObj = meshR[i].gameObject;
                if (gameObj.layer!=Layer.CarVisual&&gameObj.layer!=Layer.Car)
                    continue;
                
                renderList.Add(meshR[i]);
            }
			for (int i = 0; i < skinnedR.Length; i++)
			{
                var gameObj = skinnedR[i].gameObject;
                if (gameObj.layer != Layer.CarVisual && gameObj.layer != Layer.Car)
                    continue;

                renderList.Add(skinnedR[i]);
			}

			Material mat = Singleton<GameAssetMgr>.Instance.gameConfig.carAlphaBlend;

			// materialList is filled in the same order as renderList; OnDestroy relies on that
			// order to put each original shared material back.
			for (int i = 0; i < renderList.Count; i++)
			{
				materialList.Add(renderList[i].sharedMaterial);
				renderList[i].material = mat;
				renderList[i].material.mainTexture = materialList[i].mainTexture;
			}

			Vector3 pos = Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(kartRole.racingDistance);
			Vector3 front = Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(kartRole.racingDistance + 5);
			Vector3 forward;
			forward = (front - pos).normalized;

            // If the path point is 100 or more units away, the kart keeps its own position but
            // still faces along the path.
            if ((transform.position - pos).magnitude >= 100)
                pos = transform.position;
			transform.position = pos;
			transform.Translate(0, 0.5f, 0);
			transform.forward = forward;
			
			kartRole.carController.Motor.SyncTransformFromKart();
			kartRole.carController.Enable = false;
		}

		void Update()
		{
			passedTime += Time.deltaTime;

			if(passedTime >= totalTime)
			{
				Destroy(this);
				return;
			}

			step += Time.deltaTime * 15;
			// step grows 15 per second, so alpha pulses between 0 and 0.8 about every 0.21 s
			// (π/15), roughly five blinks in the second.
			float alpha = Mathf.Abs(Mathf.Sin(step)) * 0.8f;
			Color colour = new Color(1.0f, 1.0f, 1.0f, alpha);

			for (int i = 0; i < renderList.Count; i++)
			{
				renderList[i].material.color = colour;
			}
		}

		void OnDestroy()
		{
			kartRole.shieldStatus--;
			kartRole.carController.Enable = true;

			for (int i = 0; i < renderList.Count; i++)
			{
				renderList[i].sharedMaterial = materialList[i];
			}
		}
	}
}
