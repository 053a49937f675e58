/*
 * Plain data shapes, marked serializable, that mirror the JSON of the project API: a single
 * project get, a paged project search, a collaborator list, and the saved scene configuration of a
 * spec, which is both read and sent back. Field names serve as the JSON keys because none is
 * renamed by an attribute, so renaming a field silently stops it from being filled. The response
 * types nest payload containers to match the JSON layers, and most of them derive from
 * AbstractResponse. The config types hold one ProjectSceneModel inside a one-element array, both
 * when reading and when saving.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTia.Remote.Types;
using TaltaTia;
using DORRATEC.NetworkService;
using UnityEngine.Networking;

namespace TaltaTia.Remote.Types {
  /// <summary>
  /// Response wrapper for a project get; projects are nested under payload.project.project.
  /// </summary>
  [System.Serializable]
  public class ProjectResponse : AbstractResponse {
    public ProjectPayload payload;

    [System.Serializable]
    public class ProjectPayload {
      public ProjectContainer project;
      [System.Serializable]
      public class ProjectContainer {
        /// <summary>
        /// This is an array even for a single project get, so a caller reads the project it wants
        /// by index.
        /// </summary>
        public ProjectResult[] project;
      }
    }
  }
  /// <summary>
  /// Project record with location, building classes, phase, specs and permission strings.
  /// </summary>
  [System.Serializable]
  public class ProjectResult {
    public string address;
    public long area;
    /// <summary>
    /// The bid date and the other date fields stay raw strings, and nothing here parses them.
    /// </summary>
    public string bidDate;
    public BuildingClassContainer building;
    public CollaboratorData[] collaborators;
    /// <summary>
    /// CreatorData is reused for createdBy, doneBy and modifiedBy, so all three share one shape.
    /// </summary>
    public CreatorData createdBy;
    public string createdDate;
    public CreatorData doneBy;
    public long id;
    public bool isCollaborated;
    public bool isMaster;
    public LocationContainer location;
    public CreatorData modifiedBy;
    public string modifiedDate;
    public string name;
    /// <summary>
    /// The catalog, quote and spec permissions are kept separately as raw strings.
    /// </summary>
    public string permission; // catalog permission
    public PhaseContainer phase;
    public string quotePermission;
    /// <summary>
    /// Each entry holds only the id and name of a spec, not the spec itself.
    /// </summary>
    public SpecId[] specs;
    public string specPermission;
  }

  [System.Serializable]
  /// <summary>
  /// Deprecated SIPS user
  /// </summary>
  public class CollaboratorData {
    public string email;
    public long id;
    public long projectId;
    /// <summary>
    /// This permission belongs to the collaborator within one project, given by projectId.
    /// </summary>
    public string specPermission;
  }

  [System.Serializable]
  public class SpecId {
    public long id;
    public string name;
  }

  [System.Serializable]
  public class BuildingClassContainer {
    public BuildingClassItem[] buildingClasses;
  }

  [System.Serializable]
  public class PhaseContainer {
    public long createdByOffice;
    public string createdDate;
    public bool isDefault;
    public string name;
    public long officeId;
    /// <summary>
    /// The parent is kept as a string, unlike the numeric ids around it.
    /// </summary>
    public string parent;
    public long projectId;
    public string title;
  }

  [System.Serializable]
  public class LocationContainer {
    public string address1;
    public string address2;
    /// <summary>
    /// City, country and province are each an id and display value pair; the street lines and
    /// postal code are plain strings.
    /// </summary>
    public LocationItem city;
    public LocationItem country;
    public string postalZip;
    public LocationItem province;
  }

  [System.Serializable]
  public class LocationItem {
    public long id;
    public string value;
  }

  [System.Serializable]
  public class BuildingClassItem {
    /// <summary>
    /// Building data nests two levels, from container to class to type, and each level carries its
    /// own id and value.
    /// </summary>
    public BuildingTypeItem[] buildingTypes;
    public long id;
    public string value;
  }

  [System.Serializable]
  public class BuildingTypeItem {
    public long id;
    public string value;
  }

  /* Result of GET /project/search */
  [System.Serializable]
  public class ProjectSearchResponse : AbstractResponse {
    public ProjectSearchPayload payload;
    [System.Serializable]
    public class ProjectSearchPayload {
      /// <summary>
      /// The search payload reuses the key project, but the container lists its results under
      /// projects, in the plural, unlike the get response.
      /// </summary>
      public ProjectSearchContainer project;
    }
  }
  [System.Serializable]
  public class ProjectSearchContainer {
    public ProjectResult[] projects;
    public ResponseOptions options;
    /// <summary>
    /// These are paging fields that travel with the page of projects; count is an int while the ids
    /// are long.
    /// </summary>
    public bool hasNextPage;
    public int count;
  }

  [System.Serializable]
  public class CollaboratorsResponse : AbstractResponse {
    public CollaboratorsPayload payload;
    [System.Serializable]
    public class CollaboratorsPayload {
      /// <summary>
      /// The list arrives under the key account and then collaborator, in the singular.
      /// </summary>
      public CollaboratorsContainer account;
    }
  }

  [System.Serializable]
  public class CollaboratorsContainer {
    public CollaboratorItem[] collaborator;
  }

  [System.Serializable]
  public class CollaboratorItem {
    public string company;
    public long id;
    public string name;
    public string permissions;
    public string phone;
    public string type;    
  }

  /// <summary>
  /// Saved scene configuration for a spec. It does not derive from AbstractResponse.
  /// </summary>
  [System.Serializable]
  public class ProjectDORRATECConfigGetResponse {
    public ProjectDORRATECConfigGetResponsePayload payload;
    [System.Serializable]
    public class ProjectDORRATECConfigGetResponsePayload {
      public ProjectDORRATECConfigGetContainer project;
      [System.Serializable]
      public class ProjectDORRATECConfigGetContainer {
        public ProjectDORRATECConfigResponse dorratecConfig;
      }
    }
  }

  [System.Serializable]
  public class ProjectDORRATECConfigResponse {
    public ProjectSceneModel[] config;
    public string createdBy;
    public string createdDate;
    public string modifiedDate;
    public string referenceId;
    /// <summary>
    /// Wraps a single scene model in a one-element config array, so the payload keeps its array
    /// shape.
    /// </summary>
    public ProjectDORRATECConfigResponse(ProjectSceneModel projectConfig) {
      this.config = new ProjectSceneModel[1]{ projectConfig };
    }
    public override string ToString() {
      // Only the metadata is printed, not the scene models, and the reference id is labelled as
      // the spec id.
      return $"Spec dorratec config metadata - specId: {referenceId}, createdBy: {createdBy}, createdDate: {createdDate}, modifiedDate: {modifiedDate}";
    }
  }

  /// <summary>
  /// Request body for saving a scene configuration. It holds the same one-element array as the
  /// response.
  /// </summary>
  [System.Serializable]
  public class ProjectDORRATECConfig  {
    public ProjectSceneModel[] config;
    /// <summary>
    /// The request body carries only the config array; the metadata fields of the response are
    /// absent here.
    /// </summary>
    public ProjectDORRATECConfig(ProjectSceneModel projectConfig) {
      this.config = new ProjectSceneModel[1] { projectConfig };
    }
  }
}
