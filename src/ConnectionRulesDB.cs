/*
 * Editor-created asset that keeps a list of connection rules in one place.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewConnectionRulesDB", menuName = "DORRATEC/Connection Rules Database", order = 1)]
public class ConnectionRulesDB : ScriptableObject
{
    public List<ConnectionRule> connectionRules;
}
