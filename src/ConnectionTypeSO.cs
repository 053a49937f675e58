/*
 * Editor-created asset naming a connection type, the placeholder object name tied to it, and the
 * product categories it accepts as children.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewConnectionType", menuName = "DORRATEC/Connection Type", order = 1)]
public class ConnectionTypeSO : ScriptableObject
{
    public string connectionTypeName;
    public string objectPlaceholderName;
    public List<ProductCategory> ChildProductCategories;

    //Coupling: External (Type specific)
    public override bool Equals(object other)
    {
        if(other == null) {
            return false;
        }

        // Equality goes by connectionTypeName, compared exactly and case-sensitively. Any other
        // type gives false.
        ConnectionTypeSO connectionTypeSO = other as ConnectionTypeSO;
        if (connectionTypeSO != null)
            return connectionTypeName.Equals(connectionTypeSO?.connectionTypeName);
        return false;
    }
    
}
