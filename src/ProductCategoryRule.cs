/*
 * Editor-created asset listing which mount definitions are compatible with one product category.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewProductCategoryRule", menuName = "DORRATEC/Product Category Rule", order = 1)]
public class ProductCategoryRule : ScriptableObject
{
    public ProductCategory productCategory;
    public List<MountDefinition> compatibleMountDefinitions;
}
