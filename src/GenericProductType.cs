using UnityEngine;

/// <summary>
/// Tags a generic placeholder so it can be matched against a real product's series when replaced.
/// </summary>
public class GenericProductType : MonoBehaviour
{
    //unity script to add to the root of a generic product that will tell use what type it is so we can replace with an actual product
    //compare this enum against the series of the product the designer wants to replace this generic product with

    public DORRATEC.GenericType type;
}
