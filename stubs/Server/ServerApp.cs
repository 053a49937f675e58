// Stand-in for the remote REST server: builds, starts and stops the web application.
using System.Text.Json.Nodes;

namespace StandinServer;

public static class ServerApp
{
    /// <summary>
    /// Starts a server in this process on the given address ("http://127.0.0.1:0" takes a free
    /// port) and returns it once it listens; <see cref="Address"/> tells where.
    /// </summary>
    public static WebApplication Start(string url = "http://127.0.0.1:0")
    {
        var app = Build(new[] { "--urls", url }, quiet: true);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The address a started server listens on, e.g. "http://127.0.0.1:41234".</summary>
    public static string Address(WebApplication app) => app.Urls.First();

    /// <summary>The server's in-memory state (accounts, specs, the mail outbox with activation and reset keys, …).</summary>
    public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

    public static void Stop(WebApplication app)
    {
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    public static WebApplication Build(string[] args, bool quiet)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(ServerApp).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        if (quiet) builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var store = new Store();
        builder.Services.AddSingleton(store);
        var app = builder.Build();

        // One request at a time: the state is plain collections.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try
            {
                await next();
            }
            finally
            {
                gate.Release();
            }
        });

        var anyToken = app.MapGroup("").AddEndpointFilter(TokenFilter(store, userOnly: false));
        var userToken = app.MapGroup("").AddEndpointFilter(TokenFilter(store, userOnly: true));
        Routes.MapHosts(app, store);
        Routes.MapAuth(app, anyToken, userToken, store);
        Routes.MapAccount(userToken, store);
        Routes.MapSpecs(anyToken, userToken, store);
        Routes.MapProjects(anyToken, userToken, store);
        Routes.MapCatalogue(anyToken, store);
        Routes.MapFiles(anyToken, userToken, store);
        Routes.MapLists(app, store);
        app.MapFallback((HttpContext ctx) => J.Error(ctx, 404, $"no route for {ctx.Request.Method} {ctx.Request.Path}"));
        return app;
    }

    /// <summary>
    /// Checks the token header (or the same name in the query, as a browser link carries it)
    /// against the tokens issued by login and app authorize.
    /// </summary>
    static Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object>> TokenFilter(Store store, bool userOnly)
        => async (context, next) =>
        {
            var ctx = context.HttpContext;
            string token = ctx.Request.Headers[J.TokenHeader].ToString();
            if (string.IsNullOrEmpty(token)) token = ctx.Request.Query[J.TokenHeader].ToString();
            if (string.IsNullOrEmpty(token) || !store.Sessions.TryGetValue(token, out var session))
                return J.Error(ctx, 401, "missing or unknown token");
            if (userOnly && !session.IsUser)
                return J.Error(ctx, 403, "this call needs a user's token");
            ctx.Items["session"] = session;
            return await next(context);
        };

    public static Session SessionOf(HttpContext ctx) => (Session)ctx.Items["session"];
}
