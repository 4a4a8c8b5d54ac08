// Stand-in for the SQL Server holding the WMS procedures, which can't run here:
// listens on 127.0.0.1, on the port given as the first argument (default 1433).
using SqlServerStandIn;

using var server = new TdsServer(args.Length > 0 ? int.Parse(args[0]) : 1433);
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}");
await Task.Delay(Timeout.Infinite);
