using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Header names, content types and methods, and the bodies and search queries the services
    /// send. Every search has one shape: {"filters": expression, "attributes": [filter groups],
    /// "offset": n, "limit": n}, where "filters" and "attributes" are left out when empty.
    /// </summary>
    public static partial class RequestQueries
    {
        public const string HEADER_APP_ID = "X-ATS-APP-ID";
        public const string HEADER_TOKEN = "X-ATS-TOKEN";
        public const string HEADER_CONTENT_TYPE = "Content-Type";
        public const string HEADER_ORIGIN = "Origin";

        public const string CONTENT_TYPE_JSON = "application/json";
        public const string CONTENT_TYPE_FORM_URLENCODED = "application/x-www-form-urlencoded";

        public const string METHOD_GET = "GET";
        public const string METHOD_POST = "POST";
        public const string METHOD_PATCH = "PATCH";
        public const string METHOD_DELETE = "DELETE";
        public const string METHOD_OPTIONS = "OPTIONS";

        /// <summary>
        /// Side, in pixels, of the square icons asked from the image service and cached on disk.
        /// </summary>
        public const int IMAGE_ICON_SIZE = 256;

        public const string TEST_STATUS_PENDING = "Pending";

        /// <summary>
        /// Nulls are left out when writing, and ignored when reading.
        /// </summary>
        public static readonly JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Location of the loaded spec, or of the user's office when the spec has none.
        /// </summary>
        public static LocationData Location;

        /// <summary>
        /// The draft setting of the debug options: only drafts, drafts too, or none.
        /// </summary>
        public static ShowDraftOptions GetDraftOption()
        {
            SROptions options = SROptions.Current;
            if (options == null)
            {
                return ShowDraftOptions.hide;
            }
            if (options.ShowOnlyDrafts)
            {
                return ShowDraftOptions.showOnly;
            }
            return options.ShowDrafts ? ShowDraftOptions.show : ShowDraftOptions.hide;
        }

        public const string PublishSeriesQuery = "{}";
        public const string MastersCopyToProjectQuery = "{}";

        const int SEARCH_LIMIT = 500;
        const int CATEGORY_PAGE_LIMIT = 100;

        #region Bodies

        public static string AuthConfigURLRequestBody(string domain)
        {
            return Serialize(new { domain = domain });
        }

        public static string SignUpData(SignUp signUp)
        {
            return Serialize(signUp);
        }

        public static string ProjectInfo(ProjectInfo projectInfo)
        {
            return ProjectBody(projectInfo);
        }

        /// <summary>
        /// A master is created from the same fields as a project.
        /// </summary>
        public static string MastersInfo(ProjectInfo projectInfo)
        {
            return ProjectBody(projectInfo);
        }

        public static string MastersSpecProjectData(string specName, string mastersId)
        {
            return Serialize(new { name = specName, projectId = Id(mastersId) });
        }

        public static string BrochureInfo(string coverImageId, SpecResult spec, string productsPerPage, List<string> drawingScreenshots)
        {
            var drawings = new List<object>();
            foreach (SpecResult.SpecDrawing drawing in spec.drawings ?? new SpecResult.SpecDrawing[0])
            {
                var products = new List<object>();
                foreach (ProductResult product in drawing.products ?? new ProductResult[0])
                {
                    products.Add(new { id = product.id, productNumber = product.productNumber, name = product.name });
                }
                drawings.Add(new { id = drawing.id, name = drawing.name, products = products });
            }

            return Serialize(new
            {
                coverImageId = coverImageId,
                productsPerPage = productsPerPage,
                drawingScreenshots = drawingScreenshots ?? new List<string>(),
                spec = new { id = spec.id, name = spec.name },
                drawings = drawings
            });
        }

        public static string SpecBookletInfo(string coverImageId, ContactInfo contactInfo)
        {
            return Serialize(new { coverImageId = coverImageId, contactInfo = contactInfo });
        }

        public static string SubmittalInfo(bool includePricing)
        {
            return Serialize(new SubmittalQuery { data = new SubmittalQuery.SubmittalQueryData { price = includePricing } });
        }

        public static string ValidateDrawingQuery(ProductResult[] products, bool useAda)
        {
            return Serialize(new { products = products ?? new ProductResult[0], useAccessibilityStandard = useAda });
        }

        /// <summary>
        /// Validation of the drawing for one category: the rules it still fails and what is
        /// missing there.
        /// </summary>
        public static string ValidateDrawingForFailedRulesQuery(string categoryId, ProductResult[] products, bool useAda, bool self, bool includeSelf)
        {
            return Serialize(new
            {
                products = products ?? new ProductResult[0],
                useAccessibilityStandard = useAda,
                category = Id(categoryId),
                self = self,
                includeSelf = includeSelf
            });
        }

        /// <summary>
        /// The attributes to match products of a series on. For options, values holds only the
        /// options chosen; missing ones are left out.
        /// </summary>
        public static string FormatMatchProductAttributes(SeriesAttributeData[] attributes)
        {
            var list = new List<object>();
            foreach (SeriesAttributeData attribute in attributes ?? new SeriesAttributeData[0])
            {
                if (attribute == null)
                {
                    continue;
                }
                var values = new List<object>();
                foreach (SeriesAttributeDataOptions option in attribute.values ?? new SeriesAttributeDataOptions[0])
                {
                    if (option != null)
                    {
                        values.Add(new { id = option.id, optionId = option.optionId, value = option.value });
                    }
                }
                list.Add(new
                {
                    id = attribute.id,
                    key = attribute.key,
                    name = attribute.name,
                    isAttribute = attribute.isAttribute,
                    isOption = attribute.isOption,
                    values = values
                });
            }
            return Serialize(new { attributes = list });
        }

        #endregion

        #region Spec and project searches

        // Callers pass the page index as offset; the query carries the offset of its first item.

        public static string AllSpecs(int limit, int offset)
        {
            return Search(null, null, (long)offset * limit, limit);
        }

        public static string SearchSpecsByName(int limit, int offset, string name)
        {
            return Search(And(Like("name", name)), null, (long)offset * limit, limit);
        }

        public static string AllSpecsByProjectId(string projectId, int limit, int offset)
        {
            return Search(And(Eq("projectId", projectId)), null, (long)offset * limit, limit);
        }

        public static string SearchSpecsByProjectAndName(string projectId, int limit, int offset, string name)
        {
            return Search(And(Eq("projectId", projectId), Like("name", name)), null, (long)offset * limit, limit);
        }

        public static string AllProjects(int limit, int offset)
        {
            return Search(null, null, (long)offset * limit, limit);
        }

        /// <summary>
        /// An empty name finds every project.
        /// </summary>
        public static string SearchProjectsByName(int limit, int offset, string name)
        {
            return Search(And(Like("name", name)), null, (long)offset * limit, limit);
        }

        #endregion

        #region Catalogue searches

        /// <summary>
        /// Products whose number contains the text; onlyWithVisuals keeps those with 3D data.
        /// </summary>
        public static string ProductSearchByNumber(string productNumber, bool onlyWithVisuals)
        {
            return Search(And(Like("productNumber", productNumber), onlyWithVisuals ? Visuals() : null), null, 0, SEARCH_LIMIT);
        }

        public static string ProductSearchByProductNumber(string productNumber)
        {
            return Search(And(Eq("productNumber", productNumber)), null, 0, SEARCH_LIMIT);
        }

        public static string ProductSearchBySeriesID(string seriesId)
        {
            return Search(And(Eq("series", seriesId)), null, 0, SEARCH_LIMIT);
        }

        /// <summary>
        /// Series whose name contains the text; onlyWithVisuals keeps those with 3D data.
        /// </summary>
        public static string SeriesSearchByName(string name, bool onlyWithVisuals)
        {
            return Search(And(Like("name", name), onlyWithVisuals ? Visuals() : null), null, 0, SEARCH_LIMIT);
        }

        public static string SeriesSearchBySeriesName(string name)
        {
            return Search(And(Eq("name", name)), null, 0, SEARCH_LIMIT);
        }

        public static string SeriesSearchByCategoryIDs(string categoryId, List<CategoryFilterResult> categoryFilters)
        {
            return Search(And(Eq("category", categoryId)), categoryFilters, 0, SEARCH_LIMIT);
        }

        /// <summary>
        /// One page of a category's series; the answer's options.offset is where the next page
        /// starts.
        /// </summary>
        public static string SeriesSearchUnfilteredByCategoryIDs(string categoryId, long offset)
        {
            return Search(And(Eq("category", categoryId)), null, offset, CATEGORY_PAGE_LIMIT);
        }

        /// <summary>
        /// The filters of a validation answer with the filter groups chosen in the search. The two
        /// stay apart, so the query read back as a MissingResponse gives the validation filters.
        /// </summary>
        public static string CombineValidateFiltersWithCategoryFilters(SearchFilters filters, List<CategoryFilterResult> categoryFilters, int offset = 0, int limit = SEARCH_LIMIT)
        {
            return Search(filters == null ? null : JObject.FromObject(filters, Serializer), categoryFilters, offset, limit);
        }

        /// <summary>
        /// A search by a filter expression given as JSON text.
        /// </summary>
        public static string FormatProductSearchByFilters(string filters, int offset = 0, int limit = SEARCH_LIMIT)
        {
            return Search(string.IsNullOrEmpty(filters) ? null : JToken.Parse(filters), null, offset, limit);
        }

        /// <summary>
        /// The search for the filters, or null when there are none.
        /// </summary>
        public static string FormatSearchFilters(SearchFilters filters)
        {
            if (filters == null || filters.expression == null || filters.expression.Count == 0)
            {
                return null;
            }
            return FormatProductSearchByFilters(Serialize(filters));
        }

        #endregion

        #region Helpers

        static readonly JsonSerializer Serializer = JsonSerializer.Create(jsonSerializerSettings);

        static string Serialize(object body)
        {
            return JsonConvert.SerializeObject(body, jsonSerializerSettings);
        }

        static string Search(JToken filters, List<CategoryFilterResult> categoryFilters, long offset, int limit)
        {
            return Serialize(new
            {
                filters = filters,
                attributes = categoryFilters == null || categoryFilters.Count == 0 ? null : categoryFilters,
                offset = offset,
                limit = limit
            });
        }

        /// <summary>
        /// All of the conditions given; null ones are left out, and none gives null.
        /// </summary>
        static JObject And(params JObject[] conditions)
        {
            var all = new JArray();
            foreach (JObject condition in conditions)
            {
                if (condition != null)
                {
                    all.Add(condition);
                }
            }
            return all.Count == 0 ? null : new JObject { ["and"] = all };
        }

        static JObject Condition(string field, string op, JToken value)
        {
            return new JObject { [field] = new JObject { [op] = value } };
        }

        /// <summary>
        /// An id is sent as a number when it is one.
        /// </summary>
        static JToken Id(string id)
        {
            long number;
            if (long.TryParse(id, out number))
            {
                return number;
            }
            return id;
        }

        static JObject Eq(string field, string value)
        {
            return Condition(field, "eq", Id(value));
        }

        /// <summary>
        /// Contains the text, ignoring case; an empty text sets no condition.
        /// </summary>
        static JObject Like(string field, string text)
        {
            return string.IsNullOrEmpty(text) ? null : Condition(field, "like", text);
        }

        static JObject Visuals()
        {
            return Condition("dorratecData", "eq", true);
        }

        static string ProjectBody(ProjectInfo projectInfo)
        {
            long area;
            long.TryParse(projectInfo.area, out area);

            var buildingTypes = new List<object>();
            if (projectInfo.buildingTypeId != 0)
            {
                buildingTypes.Add(new { id = projectInfo.buildingTypeId, value = projectInfo.buildingTypeValue });
            }
            var buildingClasses = new List<object>();
            if (projectInfo.buildingClassId != 0)
            {
                buildingClasses.Add(new { id = projectInfo.buildingClassId, value = projectInfo.buildingClassValue, buildingTypes = buildingTypes });
            }

            return Serialize(new
            {
                name = projectInfo.name,
                bidDate = projectInfo.bidDate,
                area = area,
                address = projectInfo.address,
                location = new
                {
                    address1 = projectInfo.address,
                    country = new { id = projectInfo.countryId, value = projectInfo.countryValue },
                    // A province or city not chosen (id 0) is sent as none.
                    province = projectInfo.provinceId == 0 ? null : new { id = projectInfo.provinceId, value = projectInfo.provinceValue },
                    city = projectInfo.cityId == 0 ? null : new { id = projectInfo.cityId, value = projectInfo.cityValue }
                },
                building = new { buildingClasses = buildingClasses },
                collaborators = projectInfo.collaborators ?? new CollaboratorInfo[0]
            });
        }

        #endregion
    }
}
