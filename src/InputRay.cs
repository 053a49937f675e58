/*
 * Wraps a physics raycast limited to MaxInputDistance and keeps the last ray and hit for callers
 * to read after CheckHit. RaycastAll reuses that stored ray to return every hit along it.
 */
using UnityEngine;


[System.Serializable]
public class InputRay 
{
    public RaycastHit hit;
    public float MaxInputDistance;
    public Ray ray;

	public InputRay(float maxInputDistance) {
        MaxInputDistance = maxInputDistance;
	}

    public bool IsHittingSomething { get; private set; }

    public bool CheckHit(Ray inputRay)
    {
        ray = inputRay;
        IsHittingSomething = Physics.Raycast(ray, out hit, MaxInputDistance);

        return IsHittingSomething;
     }

    public RaycastHit[] RaycastAll()
    {
        return Physics.RaycastAll(ray, MaxInputDistance);
    }

}
