/*
 * Merges the meshes under this object into one mesh per material when it wakes. Awake visits each
 * MeshFilter in the hierarchy. It files that filter's mesh and world matrix under the name of its
 * renderer's shared material, then destroys the source object. It then builds a "Combine" child
 * with one child per material name. Each of those has a MeshFilter holding the merged group and a
 * MeshRenderer using that material.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombineMeshes : MonoBehaviour {
	void Awake () {
	    MeshFilter[] meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
        // Groups are keyed by material name. Two distinct materials with the same name fall into
        // one group and are drawn with whichever was seen first.
        Dictionary<string, Material> materialDic = new Dictionary<string, Material>();
        Dictionary<string, List<CombineInstance>> combineInstanceDic = new Dictionary<string, List<CombineInstance>>();
	    for (int i = 0; i < meshFilters.Length; i++)
	    {
	        CombineInstance combine = new CombineInstance();
            combine.mesh = meshFilters[i].mesh;
            // The world matrix bakes each piece's placement into the merged vertices. The new
            // objects start at the world origin, and setting their parent keeps that world pose,
            // so the result lines up only while this root stays where it was at Awake.
            combine.transform = meshFilters[i].transform.localToWorldMatrix;
            MeshRenderer meshRenderer = meshFilters[i].GetComponent<MeshRenderer>();
            Material meshMaterial = meshRenderer.sharedMaterial;
            if (!materialDic.ContainsKey(meshMaterial.name))
            {
                materialDic.Add(meshMaterial.name,meshMaterial);
            }
            if (combineInstanceDic.ContainsKey(meshMaterial.name))
            {
                combineInstanceDic[meshMaterial.name].Add(combine);
            }
            else
            {
                List<CombineInstance> combinelist = new List<CombineInstance>();
                combinelist.Add(combine);
                combineInstanceDic[meshMaterial.name] = combinelist;
            }
	        // Destroy is deferred to the end of the frame, and the merge below runs in this same
	        // Awake.
	        Destroy(meshFilters[i].gameObject);
	    }

	    GameObject combineGo = new GameObject("Combine");
        combineGo.transform.parent = transform;
        foreach (var item in materialDic)
        {
            GameObject tempGo = new GameObject(item.Key);
            tempGo.transform.parent = combineGo.transform;
            MeshFilter filter = tempGo.AddComponent<MeshFilter>();
            filter.mesh = new Mesh();
            // Merging submeshes gives a single submesh to match the one material, and using
            // matrices applies each stored world matrix.
            filter.mesh.CombineMeshes(combineInstanceDic[item.Key].ToArray(), true, true);
            MeshRenderer renderer = tempGo.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = item.Value;
            renderer.receiveShadows = false;
            renderer.receiveShadows = true;
        }
	}
}
