// SQL Server stand-in, not SQL Server: runs the TDS stand-in as its own process on 127.0.0.1.
// Usage: dotnet run --project stubs/SqlServer -- PORT [seed.xml]
using SqlServerStandIn;

var server = new TdsServer(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
server.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}");
await Task.Delay(Timeout.Infinite);
