/*
 * Serializable response and query shapes for the product-information endpoints: single PIM
 * lookups, product get and search results, category and filter listings, and a series patch body.
 * Get and search share one payload. Its container carries paging data (count, hasNextPage, limit
 * and offset) alongside products, series, categories and attribute filters. SeriesPatchQuery is
 * built from an existing SeriesResult and copies eight of its fields.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTia.Remote.Types;
using DORRATEC.NetworkService;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class ProductPimResponse : AbstractResponse {
    public ProductPimResponsePayload payload;
  }
  [System.Serializable]
  public class ProductPimResponsePayload {
    public ProductPimResult pim;
  }
  [System.Serializable]
  public class ProductPimResult {
    public ProductResult[] product;
    public SeriesResult series;
  }
  [System.Serializable]
  public class CategoryResult {
    public string categoryType;
    public string divisionNumber;
    public string subtier2_division_numbers;
    public ProductType[] productTypes;

    [System.Serializable]
    public class ProductType {
      public long id;
      public string name;
      public string divisionName;
      public string divisionNumber;
      public string png;
      /// <summary>
      /// Reuses ProductResult's media shape, so a product type's image is a single main string.
      /// </summary>
      public ProductResult.ProductResultMedia media;
    }
  }
  [System.Serializable]
  public class CategoryFilterResult : AttributeFilterResult {
    public AttributeFilterResult[] values;
  }
  [System.Serializable]
  public class AttributeFilterResult {
    public string value;
    public string label;
  }
  [System.Serializable]
  public class ProductGetResponse : AbstractResponse {
    public ProductResponsePayload payload;
  }
  [System.Serializable]
  public class ProductSearchResponse : AbstractResponse {
    public ProductResponsePayload payload;
  }
  [System.Serializable]  
  public class ProductResponsePayload {
    public ProductSearchContainer product;

    [System.Serializable]
    public class ProductSearchContainer {
      /// <summary>
      /// count, hasNextPage and options.limit/offset together describe the page that was returned.
      /// </summary>
      public long count;
      public bool hasNextPage;
      public ResponseOptions options;
      public CategoryFilterResult[] attributes;
      public ProductResult[] product;
      public CategoryResult[] productCategories;
      public SeriesResult[] series;
    }
  }
  
  [System.Serializable]
  public class ResponseOptions {
    public long limit;
    public long offset;
  }

  [System.Serializable]
  public class PimGetResponse : AbstractResponse {
    public PimResponsePayload payload;
  }
  [System.Serializable]
  public class PimResponsePayload {
    public PimContainer pim;

    [System.Serializable]
    public class PimContainer {
      public ProductResult[] product;
      public SeriesResult[] series;
    }
  }
  [System.Serializable]
  public class SeriesPatchQuery {
    public SeriesResult.SeriesResultFile file;
    public string name;
    public string brand;
    public long category;
    public string description;
    public string testStatus;
    public JObject attributes;
    public JObject price;

    /// <summary>
    /// series must not be null. attributes, price and file are assigned as references, not cloned,
    /// so changing the query's JObjects also changes the source series.
    /// </summary>
    public SeriesPatchQuery(SeriesResult series) {
      this.file = series.file;
      this.name = series.name;
      this.brand = series.brand;
      this.category = series.category;
      this.description = series.description;
      this.testStatus = series.testStatus;
      this.attributes = series.attributes;
      this.price = series.price;
    }
  }
}
