using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using MySql.Data.MySqlClient;
using StandinServer;
using UnityEngine;

/// <summary>
/// What the tests share: one server stand-in in this process (the programs reach it through
/// STANDIN_REDIRECT), a persistent-data folder of their own, the host loop, the catalogue database.
/// </summary>
static class TestHost
{
    public const string User = "designer@northwind.example";
    public const string Password = "Spec-Builder-1";

    static WebApplication server;

    public static Store Server
    {
        get
        {
            if (server == null)
            {
                server = ServerApp.Start();
                Environment.SetEnvironmentVariable("STANDIN_REDIRECT", ServerApp.Address(server));
                string data = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);
                Environment.SetEnvironmentVariable("STANDIN_PERSISTENT_DATA", data);
                if (Environment.GetEnvironmentVariable("CATALOGUE_DB") == null)
                    Environment.SetEnvironmentVariable("CATALOGUE_DB", "Server=127.0.0.1;Port=3306;User ID=catalogue;Password=catalogue;Database=catalogue");
            }
            return ServerApp.StoreOf(server);
        }
    }

    /// <summary>
    /// Starts the asset tool as `start --asset-tool` does, as a new process would: no objects, and
    /// ATApplication's static registry empty. Returns what it printed until idle.
    /// </summary>
    public static string StartAssetTool()
    {
        _ = Server;
        EngineHost.Reset();
        var registry = (IDictionary)typeof(ATApplication).GetField("registeredInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        registry.Clear();
        return Host.Load("AssetToolScene");
    }

    /// <summary>Console commands through the host loop; what they printed.</summary>
    public static string Run(params string[] lines) => string.Concat(lines.Select(Host.Execute));

    /// <summary>Presses the scene's button of that name (its handler's, as the scene names it) on or under the object.</summary>
    public static void Click(Component on, string button) =>
        on.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == button).onClick.Invoke();

    public static string LogIn(string password = Password) => Run(
        "set ATLogin.UserName " + User,
        "set ATLogin.Password " + password,
        "call ATLogin.OnLoginButtonClicked",
        "wait");
}

/// <summary>The catalogue database (CATALOGUE_DB): tests empty it and seed their own rows.</summary>
static class Catalogue
{
    static readonly string[] Tables = { "series", "product", "dorratecMedia", "seriesDorratecMedia", "productDorratecMedia",
        "dorratecMountingOffsets", "seriesDorratecMountingOffsets", "productDorratecMountingOffsets" };

    public static void Clear()
    {
        _ = TestHost.Server;
        foreach (var table in Tables) Exec("DELETE FROM " + table);
    }

    /// <summary>Runs SQL with values bound to @p0, @p1...; the first column of its rows, comma-separated.</summary>
    public static string Exec(string sql, params object[] values)
    {
        using var connection = new MySqlConnection(Environment.GetEnvironmentVariable("CATALOGUE_DB"));
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        using var reader = command.ExecuteReader();
        var rows = new System.Collections.Generic.List<string>();
        while (reader.Read()) rows.Add(reader[0].ToString());
        return string.Join(",", rows);
    }
}
