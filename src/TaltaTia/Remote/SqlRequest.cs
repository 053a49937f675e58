/*
 * Reads and writes catalogue records in a MySQL database: series and product status checks,
 * media-base rows tied to asset bundles per platform, and mounting-offset rows linked to series
 * and products. Every public operation opens the shared connection with ConnectToMySQL, runs its
 * queries through SqlAction or SqlCheck on the one shared command, and closes with
 * DisconnectMySQL. SqlCheck turns each result set into a map from column name to a list of string
 * values, so row i is the i-th entry of every list. The private helpers never connect themselves
 * and depend on a caller having connected first.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using UnityEngine;
using TaltaTia.Remote.Types;
using static AssetPipelineConfig;
using System.Threading.Tasks;
using DORRATEC.NetworkService;

namespace TaltaTia.Remote
{
    /// <summary>
    /// Holds one connection and one command for the whole process, so only one operation may be
    /// between ConnectToMySQL and DisconnectMySQL at a time; a nested connect replaces both fields.
    /// </summary>
    public static class SqlRequest
    {
        /// <summary>
        /// Set by ConnectToMySQL and tested by DisconnectMySQL; stays null until the first connect.
        /// </summary>
        private static MySqlConnection connection;
        /// <summary>
        /// Reused by every query; each SqlQuery binds itself onto it before execution, so it must
        /// be created on the current connection before any helper runs.
        /// </summary>
        private static MySqlCommand cmd;

        /// <summary>
        /// Builds the connection string from the environment unless the CATALOGUE_DB variable is
        /// set. That value is returned unchanged and overrides the ENVIRONMENT choice completely.
        /// </summary>
        private static string connStr(ENVIRONMENT env)
        {
            // The catalogue database of this machine, named by a setting (host and credentials).
            string setting = Environment.GetEnvironmentVariable("CATALOGUE_DB");
            // A set but empty variable is not null, so it is still returned as the connection
            // string.
            if (setting != null) return setting;
            string dataBase = "";
            string serverName = "";

            // Only uat and DataQA are matched explicitly; every other ENVIRONMENT value falls
            // through to the last branch.
            if (env == ENVIRONMENT.uat)
            {
                serverName = "system.uat.catalog.example";
                dataBase = "uat_catalog_system";
            }
            else if (env == ENVIRONMENT.DataQA)
            {
                serverName = "system.dataqa.catalog.example";
                dataBase = "dataqa_catalog_system";
            }
            else
            {
                serverName = "system.staging.catalog.example";
                dataBase = "staging_catalog_system";
            }

            // Uses the standard MySQL port and the database chosen above.
            return "Server=" + serverName + ";" +
                   "Port=3306;" +
                   "Database=" + dataBase + ";" +
                   "Uid=<db-user>;" +
                   "Pwd=<db-password>;";
        }

        /// <summary>
        /// Returns a rich-text message explaining why seriesName was not usable. It first looks for
        /// series rows with that name; if there are none, it retries the name as a product number
        /// and lists each matching product's series. It opens and closes its own connection, so it
        /// must be called only after any outer connection is closed.
        /// </summary>
        public static string DebugSeriesStatus(ENVIRONMENT env, string seriesName)
        {
            // The default result, kept only when neither a series nor a product matches.
            string errorMessage = $"<color=#c27b00>Series <color=#0077ac>'{seriesName}'</color> Not Found on Server</color>";
            ConnectToMySQL(env);

            //check if it's exist under the whole series
            var seriesQuery = RequestQueries.CheckSeriesByName(env, seriesName);
            // An empty result has no keys at all, so the row count stays 0 unless the "id" column
            // exists.
            var seriesResult = SqlCheck(seriesQuery);
            int rows = 0;
            if (seriesResult.ContainsKey("id")) rows = seriesResult["id"].Count;
            // A common mistake is passing a product number where a series name is expected, so
            // that case is diagnosed here.
            if (rows == 0)
            {
                var productQuery = RequestQueries.CheckProductByProductNumber(env, seriesName);
                var productresult = SqlCheck(productQuery);
                int productRows = 0;
                if (productresult.ContainsKey("id")) productRows = productresult["id"].Count;
                if (productRows == 0)
                {
                    DisconnectMySQL();
                    return errorMessage;
                }
                // Replaces the not-found text. The loop below appends one block per matching
                // product.
                errorMessage = $"<color=#0077ac>'{seriesName}'</color> should be using the <b>series name</b>, not the product number.\n The following products were found with the product number <color=#0077ac>'{seriesName}'</color>:";
                for (int i = 0; i < productRows; i++)
                {
                    // Product rows carry their series id; this second lookup finds that series'
                    // correct name.
                    var seriesIdQuery = RequestQueries.CheckSeriesById(env, productresult["seriesId"][i]);
                    var seriesNameresult = SqlCheck(seriesIdQuery);
                    // A series id with no series row gives an empty map, which produces the red
                    // "doesn't exist" line instead.
                    if (seriesNameresult.ContainsKey("name") && seriesNameresult["name"].Count > 0)
                    {
                        errorMessage += $"\n\nproduct {productresult["id"][i]} is in series id: {productresult["seriesId"][i]} and should be named <color=green>{seriesNameresult["name"][0]}</color> ";
                    }
                    else
                    {
                        errorMessage += $"\n\n<color=#c27b00>product {productresult["id"][i]} is in series id: <color=red>{productresult["seriesId"][i]}</color> which doesn't exist on server!</color>";
                    }

                    // A NULL column comes back from SqlCheck as an empty string, so "null" is
                    // shown instead of parsing it.
                    string productPimStatus = "null";
                    if (!string.IsNullOrEmpty(productresult["pimStatus"][i]))
                    {
                        // The stored integer is cast straight to the enum. A value with no named
                        // member prints as its number.
                        DB_PIM_Status status = (DB_PIM_Status)int.Parse(productresult["pimStatus"][i]);
                        productPimStatus = $"{status}";
                    }

                    string productTestStatus = "null";
                    if (!string.IsNullOrEmpty(productresult["test_status"][i]))
                    {
                        DB_Test_Status status = (DB_Test_Status)int.Parse(productresult["test_status"][i]);
                        // Pending is shown in amber, Verified uncoloured, and any other test
                        // status in green.
                        productTestStatus = status == DB_Test_Status.Pending ? $"<color=#c27b00>{status}</color>" : status == DB_Test_Status.Verified ? $"{status}" : $"<color=green>{status}</color>";
                    }

                    // Unlike pimStatus and test_status, status is parsed with no empty check, so a
                    // NULL here makes int.Parse throw.
                    DB_Status dB_Status = (DB_Status)int.Parse(productresult["status"][i]);
                    string productStatus = dB_Status == DB_Status.active ? $"{dB_Status}" : $"<color=#c27b00>{dB_Status}</color>";
                    // The draft flag is compared as the string "1"; any other value, including
                    // empty, reads as false.
                    string productDraft = productresult["draft"][i] == "1" ? "<color=#c27b00>true</color>" : "false";
                    errorMessage += $"\nstatus: {productStatus} • draft: {productDraft} • dorratec status: {productTestStatus} • pim status: {productPimStatus}";
                }
            }
            else
            {
                // At least one series matched by name. Each row's id and statuses are listed so
                // duplicates can be told apart.
                errorMessage = $"Found <color=#0077ac>'{rows}'</color> Series with the name <color=#0077ac>'{seriesName}'</color>";

                for (int i = 0; i < rows; i++)
                {
                    string statusPimColor = "null";
                    if (!string.IsNullOrEmpty(seriesResult["pimStatus"][i]))
                    {
                        DB_PIM_Status status = (DB_PIM_Status)int.Parse(seriesResult["pimStatus"][i]);
                        statusPimColor = $"{status}";
                    }
                    // test_status is parsed without an empty check on this path, unlike the
                    // product path above.
                    DB_Test_Status statusTest = (DB_Test_Status)int.Parse(seriesResult["test_status"][i]);
                    string statusTestColor = statusTest == DB_Test_Status.Pending ? $"<color=#c27b00>{statusTest}</color>" : statusTest == DB_Test_Status.Verified ? $"{statusTest}" : $"<color=green>{statusTest}</color>";

                    DB_Status dB_Status = (DB_Status)int.Parse(seriesResult["status"][i]);
                    string statusSeriesColor = dB_Status == DB_Status.active ? $"{dB_Status}" : $"<color=#c27b00>{dB_Status}</color>";
                    string draftSeriesColor = seriesResult["draft"][i] == "1" ? "<color=#c27b00>true</color>" : "false";
                    errorMessage += $"\nid: {seriesResult["id"][i]} • status: {statusSeriesColor} • draft: {draftSeriesColor} • dorratec status: {statusTestColor} • pim status: {statusPimColor}";
                }
            }

            DisconnectMySQL();

            return errorMessage;
        }

        /// <summary>
        /// Runs the single update query for seriesId on a fresh connection and logs the query and
        /// the result.
        /// </summary>
        public static void UpdateSmartAssetBool(ENVIRONMENT env, string seriesId)
        {
            ConnectToMySQL(env);

            var query = RequestQueries.UpdateSeriesSmartAssetBool(env, seriesId);
            query.Bind(cmd);
            cmd.CommandType = System.Data.CommandType.Text;
            Debug.Log("sql " + query);
            // ExecuteReader is used for the update as well; the reader is opened only to be
            // closed.
            var reader = cmd.ExecuteReader();

            Debug.Log($"<color=#22CC00>Update Smart Asset Bool to </color><color=#15EEFF> 'true'</color><color=#22CC00> : {seriesId}</color>");
            DisconnectMySQL();
            reader.Close();
        }

        /// <summary>
        /// Same connect, bind, execute and close sequence as UpdateSmartAssetBool, but with the
        /// status-update query for a series.
        /// </summary>
        public static void UpdateSeriesStatus(ENVIRONMENT env, string seriesId)
        {
            ConnectToMySQL(env);

            var query = RequestQueries.UpdateSeriesStatusToDORRATECReady(env, seriesId);
            query.Bind(cmd);
            cmd.CommandType = System.Data.CommandType.Text;
            Debug.Log("sql " + query);
            var reader = cmd.ExecuteReader();

            Debug.Log($"<color=#22CC00>Update status to </color><color=#15EEFF> 'dorratec ready'</color><color=#22CC00> : {seriesId}</color>");
            DisconnectMySQL();
            reader.Close();
        }

        /// <summary>
        /// Product counterpart of UpdateSeriesStatus. Here the reader is closed before the
        /// connection.
        /// </summary>
        public static void UpdateProductStatus(ENVIRONMENT env, string productId)
        {
            ConnectToMySQL(env);

            var query = RequestQueries.UpdateProductStatusToDORRATECReady(env, productId);
            query.Bind(cmd);
            cmd.CommandType = System.Data.CommandType.Text;
            Debug.Log("sql " + query);
            var reader = cmd.ExecuteReader();

            Debug.Log($"<color=#22CC00>Update status to </color><color=#15EEFF> 'dorratec ready'</color><color=#22CC00> : {productId}</color>");
            reader.Close();
            DisconnectMySQL();
        }

        /// <summary>
        /// Points a product at a media base for one platform. It finds the bases already linked to
        /// the product and keeps one whose type equals platform. If one exists, that base row is
        /// rewritten in place with the new bundle and version. Otherwise a new base is inserted and
        /// linked.
        /// </summary>
        public static void UpdateProductDorratecMedia(ENVIRONMENT env, string productId, string assetBundle, string assetBundleVersion, string platform)
        {
            ConnectToMySQL(env);
            // An empty list means the product has no media links yet.
            var links = CheckForExistingDorratecMediaInProducts(env, productId);
            if (links.Count == 0)
            {
                //first the previous link is ever made, need to create base and also create link
                var newBase = InsertIntoDorratecMediaBase(env, platform, assetBundle, assetBundleVersion);
                CreateNewProductDorratecMediaLink(env, productId, newBase);
            }
            else
            {
                //need to see if what is linked to this product is the same type of platform
                string id = "";
                // If several linked bases share the platform, the last one in result order wins,
                // since id is overwritten on each match.
                for (int i = 0; i < links.Count; i++)
                {
                    if (CheckForExistingDorratecMediaBasesByIdAndPlatform(env, links[i], platform))
                    {
                        id = links[i];
                    }
                }

                // Linked bases exist, but none is for this platform, so a new base and a second
                // link are added beside them.
                if (string.IsNullOrEmpty(id))
                {
                    //need to create and link a new base
                    var newBase = InsertIntoDorratecMediaBase(env, platform, assetBundle, assetBundleVersion);
                    CreateNewProductDorratecMediaLink(env, productId, newBase);
                }
                else
                {
                    // Edits the existing base row itself rather than relinking. Any other rows
                    // linked to that base id see the same change.
                    UpdateDorratecMediaBase(env, id, platform, assetBundle, assetBundleVersion);
                }
            }

            DisconnectMySQL();
        }

        //this function does a lot of things
        public static void UpdateSeriesDorratecMedia(ENVIRONMENT env, string seriesId, string assetBundle, string assetBundleVersion, string platform)
        {
            Debug.Log($"<color=magenta>Updating <color=#1142DE>{seriesId}</color> with <color=#1142DE>{assetBundle}</color>:<color=#1142DE>{assetBundleVersion}</color> on <color=#1142DE>{platform}</color></color>");
            ConnectToMySQL(env);

            //check if this series currently has any linked media
            var results = CheckForExistingDorratecMediaInSeries(env, seriesId);
            string newBaseId;

            //so we also check to see if this asset bundle with the same version has ever been made before on this platform
            //if it has then we don't need to create a new dorratec media base row, if not we will create one
            var listOfBase = CheckForExistingDorratecMediaBasesByBundleInfo(env, assetBundle, assetBundleVersion);
            // Find returns the first base id whose type matches platform, or null when none does.
            // Null and empty both mean a base must be inserted.
            newBaseId = listOfBase.Find(baseId => CheckForExistingDorratecMediaBasesByIdAndPlatform(env, baseId, platform));
            // The base is resolved before the link check, so newBaseId is always a real row id by
            // the time links are written.
            if (string.IsNullOrEmpty(newBaseId))
            {
                newBaseId = InsertIntoDorratecMediaBase(env, platform, assetBundle, assetBundleVersion);
            }

            //the series has never been linked to dorratec media before
            if (!results.ContainsKey("dorratecMediaId"))
            {
                Debug.Log($"Series {seriesId} has never been linked before\nLinking to {newBaseId}");
                CreateNewSeriesDorratecMediaLink(env, seriesId, newBaseId);
            }
            //the series has been linked to media before, but we need to make sure it has been linked to this asset bundle platform before, if not we'll do the same as above
            else
            {
                //check if the dorratec media base is actually the same platform as we want to link
                string id = "";
                // Each linked base is checked for its platform. When several match, the last one
                // is kept.
                for (int i = 0; i < results["dorratecMediaId"].Count; i++)
                {
                    if (CheckForExistingDorratecMediaBasesByIdAndPlatform(env, results["dorratecMediaId"][i], platform))
                    {
                        id = results["dorratecMediaId"][i];
                    }
                }

                if (string.IsNullOrEmpty(id))
                {
                    Debug.Log($"Series {seriesId} has never been linked on this platform before\nLinking to {newBaseId}");
                    CreateNewSeriesDorratecMediaLink(env, seriesId, newBaseId);
                }
                else
                {
                    // Replaces the link to base id with newBaseId, leaving links for other
                    // platforms untouched.
                    UpdateSeriesDorratecMediaLink(env, seriesId, newBaseId, id);
                }
            }

            // Runs on every path, so the series' products follow the series to newBaseId even when
            // the link already existed.
            UpdateAllProductsInSeries(env, seriesId, newBaseId);

            DisconnectMySQL();
        }

        /// <summary>
        /// Looks up series by name through the remote search service, drops those whose test status
        /// is pending, then links each remaining series to the mounting-offset row holding exactly
        /// mountOffset's nine values, inserting that row if needed. Returns true only if at least
        /// one new link was created. Series already linked to that row are skipped.
        /// </summary>
        public static async Task<bool> UploadSeriesMountingOffsets(ENVIRONMENT env, string seriesName, ProductResult.FileUnityMountingOffsets mountOffset)
        {
            bool successfullUploadStatus = false;

            // The connection is opened before the await so the per-series queries below can use
            // the shared command.
            ConnectToMySQL(env);
            ProductRequest productRequest = new ProductRequest(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // The search call needs a session token for this environment's login endpoint, along
            // with the app id header.
            productRequest.SetToken(DORRATECRemoteSession.Session.GetToken(AssetPipelineConfig.AUTH_LOGIN_URI(env), false));
            var tempAllSeries = await productRequest.SearchSeriesAsync(
                SERIES_SEARCH_URI(env),
                RequestQueries.SeriesSearchBySeriesName(seriesName));

            List<SeriesResult> temp = new List<SeriesResult>();

            //first we filter out the series with pending test status, since we don't want to do that
            for (int i = 0; i < tempAllSeries.Length; i++)
            {
                // Compared in lower case, so "Pending" in any casing is excluded.
                if (tempAllSeries[i].testStatus.ToLower() != "pending")
                {
                    temp.Add(tempAllSeries[i]);
                }
            }

            SeriesResult[] allSeries = temp.ToArray();

            if(allSeries.Length == 0 || allSeries == null)
            {
                // Closed first because DebugSeriesStatus opens its own connection on the same
                // shared fields.
                DisconnectMySQL();
                Debug.LogError(DebugSeriesStatus(env, seriesName));
                return false;
            }

            if(allSeries.Length > 1)
            {
                Debug.Log($"Found {allSeries.Length} series with the name <color=#299e9e>{seriesName}</color>");
            }

            // Runs once per matching series; after the first iteration inserts the offset row,
            // later iterations find it by lookup instead of inserting again.
            for (int i = 0; i < allSeries.Length; i++)
            {
                //check if the series has been linked already to this mounting offset
                var checkResults = CheckForExistingDorratecMountingOffsetsInSeries(env, allSeries[i].id.ToString());

                //check if the mounting offset instance already exist
                var mountingOffsetId = GetIdForMountingOffsets(env, mountOffset.mountHeight, mountOffset.handicapHeight, mountOffset.childHeight, mountOffset.mountTop, mountOffset.mountUnder, mountOffset.mountCountertop, mountOffset.OBCHeight, mountOffset.ADAHeight, mountOffset.NBCHeight);

                //if we have not inserted it yet we'll create a new one
                if (string.IsNullOrEmpty(mountingOffsetId))
                {
                    InsertMountingOffsets(env, mountOffset.mountHeight, mountOffset.handicapHeight, mountOffset.childHeight, mountOffset.mountTop, mountOffset.mountUnder, mountOffset.mountCountertop, mountOffset.OBCHeight, mountOffset.ADAHeight, mountOffset.NBCHeight);
                    // Read back after inserting because InsertMountingOffsets returns nothing; the
                    // new row's id comes from this second lookup.
                    mountingOffsetId = GetIdForMountingOffsets(env, mountOffset.mountHeight, mountOffset.handicapHeight, mountOffset.childHeight, mountOffset.mountTop, mountOffset.mountUnder, mountOffset.mountCountertop, mountOffset.OBCHeight, mountOffset.ADAHeight, mountOffset.NBCHeight);
                }
                else
                {
                    //if base has been inserted and the product is already linked to it there's nothing to do here so we'll just go next
                    if (checkResults.ContainsKey("dorratecMountingOffsetsId") && checkResults["dorratecMountingOffsetsId"].Contains(mountingOffsetId))
                    {
                        continue;
                    }
                }

                // A new link is added even if the series is linked to a different offset row; the
                // old link is left in place.
                if (!string.IsNullOrEmpty(CreateNewSeriesDorratecMountingOffsetLink(env, allSeries[i].id.ToString(), mountingOffsetId)))
                {
                    successfullUploadStatus = true;
                }
            }

            DisconnectMySQL();
            return successfullUploadStatus;
        }

        //this is actually not async because trying to be async and loop with queries just got too hard cause queries haven't finished
        public static bool UploadSeriesMountingOffsetsById(ENVIRONMENT env, List<string> id, ProductResult.FileUnityMountingOffsets mountOffset)
        {
            bool successfullUploadStatus = false;

            ConnectToMySQL(env);

            // Each id is handled inside its own try, so a failure on one id is reported by that id
            // before the loop stops.
            for (int i = 0; i < id.Count; i++)
            {
                try
                {
                    Debug.Log($"<color=green>Uploading offset to {id[i]}</color>");

                    //check if the series has been linked already to this mounting offset
                    var checkResults = CheckForExistingDorratecMountingOffsetsInSeries(env, id[i]);

                    //check if the mounting offset instance already exist
                    var mountingOffsetId = GetIdForMountingOffsets(env, mountOffset.mountHeight, mountOffset.handicapHeight, mountOffset.childHeight, mountOffset.mountTop, mountOffset.mountUnder, mountOffset.mountCountertop, mountOffset.OBCHeight, mountOffset.ADAHeight, mountOffset.NBCHeight);

                    //if we have not inserted it yet we'll create a new one
                    if (string.IsNullOrEmpty(mountingOffsetId))
                    {
                        InsertMountingOffsets(env, mountOffset.mountHeight, mountOffset.handicapHeight, mountOffset.childHeight, mountOffset.mountTop, mountOffset.mountUnder, mountOffset.mountCountertop, mountOffset.OBCHeight, mountOffset.ADAHeight, mountOffset.NBCHeight);
                        mountingOffsetId = GetIdForMountingOffsets(env, mountOffset.mountHeight, mountOffset.handicapHeight, mountOffset.childHeight, mountOffset.mountTop, mountOffset.mountUnder, mountOffset.mountCountertop, mountOffset.OBCHeight, mountOffset.ADAHeight, mountOffset.NBCHeight);
                    }

                    //check if the product is already linked to the current offset id, if the product is already linked we can skip the next step.
                    if (checkResults.ContainsKey("id"))
                    {
                        Debug.Log($"Link found! checking if the mounting offset link contains {mountingOffsetId}");

                        //if base has been inserted and the product is already linked to it there's nothing to do here so we'll just go next
                        if (checkResults["dorratecMountingOffsetsId"].Contains(mountingOffsetId))
                        {
                            Debug.Log($"Series {id[i]} is already linked to offset id: {mountingOffsetId}");
                            // A skipped id does not set the status to true. If every id is
                            // skipped, the method returns false.
                            continue;
                        }

                        //the series link to product already exist but we need to update the current link because it's not the same
                        UpdateSeriesDorratecMountingOffsetLink(env, checkResults["id"][0], id[i], mountingOffsetId);
                    }
                    else
                    {
                        CreateNewSeriesDorratecMountingOffsetLink(env, id[i], mountingOffsetId);
                    }

                    // Set after each processed id, so true means the last processed id succeeded.
                    successfullUploadStatus = true;
                }
                catch
                {
                    // Also overwrites any true from earlier ids, so a late failure makes the whole
                    // call report false.
                    successfullUploadStatus = false;
                    Debug.Log($"Something went wrong with uploading series id:{id[i]}");
                    break;
                }
            }

            DisconnectMySQL();
            return successfullUploadStatus;
        }

        //Checking for dorratec media base id's linked to this product (id is the product id)
        private static List<string> CheckForExistingDorratecMediaInProducts(ENVIRONMENT env, string productId)
        {
            var getDorratecIdFromProducts = RequestQueries.CheckProductDorratecMediaByProductId(env, productId);
            List<string> resultList = new List<string>();
            var result = SqlCheck(getDorratecIdFromProducts);
            if (result.ContainsKey("dorratecMediaId"))
            {
                // The list is the one held in SqlCheck's map, not a copy.
                resultList = result["dorratecMediaId"];
            }
            return resultList;
        }

        //Checking for dorratec media base id's linked to this series (id is the series id)
        private static Dictionary<string, List<string>> CheckForExistingDorratecMediaInSeries(ENVIRONMENT env, string seriesId)
        {
            return SqlCheck(RequestQueries.CheckSeriesDorratecMediaBySeries(env, seriesId));
        }

        /// <summary>
        /// True when the base row with this id has a type equal to the given platform. The
        /// comparison is exact and case-sensitive, and an unknown id gives false.
        /// </summary>
        private static bool CheckForExistingDorratecMediaBasesByIdAndPlatform(ENVIRONMENT env, string id, string type)
        {
            var checkForBase = RequestQueries.CheckDorratecMediaBaseById(env, id);
            List<string> resultList = new List<string>();

            var result = SqlCheck(checkForBase);
            if (result.ContainsKey("type"))
            {
                resultList = result["type"];
            }

            return resultList.Contains(type);
        }

        /// <summary>
        /// Returns every base id recorded for this bundle and version, across all platforms;
        /// platform filtering is left to the caller.
        /// </summary>
        private static List<string> CheckForExistingDorratecMediaBasesByBundleInfo(ENVIRONMENT env, string assetBundle, string assetBundleVersion)
        {
            var checkForBase = RequestQueries.CheckDorratecMediaBaseByBundleInfo(env, assetBundle, assetBundleVersion);
            List<string> resultList = new List<string>();

            var result = SqlCheck(checkForBase);
            if (result.ContainsKey("id"))
            {
                resultList = result["id"];
            }

            return resultList;
        }

        /// <summary>
        /// Inserts a base row and returns its id by re-querying rows with the same type, bundle and
        /// version and taking the last one returned. If that query returns no rows, the "id"
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private static string InsertIntoDorratecMediaBase(ENVIRONMENT env, string type, string assetBundle, string assetBundleVersion)
        {
            SqlAction(RequestQueries.InsertIntoDorratecMediaBase(env, type, assetBundle, assetBundleVersion));

            var temp = SqlCheck(RequestQueries.CheckDorratecMediaBase(env, type, assetBundle, assetBundleVersion));
            Debug.Log($"<color=#22CC00>Add dorratec media for <color=#CCAAFF>{temp["id"][temp["id"].Count - 1]}</color> on </color>" +
                    $"{type} \n " +
                    $"SQL Query: <color=#15EEFF> {RequestQueries.InsertIntoDorratecMediaBase(env, type, assetBundle, assetBundleVersion)} </color>");

            // With duplicate rows for the same triple, the last row in result order is taken as
            // the new one.
            return temp["id"][temp["id"].Count - 1];
        }

        /// <summary>
        /// Rewrites base id with the given values, then re-reads by those values and returns the
        /// last matching id, which may differ from id when duplicates exist.
        /// </summary>
        private static string UpdateDorratecMediaBase(ENVIRONMENT env, string id, string type, string assetBundle, string assetBundleVersion)
        {
            SqlAction(RequestQueries.UpdateDorratecMediaBase(env, id, type, assetBundle, assetBundleVersion));

            var temp = SqlCheck(RequestQueries.CheckDorratecMediaBase(env, type, assetBundle, assetBundleVersion));
            Debug.Log($"<color=#22CC00>Add dorratec media for <color=#CCAAFF>{temp["id"][temp["id"].Count - 1]}</color> on </color>" +
                    $"{type} \n " +
                    $"SQL Query: <color=#15EEFF> {RequestQueries.UpdateDorratecMediaBase(env, id, type, assetBundle, assetBundleVersion)} </color>");

            return temp["id"][temp["id"].Count - 1];
        }

        /// <summary>
        /// Inserts the series-to-base link, then re-reads the series' links only to log the last
        /// one.
        /// </summary>
        private static void CreateNewSeriesDorratecMediaLink(ENVIRONMENT env, string seriesId, string dorratecMediaId)
        {
            SqlAction(RequestQueries.InsertIntoSeriesDorratecMediaLink(env, seriesId, dorratecMediaId));

            var result = SqlCheck(RequestQueries.CheckSeriesDorratecMediaBySeries(env, seriesId));
            // Indexing every column by the "id" count is valid because SqlCheck adds one value per
            // column for each row, so all lists have the same length.
            Debug.Log($"<color=#CCAAFF>{result["id"][result["id"].Count - 1]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["seriesId"][result["id"].Count - 1]}</color> to <color=#CCAAFF>{result["dorratecMediaId"][result["id"].Count - 1]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.InsertIntoSeriesDorratecMediaLink(env, seriesId, dorratecMediaId)} </color>");
        }

        /// <summary>
        /// previousMediaId tells the update query which of the series' links to repoint to
        /// dorratecMediaId.
        /// </summary>
        private static void UpdateSeriesDorratecMediaLink(ENVIRONMENT env, string seriesId, string dorratecMediaId, string previousMediaId)
        {
            SqlAction(RequestQueries.UpdateSeriesDorratecMedia(env, seriesId, dorratecMediaId, previousMediaId));

            var result = SqlCheck(RequestQueries.CheckSeriesDorratecMediaBySeries(env, seriesId));
            Debug.Log($"<color=#CCAAFF>{result["id"][result["id"].Count - 1]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["seriesId"][result["id"].Count - 1]}</color> to <color=#CCAAFF>{result["dorratecMediaId"][result["id"].Count - 1]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.UpdateSeriesDorratecMedia(env, seriesId, dorratecMediaId, previousMediaId)} </color>");
        }

        /// <summary>
        /// Product counterpart of CreateNewSeriesDorratecMediaLink; the read-back is used only for
        /// logging.
        /// </summary>
        private static void CreateNewProductDorratecMediaLink(ENVIRONMENT env, string productId, string dorratecMediaId)
        {
            SqlAction(RequestQueries.InsertIntoProductDorratecMediaLink(env, productId, dorratecMediaId));

            var result = SqlCheck(RequestQueries.CheckProductDorratecMediaByProductId(env, productId));
            Debug.Log($"<color=#CCAAFF>{result["id"][result["id"].Count - 1]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["productId"][result["id"].Count - 1]}</color> to <color=#CCAAFF>{result["dorratecMediaId"][result["id"].Count - 1]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.InsertIntoProductDorratecMediaLink(env, productId, dorratecMediaId)} </color>");
        }

        /// <summary>
        /// One query repoints the media links of all products in the series to dorratecMediaId, as
        /// UpdateSeriesDorratecMedia's last step.
        /// </summary>
        private static void UpdateAllProductsInSeries(ENVIRONMENT env, string seriesId, string dorratecMediaId)
        {
            SqlAction(RequestQueries.UpdateProductLinksInSeries(env, seriesId, dorratecMediaId));
            Debug.Log($"<color=#CCAAFF>SQL Query:</color> <color=#15EEFF> {RequestQueries.UpdateProductLinksInSeries(env, seriesId, dorratecMediaId)} </color>");
        }

        /// <summary>
        /// Returns the raw mounting-offset link rows for a product, or an empty map when it has
        /// none.
        /// </summary>
        private static Dictionary<string, List<string>> CheckForExistingDorratecMountingOffsetsInProducts(ENVIRONMENT env, string productId)
        {
            return SqlCheck(RequestQueries.CheckProductDorratecMountingOffsetsByProductId(env, productId));
        }

        /// <summary>
        /// Returns the raw mounting-offset link rows for a series. The upload methods read "id" and
        /// "dorratecMountingOffsetsId" from it.
        /// </summary>
        private static Dictionary<string, List<string>> CheckForExistingDorratecMountingOffsetsInSeries(ENVIRONMENT env, string seriesId)
        {
            return SqlCheck(RequestQueries.CheckSeriesDorratecMountingOffsetsBySeries(env, seriesId));
        }

        /// <summary>
        /// Returns the offset row with this id, as a column map.
        /// </summary>
        private static Dictionary<string, List<string>> CheckForExistingDorratecMountingOffsetsBasesById(ENVIRONMENT env, string id)
        {
            return SqlCheck(RequestQueries.CheckDorratecMountingOffsetsBaseById(env, id));
        }

        /// <summary>
        /// Every value defaults to null, so callers can omit trailing fields; the upload methods
        /// always pass all nine.
        /// </summary>
        private static void InsertMountingOffsets(ENVIRONMENT env, string mountHeight = null, string handicapHeight = null, string childHeight = null, string mountTop = null, string mountUnder = null, string mountCountertop = null, string OBCHeight = null, string ADAHeight = null, string NBCHeight = null)
        {
            SqlAction(RequestQueries.InsertMountingOffsets(env, mountHeight, handicapHeight, childHeight, mountTop, mountUnder, mountCountertop, OBCHeight, ADAHeight, NBCHeight));
        }

        /// <summary>
        /// Returns the first offset row id matching all nine values, or null when none matches.
        /// Callers treat null as "insert first".
        /// </summary>
        private static string GetIdForMountingOffsets(ENVIRONMENT env, string mountHeight, string handicapHeight, string childHeight, string mountTop, string mountUnder, string mountCountertop, string OBCHeight, string ADAHeight, string NBCHeight)
        {
            var result = SqlCheck(RequestQueries.CheckDorratecMountingOffsetBase(env, mountHeight, handicapHeight, childHeight, mountTop, mountUnder, mountCountertop, OBCHeight, ADAHeight, NBCHeight));
            if (result.ContainsKey("id"))
            {
                return result["id"][0];
            }
            return null;
        }

        /// <summary>
        /// Inserts a series-to-offset link and returns the id of the last link row read back for
        /// the series. The name-based upload treats a non-empty result as success.
        /// </summary>
        private static string CreateNewSeriesDorratecMountingOffsetLink(ENVIRONMENT env, string seriesId, string dorratecMountingOffsetsId)
        {
            SqlAction(RequestQueries.InsertIntoSeriesMountingOffsetsLink(env, seriesId, dorratecMountingOffsetsId));

            var result = SqlCheck(RequestQueries.CheckSeriesDorratecMountingOffsetsBySeries(env, seriesId));
            Debug.Log($"<color=#CCAAFF>{result["id"][result["id"].Count - 1]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["seriesId"][result["id"].Count - 1]}</color> to <color=#CCAAFF>{result["dorratecMountingOffsetsId"][result["id"].Count - 1]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.InsertIntoSeriesMountingOffsetsLink(env, seriesId, dorratecMountingOffsetsId)} </color>");

            return result["id"][result["id"].Count - 1];
        }

        /// <summary>
        /// Repoints link row id to dorratecMountingOffsetsId and returns that row's id as read back
        /// by id, so index 0 is the only row.
        /// </summary>
        private static string UpdateSeriesDorratecMountingOffsetLink(ENVIRONMENT env, string id, string seriesId, string dorratecMountingOffsetsId)
        {
            SqlAction(RequestQueries.UpdateSeriesMountingOffsetsLink(env, id, seriesId, dorratecMountingOffsetsId));

            var result = SqlCheck(RequestQueries.CheckSeriesDorratecMountingOffsetsById(env, id));

            Debug.Log($"<color=#CCAAFF>{result["id"][0]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["seriesId"][0]}</color> to <color=#CCAAFF>{result["dorratecMountingOffsetsId"][0]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.UpdateSeriesMountingOffsetsLink(env, id, seriesId, dorratecMountingOffsetsId)} </color>");

            return result["id"][0];
        }

        /// <summary>
        /// Product counterpart of CreateNewSeriesDorratecMountingOffsetLink, returning the last
        /// link id read back for the product.
        /// </summary>
        private static string CreateNewProductDorratecMountingOffsetLink(ENVIRONMENT env, string productId, string dorratecMountingOffsetsId)
        {
            SqlAction(RequestQueries.InsertIntoProductMountingOffsetsLink(env, productId, dorratecMountingOffsetsId));

            var result = SqlCheck(RequestQueries.CheckProductDorratecMountingOffsetsByProductId(env, productId));
            Debug.Log($"<color=#CCAAFF>{result["id"][result["id"].Count - 1]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["productId"][result["id"].Count - 1]}</color> to <color=#CCAAFF>{result["dorratecMountingOffsetsId"][result["id"].Count - 1]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.InsertIntoProductMountingOffsetsLink(env, productId, dorratecMountingOffsetsId)} </color>");

            return result["id"][result["id"].Count - 1];
        }

        /// <summary>
        /// Product counterpart of UpdateSeriesDorratecMountingOffsetLink, addressed by the link row
        /// id.
        /// </summary>
        private static string UpdateProductDorratecMountingOffsetLink(ENVIRONMENT env, string id, string productId, string dorratecMountingOffsetsId)
        {
            SqlAction(RequestQueries.UpdateProductMountingOffsetsLink(env, id, productId, dorratecMountingOffsetsId));

            var result = SqlCheck(RequestQueries.CheckProductDorratecMountingOffsetsById(env, id));

            Debug.Log($"<color=#CCAAFF>{result["id"][0]} </color>" +
                $"<color=#22CC00>Linking <color=#CCAAFF>{result["productId"][0]}</color> to <color=#CCAAFF>{result["dorratecMountingOffsetsId"][0]}</color> </color> \n" +
                $"SQL Query: <color=#15EEFF> {RequestQueries.UpdateProductMountingOffsetsLink(env, id, productId, dorratecMountingOffsetsId)} </color>");

            return result["id"][0];
        }

        /// <summary>
        /// Creates and opens a new connection for env and a blank command on it, replacing both
        /// shared fields. If Open fails, its exception leaves this method and the caller's
        /// operation does not run.
        /// </summary>
        public static void ConnectToMySQL(ENVIRONMENT env)
        {
            connection = new MySqlConnection(connStr(env));
            Debug.Log("Connecting to MySQL...  (ง°ل͜°)ง");
            connection.Open();
            // The command text starts empty; each SqlQuery supplies the text through Bind before
            // execution.
            cmd = new MySqlCommand("", connection);

            try
            {
                Debug.Log("<color=#5a8fe6> Connected to MySQL (ง°ل͜°)ง </color>");
            }
            catch (MySqlException ex)
            {
                Debug.Log(ex.ToString() + "<color=red> Error connecting to MySQL</color>");
            }
        }

        /// <summary>
        /// Closes only an open connection. Calling it twice, or before any connect, just logs.
        /// </summary>
        public static void DisconnectMySQL()
        {
            if (connection != null && connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
            Debug.Log("Connection closed");
        }

        /// <summary>
        /// Runs a query whose rows are not needed (insert or update) on the shared command and
        /// closes the reader at once, so the next query can use the same connection.
        /// </summary>
        private static void SqlAction(SqlQuery command)
        {
            var sqlCommand = command;
            Debug.Log("<color=#22CC00>Calling action:</color> <color=#15EEFF> " + sqlCommand + " </color>");
            sqlCommand.Bind(cmd);
            cmd.CommandType = System.Data.CommandType.Text;
            var reader = cmd.ExecuteReader();
            Debug.Log("<color=#22CC00>Executed action:</color> <color=#15EEFF> " + sqlCommand + " </color>");
            reader.Close();
        }

        /// <summary>
        /// Runs a query and collects every row into a map of column name to values in row order.
        /// Example: rows (id=5, type=A) and (id=7, type=B) give {"id":["5","7"], "type":["A","B"]}.
        /// No rows give an empty map with no keys, which is why callers use ContainsKey before
        /// indexing.
        /// </summary>
        private static Dictionary<string, List<string>> SqlCheck(SqlQuery command)
        {
            Dictionary<string, List<string>> res = new Dictionary<string, List<string>> { };

            var sqlCommand = command;
            Debug.Log("<color=#22CC00>Making call:</color> <color=#15CCEE> " + sqlCommand + " </color>");
            sqlCommand.Bind(cmd);
            cmd.CommandType = System.Data.CommandType.Text;
            var reader = cmd.ExecuteReader();

            string res1 = "";
            int fieldCount = 0;
            while (reader.Read())
            {
                // Holds the column count of the last row read, and 0 when there are no rows; it is
                // what the log reports.
                fieldCount = reader.FieldCount;

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    res1 += $"\n{reader.GetName(i)} : {reader[i]}";

                    if (res.ContainsKey(reader.GetName(i)))
                    {
                        // DBNull.ToString() returns an empty string, so NULL columns are stored as
                        // "" rather than null.
                        res[reader.GetName(i)].Add(reader[i].ToString());
                    }
                    else
                    {
                        // The first row creates each column's list, so every list ends up with
                        // exactly one entry per row.
                        res.Add(reader.GetName(i), new List<string> { { reader[i].ToString() } });
                    }
                }
            }

            Debug.Log($"<color=#5a8fe6> Found {fieldCount} : " + res1 + "</color>");
            // Must be closed before the shared command runs another query on this connection.
            reader.Close();
            return res;
        }
    }
}
