/*
 * Editor-created asset that keeps a list of mount definitions in one place.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewMountDefinitionsDB", menuName = "DORRATEC/Mount Definitions Database", order = 1)]
public class MountDefinitionsDB : ScriptableObject
{
	public List<MountDefinition> mountDefinitions;
}
