/*
 * Collects material metadata entries for a game object, appended one at a time and emptied in one
 * call; MaterialData pairs a Material with the metadata that describes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC.AssetProcessor
{
	public class ObjectMaterialInfo : MonoBehaviour
	{
		public List<MaterialMetadata> materialsMetadata = new List<MaterialMetadata>();

		public void AddMaterialMetaData(MaterialMetadata materialMetadata)
		{
			materialsMetadata.Add(materialMetadata);
		}

		public void ClearMaterialData()
		{
			materialsMetadata.Clear();
		}
	}

	[Serializable]
	public class MaterialData
	{
		public MaterialMetadata materialMetadata;
		public Material material;

		public MaterialData(Material mat, MaterialMetadata meta)
		{
			material = mat;
			materialMetadata = meta;
		}
	}
}
