/*
 * Editor-created asset that keeps a list of product category rules in one place.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewProductCategoryRulesDB", menuName = "DORRATEC/Product Category Rules Database", order = 1)]
public class ProductCategoryRulesDB : ScriptableObject
{
    public List<ProductCategoryRule> productCategoryRules;
}
