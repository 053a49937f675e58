// Stand-in for the remote REST server: entry point.
var app = WebApplication.CreateBuilder(args).Build();
app.Run();
