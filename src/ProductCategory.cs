/*
 * Editor-created asset describing a product category: its name, alternate names, default offset,
 * and whether it may be a main product.
 */
using System.Collections.Generic;
using UnityEngine;
using TaltaTia;

[CreateAssetMenu(fileName = "NewProductCategory", menuName = "DORRATEC/Product Category", order = 1)]
public class ProductCategory : ScriptableObject
{
	public string Category;
	public bool canBeMainProduct = false;
	public List<string> Names;
	public string defaultOffset;

	//Coupling: External (Type specific)
	public override bool Equals(object other)
	{
		if(other == null) {
			return false;
		}
        
		ProductCategory productCategory = other as ProductCategory;
		// Categories are equal when Category matches ignoring case, so Sofa equals SOFA. Both
		// names must be non-null.
		return productCategory != null && Utility.CaseInsensitiveMatches(this.Category, productCategory.Category);
	}
}
