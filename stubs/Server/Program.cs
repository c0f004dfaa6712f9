// Stand-in for the web services the items call: `dotnet run --project stubs/Server -- [port]` (default 5080)
// starts StubServer on 127.0.0.1, prints its URL and serves until killed.
var server = Server.StubServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
Console.WriteLine(server.Url);
Thread.Sleep(Timeout.Infinite);
