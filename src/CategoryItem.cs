/*
 * Wraps a category result and parses its division number into categoryDivision once, noting
 * whether the text was a valid integer.
 */
using System;

using TaltaTia.Remote.Types;

[Serializable]
public class CategoryItem {
    public CategoryResult category;
    public int           categoryDivision;
    public bool          isCategoryDivisionParsed;

    public CategoryItem(CategoryResult category) {
        this.category = category;
        isCategoryDivisionParsed = int.TryParse(category.divisionNumber, out categoryDivision);
    }
}
