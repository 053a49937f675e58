/*
 * Builds parameterized MySQL statements for the catalogue's series, product, media and
 * mounting-offset tables, each returned as a SqlQuery whose text holds only @-named placeholders.
 * The values travel separately as MySqlParameter objects, made once in the SqlQuery constructor.
 * Bind copies text and parameters onto a MySqlCommand and clears what an earlier statement left
 * there, so one command can run many of these queries in turn. Check methods only read, and Insert
 * and Update methods only write. An insert returns no id, so the new row has to be found again
 * with the matching check, and several checks therefore sort by id.
 */
using System.Linq;
using MySql.Data.MySqlClient;

namespace DORRATEC.NetworkService {
    /// <summary>
    /// An SQL statement and the values it takes as parameters. Prints as the statement followed by
    /// its values, for the logs.
    /// </summary>
    public class SqlQuery {
        /// <summary>
        /// The statement exactly as sent. Values are never spliced into it, so quotes or semicolons
        /// in a value cannot change the SQL.
        /// </summary>
        public readonly string Text;
        /// <summary>
        /// One parameter per (name, value) pair, in the order given. The same array goes to every
        /// command this query is bound to.
        /// </summary>
        public readonly MySqlParameter[] Parameters;

        /// <summary>
        /// With no values, params gives an empty array, so Bind and ToString still work for a
        /// statement without placeholders.
        /// </summary>
        public SqlQuery(string text, params (string name, object value)[] values) {
            Text = text;
            // MySqlParameter infers its type from the value. Every factory below passes strings,
            // so ids and heights go to the server as text, and the server does any conversion when
            // comparing them with the columns.
            Parameters = values.Select(v => new MySqlParameter(v.name, v.value)).ToArray();
        }

        /// <summary>
        /// Gives the command this statement and its parameters.
        /// </summary>
        public void Bind(MySqlCommand command) {
            command.CommandText = Text;
            // Parameters from the previous statement bound to a reused command would otherwise
            // stay in its collection next to the new ones.
            command.Parameters.Clear();
            command.Parameters.AddRange(Parameters);
        }

        public override string ToString() {
            // Example: CheckSeriesById(env, "12") prints as "SELECT id, name FROM series WHERE id
            // = @seriesId [@seriesId = '12']". A null value prints as NULL without quotes. The
            // quotes are only for reading and are not escaped, so the line is not runnable SQL.
            return Text + " [" + string.Join(", ", Parameters.Select(p => p.ParameterName + " = " + (p.Value == null ? "NULL" : "'" + p.Value + "'"))) + "]";
        }
    }

    /// <summary>
    /// The catalogue database's SQL (tables in catalogue.sql), as SqlRequest calls it. The env
    /// argument is not used: the connection decides the database. Rows come ordered by id, since
    /// SqlRequest takes the last row of a check as the row it has just inserted. test_status 4 is
    /// AssetPipelineConfig.DB_Test_Status.DORRATECReady.
    /// </summary>
    public static partial class RequestQueries {
        /// <summary>
        /// Nothing here makes a name unique, so several rows can match, and they come back lowest
        /// id first. No match gives no rows rather than an error.
        /// </summary>
        public static SqlQuery CheckSeriesByName(ENVIRONMENT env, string name) {
            return new SqlQuery("SELECT id, status, draft, test_status, pimStatus FROM series WHERE name = @name ORDER BY id",
                ("@name", name));
        }

        /// <summary>
        /// Gives no row when the id does not exist.
        /// </summary>
        public static SqlQuery CheckSeriesById(ENVIRONMENT env, string seriesId) {
            return new SqlQuery("SELECT id, name FROM series WHERE id = @seriesId",
                ("@seriesId", seriesId));
        }

        public static SqlQuery CheckProductByProductNumber(ENVIRONMENT env, string productNumber) {
            return new SqlQuery("SELECT id, seriesId, status, draft, test_status, pimStatus FROM product WHERE productNumber = @productNumber ORDER BY id",
                ("@productNumber", productNumber));
        }

        /// <summary>
        /// Only ever sets the flag to 1; no statement here clears it. An unknown id changes zero
        /// rows and raises no error.
        /// </summary>
        public static SqlQuery UpdateSeriesSmartAssetBool(ENVIRONMENT env, string seriesId) {
            return new SqlQuery("UPDATE series SET smartAssets = 1 WHERE id = @seriesId",
                ("@seriesId", seriesId));
        }

