// Stands in for the app's backend: runs the server on --urls / ASPNETCORE_URLS, default http://127.0.0.1:5000.
await Syriria.Server.ServerHost.Build(args).RunAsync();
