/*
 * Response shapes for a product's material asset bundles. The payload wraps a product whose
 * assetBundle array lists entries, each naming a platform, a file id, and who modified it and
 * when.
 */
using System;

namespace TaltaTia.Remote.Types {
  [System.Serializable]
  public class ProductMaterialBundleResponse : AbstractResponse {
    public ProductMaterialBundlePayload payload;
  }
  [System.Serializable]
  public class ProductMaterialBundlePayload {
    public ProductMaterialBundle product;
  }
  [System.Serializable]
  public class ProductMaterialBundle {
    public MaterialAssetBundle[] assetBundle;
  }
  [System.Serializable]
  public class MaterialAssetBundle {
    public long id;
    public string platform;
    public string fileId;
    public string modifiedDate;
    public CreatorData modifiedBy;
  }
}