        /// <summary>
        /// As with the product version below, an unknown id silently updates nothing.
        /// </summary>
        public static SqlQuery UpdateSeriesStatusToDORRATECReady(ENVIRONMENT env, string seriesId) {
            return new SqlQuery("UPDATE series SET test_status = 4 WHERE id = @seriesId",
                ("@seriesId", seriesId));
        }

        public static SqlQuery UpdateProductStatusToDORRATECReady(ENVIRONMENT env, string productId) {
            return new SqlQuery("UPDATE product SET test_status = 4 WHERE id = @productId",
                ("@productId", productId));
        }

        /// <summary>
        /// The three media lookups differ only in their filters: by id, by bundle and version of
        /// any type, and by type, bundle and version together. They use =, which never matches
        /// NULL, so a null bundle or version finds no row here (unlike the &lt;=&gt; lookup of
        /// mounting offsets below).
        /// </summary>
        public static SqlQuery CheckDorratecMediaBaseById(ENVIRONMENT env, string id) {
            return new SqlQuery("SELECT id, type, assetBundle, assetBundleVersion FROM dorratecMedia WHERE id = @id",
                ("@id", id));
        }

        public static SqlQuery CheckDorratecMediaBaseByBundleInfo(ENVIRONMENT env, string assetBundle, string assetBundleVersion) {
            return new SqlQuery("SELECT id, type, assetBundle, assetBundleVersion FROM dorratecMedia WHERE assetBundle = @assetBundle AND assetBundleVersion = @assetBundleVersion ORDER BY id",
                ("@assetBundle", assetBundle), ("@assetBundleVersion", assetBundleVersion));
        }

        public static SqlQuery CheckDorratecMediaBase(ENVIRONMENT env, string type, string assetBundle, string assetBundleVersion) {
            return new SqlQuery("SELECT id, type, assetBundle, assetBundleVersion FROM dorratecMedia WHERE type = @type AND assetBundle = @assetBundle AND assetBundleVersion = @assetBundleVersion ORDER BY id",
                ("@type", type), ("@assetBundle", assetBundle), ("@assetBundleVersion", assetBundleVersion));
        }

        /// <summary>
        /// Does not check for an existing row with the same values. Calling it twice leaves two
        /// identical rows, which CheckDorratecMediaBase then returns in id order.
        /// </summary>
        public static SqlQuery InsertIntoDorratecMediaBase(ENVIRONMENT env, string type, string assetBundle, string assetBundleVersion) {
            return new SqlQuery("INSERT INTO dorratecMedia (type, assetBundle, assetBundleVersion) VALUES (@type, @assetBundle, @assetBundleVersion)",
                ("@type", type), ("@assetBundle", assetBundle), ("@assetBundleVersion", assetBundleVersion));
        }

        /// <summary>
        /// Overwrites all three columns of the row with that id at once, so a caller changing one
        /// of them must pass the current values of the others.
        /// </summary>
        public static SqlQuery UpdateDorratecMediaBase(ENVIRONMENT env, string id, string type, string assetBundle, string assetBundleVersion) {
            return new SqlQuery("UPDATE dorratecMedia SET type = @type, assetBundle = @assetBundle, assetBundleVersion = @assetBundleVersion WHERE id = @id",
                ("@id", id), ("@type", type), ("@assetBundle", assetBundle), ("@assetBundleVersion", assetBundleVersion));
        }

        /// <summary>
        /// A series can hold several media links, one row each, lowest link id first.
        /// </summary>
        public static SqlQuery CheckSeriesDorratecMediaBySeries(ENVIRONMENT env, string seriesId) {
            return new SqlQuery("SELECT id, seriesId, dorratecMediaId FROM seriesDorratecMedia WHERE seriesId = @seriesId ORDER BY id",
                ("@seriesId", seriesId));
        }

        public static SqlQuery InsertIntoSeriesDorratecMediaLink(ENVIRONMENT env, string seriesId, string dorratecMediaId) {
            return new SqlQuery("INSERT INTO seriesDorratecMedia (seriesId, dorratecMediaId) VALUES (@seriesId, @dorratecMediaId)",
                ("@seriesId", seriesId), ("@dorratecMediaId", dorratecMediaId));
        }

        /// <summary>
        /// Repoints only the series' link that currently targets previousMediaId, leaving links to
        /// other media alone. If no such link exists, nothing changes and no link is created.
        /// </summary>
        public static SqlQuery UpdateSeriesDorratecMedia(ENVIRONMENT env, string seriesId, string dorratecMediaId, string previousMediaId) {
            return new SqlQuery("UPDATE seriesDorratecMedia SET dorratecMediaId = @dorratecMediaId WHERE seriesId = @seriesId AND dorratecMediaId = @previousMediaId",
                ("@seriesId", seriesId), ("@dorratecMediaId", dorratecMediaId), ("@previousMediaId", previousMediaId));
        }

