/*
 * Data types for attachment points between products, and for named mount definitions that can
 * point to another definition standing in for them.
 */
using UnityEngine;

public class Connection
{
    public Vector3 location;
}

/// <summary>
/// Serializable record of one attachment point: its type, its local position and angle, and two
/// flags that default to false.
/// </summary>
[System.Serializable]
public class ConnectionInfo
{
    public ConnectionTypeSO connectionTypeSO;
    public Vector3 connectionLocation = Vector3.zero;
    public Vector3 connectionAngle = Vector3.zero;
    public bool connectionInUse;
    public bool connectionFoundUsingNewerSOTypes;
}

[CreateAssetMenu(fileName = "NewMountDefinition", menuName = "DORRATEC/Mount Definition", order = 1)]
public class MountDefinition : ScriptableObject
{
	public string mountDefinitionName;
	[SerializeField] protected MountDefinition realMountDefinition;
	/// <summary>
	/// Follows realMountDefinition links until it reaches a definition that has none, and returns
	/// that last one. With A pointing to B and B pointing to nothing, both A and B return B.
	/// </summary>
	public MountDefinition RealMountDefinition
	{
		get
		{
			if (realMountDefinition != null)
				return realMountDefinition.RealMountDefinition;
      
			return this;
		}
	}
    
	//Coupling: External (Type specific)
	public override bool Equals(object other)
	{
		if(other == null) {
			return false;
		}
        
		MountDefinition mountDefinition = other as MountDefinition;
		// Two definitions are equal when their names match exactly, case included. An argument
		// that is not a MountDefinition gives false.
		return mountDefinition != null && this.mountDefinitionName.Equals(mountDefinition.mountDefinitionName);
	}
}
