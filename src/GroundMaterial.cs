/*
 * Per-surface settings keyed by PhysicMaterial, with a singleton manager that looks them up.
 */
using UnityEngine;
using System;

namespace Jalledex
{
	[Serializable] [DisallowMultipleComponent]
	public class GroundMaterial
	{
		public PhysicMaterial physicMaterial = null;
		public AudioClip moveAudio = null;
		public GameObject effectPrefab = null;
		public float deceleration = 0.4f;
	}

	public class GroundMaterialManager : MonoSingleton<GroundMaterialManager>
	{
		public GroundMaterial[] groundMaterials = new GroundMaterial[0];

		public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
		{
			// Linear scan by reference equality: the first entry with that material wins, and null
			// comes back when none matches or the array is empty.
			for (int i = 0, length = groundMaterials.Length; i < length; i ++)
			{
				if (groundMaterials[i].physicMaterial == physicMaterial)
					return groundMaterials[i];
			}
			return null;
		}
	}
}
