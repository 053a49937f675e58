/*
 * Editor-created asset pairing a host product category with a child category that may attach to
 * it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewConnectionRule", menuName = "DORRATEC/Connection Rule", order = 1)]
public class ConnectionRule : ScriptableObject
{
    public ProductCategory hostProductCategory;
    public ProductCategory childProductCategory;
}
