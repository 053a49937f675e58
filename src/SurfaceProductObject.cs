/*
 * Holds a product object reference and a transform marking its surface point, for other components
 * to read.
 */
using UnityEngine;

public class SurfaceProductObject : MonoBehaviour
{
    public DORRATEC.ProductObject productObj;
    public Transform surfacePoint;
}
