// Stand-in for the remote REST server: entry point, `dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080`.
StandinServer.ServerApp.Build(args, quiet: false).Run();
