/*
 * Editor-created asset that keeps a list of connection types in one place.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewConnectionTypesDB", menuName = "DORRATEC/Connection Types Database", order = 1)]
public class ConnectionTypesDB : ScriptableObject
{
    public List<ConnectionTypeSO> connectionTypes;
}
