// Stand-in for SQL Server, which does not run here: speaks TDS 7.4 on 127.0.0.1, at the port given on the command line,
// enough for System.Data.SqlClient with a plain connection string (no encryption). The data lives in SQLite:
// statements that SQLite also takes run as they are; CREATE PROCEDURE name @p type, ... AS <statement> is kept
// and run, with the call's parameters bound by name, when the procedure is called.
// usage: dotnet SqlServerStub.dll PORT [SQLITE_FILE]
using System.Net;
using System.Net.Sockets;
using SqlServerStub;

if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: SqlServerStub PORT [SQLITE_FILE]");
    return 2;
}

// Without a file of its own, each start begins with an empty database.
string file = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), $"ixderio-sqlserver-{port}.db");
if (args.Length == 1) File.Delete(file);
var database = new Database(file);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{port}");

while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() =>
    {
        try
        {
            using (client)
            using (var session = new Session(client.GetStream(), database))
                session.Run();
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or SocketException)
        {
            // The client went away.
        }
    }) { IsBackground = true }.Start();
}