        public static SqlQuery CheckProductDorratecMediaByProductId(ENVIRONMENT env, string productId) {
            return new SqlQuery("SELECT id, productId, dorratecMediaId FROM productDorratecMedia WHERE productId = @productId ORDER BY id",
                ("@productId", productId));
        }

        public static SqlQuery InsertIntoProductDorratecMediaLink(ENVIRONMENT env, string productId, string dorratecMediaId) {
            return new SqlQuery("INSERT INTO productDorratecMedia (productId, dorratecMediaId) VALUES (@productId, @dorratecMediaId)",
                ("@productId", productId), ("@dorratecMediaId", dorratecMediaId));
        }

        /// <summary>
        /// Links every product of the series to the media: a product's link to media of the same
        /// platform (type) moves to it, and a product without one gets a new link.
        /// </summary>
        public static SqlQuery UpdateProductLinksInSeries(ENVIRONMENT env, string seriesId, string dorratecMediaId) {
            // Both statements sit in one command text and share the two parameters, and the UPDATE
            // runs first. Example: product A links to media 5 of type X, product B to media 6 of
            // type Y, and the new media 7 is of type X. The UPDATE moves A's link to 7. The INSERT
            // then skips A, which already links to 7, and adds a link to 7 for B (keeping its link
            // to 6) and for any product with no link. Running it again changes nothing further.
            return new SqlQuery(
                "UPDATE productDorratecMedia AS link JOIN product ON product.id = link.productId " +
                "JOIN dorratecMedia AS linked ON linked.id = link.dorratecMediaId JOIN dorratecMedia AS media ON media.id = @dorratecMediaId " +
                "SET link.dorratecMediaId = media.id WHERE product.seriesId = @seriesId AND linked.type = media.type; " +
                "INSERT INTO productDorratecMedia (productId, dorratecMediaId) SELECT product.id, @dorratecMediaId FROM product " +
                "WHERE product.seriesId = @seriesId AND NOT EXISTS " +
                "(SELECT 1 FROM productDorratecMedia AS link WHERE link.productId = product.id AND link.dorratecMediaId = @dorratecMediaId)",
                ("@seriesId", seriesId), ("@dorratecMediaId", dorratecMediaId));
        }

        /// <summary>
        /// &lt;=&gt; is MySQL's null-safe equality: NULL &lt;=&gt; NULL is true, whereas = would
        /// match nothing. All nine columns must match, so a row is found only for exactly this
        /// combination. Example: mountHeight "40" with the other eight null matches only rows whose
        /// mountHeight is 40 and whose other eight columns are all NULL.
        /// </summary>
        public static SqlQuery CheckDorratecMountingOffsetBase(ENVIRONMENT env, string mountHeight, string handicapHeight, string childHeight, string mountTop, string mountUnder, string mountCountertop, string OBCHeight, string ADAHeight, string NBCHeight) {
            return new SqlQuery("SELECT id FROM dorratecMountingOffsets WHERE mountHeight <=> @mountHeight AND handicapHeight <=> @handicapHeight AND childHeight <=> @childHeight " +
                "AND mountTop <=> @mountTop AND mountUnder <=> @mountUnder AND mountCountertop <=> @mountCountertop " +
                "AND OBCHeight <=> @OBCHeight AND ADAHeight <=> @ADAHeight AND NBCHeight <=> @NBCHeight ORDER BY id",
                ("@mountHeight", mountHeight), ("@handicapHeight", handicapHeight), ("@childHeight", childHeight),
                ("@mountTop", mountTop), ("@mountUnder", mountUnder), ("@mountCountertop", mountCountertop),
                ("@OBCHeight", OBCHeight), ("@ADAHeight", ADAHeight), ("@NBCHeight", NBCHeight));
        }

        /// <summary>
        /// Inserts even when an identical row exists. The &lt;=&gt; check above returns any such
        /// duplicates lowest id first.
        /// </summary>
        public static SqlQuery InsertMountingOffsets(ENVIRONMENT env, string mountHeight, string handicapHeight, string childHeight, string mountTop, string mountUnder, string mountCountertop, string OBCHeight, string ADAHeight, string NBCHeight) {
            return new SqlQuery("INSERT INTO dorratecMountingOffsets (mountHeight, handicapHeight, childHeight, mountTop, mountUnder, mountCountertop, OBCHeight, ADAHeight, NBCHeight) " +
                "VALUES (@mountHeight, @handicapHeight, @childHeight, @mountTop, @mountUnder, @mountCountertop, @OBCHeight, @ADAHeight, @NBCHeight)",
                ("@mountHeight", mountHeight), ("@handicapHeight", handicapHeight), ("@childHeight", childHeight),
                ("@mountTop", mountTop), ("@mountUnder", mountUnder), ("@mountCountertop", mountCountertop),
                ("@OBCHeight", OBCHeight), ("@ADAHeight", ADAHeight), ("@NBCHeight", NBCHeight));
        }

