/*
 * Editor-created asset that keeps a list of product categories in one place.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewProductCategoriesDB", menuName = "DORRATEC/Product Categories Database", order = 1)]
public class ProductCategoriesDB : ScriptableObject
{
	public List<ProductCategory> productCategories;
}
