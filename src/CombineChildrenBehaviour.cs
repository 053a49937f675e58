using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildrenBehaviour : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
		//A matrix is made that represents the transform so the meshes can be transferred to the world space
		Matrix4x4 worldToLocalMatrix = this.transform.worldToLocalMatrix;
 
		//Key the material, value the corrosponding combines
		Dictionary<string, List<CombineInstance>> combines =  new Dictionary<string, List<CombineInstance>>();
		Dictionary<string, Material> meshMaterials =  new Dictionary<string, Material>();
		
		//For every renderer
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		// The first pass only collects the distinct materials, keyed by name. Two different
		// materials with the same name share one group.
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			MeshRenderer meshRenderer = meshRenderers[i];
			
			//for every material, add a submesh with that material
			Material[] materials = meshRenderer.sharedMaterials;
			for (int m = 0; m < materials.Length; m++) {
				Material material = materials[m];
				if (material != null && !combines.ContainsKey(material.name)) {
					combines.Add(material.name, new List<CombineInstance>());
					meshMaterials.Add(material.name, material);
				}
			}
		}
		
		//Foreach mesh filter
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		// This pass also finds this object's own MeshFilter if it has one, so that mesh is folded
		// in as well.
		foreach (MeshFilter meshFilter in meshFilters)
		{
			Renderer renderer1 = meshFilter.GetComponent<Renderer>();
			
			//Skip if renderer or mesh is null
			if (meshFilter.sharedMesh == null || renderer1.sharedMaterial == null) {
				continue;
			}

				//Create a new Combine Instnce
				CombineInstance combineInstance = new CombineInstance {
						mesh = meshFilter.sharedMesh,
						transform = worldToLocalMatrix * meshFilter.transform.localToWorldMatrix
				};

				//Add each submesh to its material's list
				Material[] rendererMaterials = renderer1.sharedMaterials;
				for (int s = 0; s < meshFilter.sharedMesh.subMeshCount && s < rendererMaterials.Length; s++) {
					if (rendererMaterials[s] != null) {
						combineInstance.subMeshIndex = s;
						combines[rendererMaterials[s].name].Add(combineInstance);
					}
				}

				// The child renderer is removed so the original does not draw on top of the merged
				// copy; this object's own renderer stays to draw it.
				if (renderer1.gameObject != gameObject) {
					GameObject.Destroy(renderer1);
				}
		}
		
		//For every material create Combine objects
		// Each material's meshes make one submesh, and the mesh holds the submeshes made so far.
		List<CombineInstance> materialCombines = new List<CombineInstance>();
		List<Material> combinedMaterials = new List<Material>();
		foreach (Material material in meshMaterials.Values) {
			
			//Get the meshFilter and if null create one
			MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
			if (meshFilter == null) {
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
			
			// This is always true after the AddComponent above.
			if (meshFilter != null) {
				//Combines all the meshes for the material
				Mesh materialMesh = new Mesh();
				materialMesh.CombineMeshes(combines[material.name].ToArray(), true, true);
				materialCombines.Add(new CombineInstance { mesh = materialMesh, transform = Matrix4x4.identity });
				combinedMaterials.Add(material);
				meshFilter.mesh.CombineMeshes(materialCombines.ToArray(), false, false);
				
				//Creates the mesh render if not already made, with a material for each submesh
				if (gameObject.GetComponent<MeshRenderer>() == null) {
					gameObject.AddComponent<MeshRenderer>();	
				}
				gameObject.GetComponent<MeshRenderer>().sharedMaterials = combinedMaterials.ToArray();
				
				// A new collider is added for each material, so several convex triggers can stack
				// up on this object.
				MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
				meshCollider.sharedMesh = meshFilter.mesh;
				meshCollider.convex = true;
				meshCollider.isTrigger = true;
			}
		}
	}
}
