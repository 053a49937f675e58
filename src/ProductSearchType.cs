/// <summary>
/// Indices of the search type dropdown's items (UISearchTypeDropdown.SetSearchType), named by what
/// the search bar's text is read as.
/// </summary>
public static class ProductSearchType
{
    /// <summary>
    /// The text is a product number: the dropdown's product item.
    /// </summary>
    public const int Number = (int)UIProductSearch.SearchType.Product;
}