        /// <summary>
        /// Reads all nine offsets of one row back by id. No row is returned for an unknown id.
        /// </summary>
        public static SqlQuery CheckDorratecMountingOffsetsBaseById(ENVIRONMENT env, string id) {
            return new SqlQuery("SELECT id, mountHeight, handicapHeight, childHeight, mountTop, mountUnder, mountCountertop, OBCHeight, ADAHeight, NBCHeight FROM dorratecMountingOffsets WHERE id = @id",
                ("@id", id));
        }

        /// <summary>
        /// Lists a series' offset links, lowest link id first; a series may have none or several.
        /// </summary>
        public static SqlQuery CheckSeriesDorratecMountingOffsetsBySeries(ENVIRONMENT env, string seriesId) {
            return new SqlQuery("SELECT id, seriesId, dorratecMountingOffsetsId FROM seriesDorratecMountingOffsets WHERE seriesId = @seriesId ORDER BY id",
                ("@seriesId", seriesId));
        }

        public static SqlQuery CheckSeriesDorratecMountingOffsetsById(ENVIRONMENT env, string id) {
            return new SqlQuery("SELECT id, seriesId, dorratecMountingOffsetsId FROM seriesDorratecMountingOffsets WHERE id = @id",
                ("@id", id));
        }

        public static SqlQuery InsertIntoSeriesMountingOffsetsLink(ENVIRONMENT env, string seriesId, string dorratecMountingOffsetsId) {
            return new SqlQuery("INSERT INTO seriesDorratecMountingOffsets (seriesId, dorratecMountingOffsetsId) VALUES (@seriesId, @dorratecMountingOffsetsId)",
                ("@seriesId", seriesId), ("@dorratecMountingOffsetsId", dorratecMountingOffsetsId));
        }

        /// <summary>
        /// Rewrites both columns of the link row with that id, so it can also move the link to
        /// another series.
        /// </summary>
        public static SqlQuery UpdateSeriesMountingOffsetsLink(ENVIRONMENT env, string id, string seriesId, string dorratecMountingOffsetsId) {
            return new SqlQuery("UPDATE seriesDorratecMountingOffsets SET seriesId = @seriesId, dorratecMountingOffsetsId = @dorratecMountingOffsetsId WHERE id = @id",
                ("@id", id), ("@seriesId", seriesId), ("@dorratecMountingOffsetsId", dorratecMountingOffsetsId));
        }

        /// <summary>
        /// Lists a product's offset links, lowest link id first.
        /// </summary>
        public static SqlQuery CheckProductDorratecMountingOffsetsByProductId(ENVIRONMENT env, string productId) {
            return new SqlQuery("SELECT id, productId, dorratecMountingOffsetsId FROM productDorratecMountingOffsets WHERE productId = @productId ORDER BY id",
                ("@productId", productId));
        }

        public static SqlQuery CheckProductDorratecMountingOffsetsById(ENVIRONMENT env, string id) {
            return new SqlQuery("SELECT id, productId, dorratecMountingOffsetsId FROM productDorratecMountingOffsets WHERE id = @id",
                ("@id", id));
        }

        public static SqlQuery InsertIntoProductMountingOffsetsLink(ENVIRONMENT env, string productId, string dorratecMountingOffsetsId) {
            return new SqlQuery("INSERT INTO productDorratecMountingOffsets (productId, dorratecMountingOffsetsId) VALUES (@productId, @dorratecMountingOffsetsId)",
                ("@productId", productId), ("@dorratecMountingOffsetsId", dorratecMountingOffsetsId));
        }

        /// <summary>
        /// Like the series version, it sets both columns by link id and can move the link to
        /// another product.
        /// </summary>
        public static SqlQuery UpdateProductMountingOffsetsLink(ENVIRONMENT env, string id, string productId, string dorratecMountingOffsetsId) {
            return new SqlQuery("UPDATE productDorratecMountingOffsets SET productId = @productId, dorratecMountingOffsetsId = @dorratecMountingOffsetsId WHERE id = @id",
                ("@id", id), ("@productId", productId), ("@dorratecMountingOffsetsId", dorratecMountingOffsetsId));
        }
    }
}
