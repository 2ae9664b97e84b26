// Part of the SQL Server stand-in: one client connection, from PRELOGIN to its requests.
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

public sealed class Session(Stream stream, Database database) : IDisposable
{
    const ushort SpExecuteSql = 10;

    readonly PacketReader reader = new(stream);
    readonly SqliteConnection connection = database.Open();
    long transactionId;

    public void Run()
    {
        while (true)
        {
            var (type, data) = reader.ReadMessage();
            var response = new TokenWriter();
            switch (type)
            {
                case PacketType.PreLogin: PreLogin(response); break;
                case PacketType.Login7: Login(response); break;
                case PacketType.SqlBatch: Batch(new TdsBuffer(data), response); break;
                case PacketType.Rpc: Rpc(new TdsBuffer(data), response); break;
                case PacketType.TransactionManager: Transaction(new TdsBuffer(data), response); break;
                case PacketType.Attention: response.Done(0xFD, 0x20, 0); break;
                default: throw new IOException($"unsupported TDS packet type {type}");
            }
            response.Send(stream);
        }
    }

    // PRELOGIN: version 15.0.2000, encryption not supported, no MARS.
    static void PreLogin(TokenWriter response)
    {
        (byte Option, byte[] Data)[] options =
        [
            (0, [15, 0, 0x07, 0xD0, 0, 0]),
            (1, [2]),
            (2, [0]),
            (3, []),
            (4, [0]),
        ];
        int offset = options.Length * 5 + 1;
        foreach (var (option, data) in options)
        {
            response.Byte(option);
            response.Byte((byte)(offset >> 8)); response.Byte((byte)offset);
            response.Byte((byte)(data.Length >> 8)); response.Byte((byte)data.Length);
            offset += data.Length;
        }
        response.Byte(0xFF);
        foreach (var (_, data) in options)
            response.Bytes(data);
    }

    // LOGIN7: the user and password are taken as given.
    static void Login(TokenWriter response)
    {
        response.EnvChange(1, "master", "master");
        response.EnvChange(7, TokenWriter.Collation, []);
        response.EnvChange(4, TokenWriter.PacketSize.ToString(), TokenWriter.PacketSize.ToString());
        response.Token(0xAD, t =>
        {
            t.Byte(1);
            t.Bytes([0x74, 0x00, 0x00, 0x04]);
            t.BVarChar("Microsoft SQL Server");
            t.Bytes([15, 0, 0x07, 0xD0]);
        });
        response.Done(0xFD, 0, 0);
    }

    void Batch(TdsBuffer request, TokenWriter response)
    {
        request.SkipAllHeaders();
        string sql = request.Unicode((request.Length - request.Position) / 2);
        bool failed = database.Execute(connection, sql, [], response, 0xFD);
        response.Done(0xFD, (ushort)(failed ? 0x02 : 0x00), 0);
    }

    void Rpc(TdsBuffer request, TokenWriter response)
    {
        request.SkipAllHeaders();
        ushort nameLength = request.UShort();
        // Of the well-known procedure IDs, only sp_executesql is known here. Any other, such as
        // sp_prepexec, gives a null name and a not-found error, whereas SQL Server runs them.
        string procedure = nameLength == 0xFFFF ? (request.UShort() == SpExecuteSql ? "sp_executesql" : null) : request.Unicode(nameLength);
        request.UShort(); // option flags

        var parameters = new List<(string Name, object Value)>();
        while (!request.AtEnd && request.Peek() < 0x80)
        {
            string name = request.BVarChar();
            request.Byte(); // status flags
            parameters.Add((name, TypedValue.Read(request)));
        }

        bool failed;
        if (procedure == "sp_executesql")
            failed = database.Execute(connection, (string)parameters[0].Value, parameters.Skip(2).ToList(), response, 0xFF);
        else
            failed = database.ExecuteProcedure(connection, procedure, parameters, response);

        // The return status is always 0 here; SQL Server sends the value the procedure returned.
        response.Byte(0x79); // RETURNSTATUS
        response.Int(0);
        response.Done(0xFE, (ushort)(failed ? 0x02 : 0x00), 0);
    }

    // Transaction manager requests: begin, commit and rollback of a local transaction.
    void Transaction(TdsBuffer request, TokenWriter response)
    {
        request.SkipAllHeaders();
        byte[] descriptor = BitConverter.GetBytes(transactionId);
        switch (request.UShort())
        {
            // The isolation level and name that a begin request carries are ignored, unlike SQL
            // Server, which applies them.
            case 5:
                Run("BEGIN");
                descriptor = BitConverter.GetBytes(++transactionId);
                response.EnvChange(8, descriptor, []);
                break;
            case 7:
                Run("COMMIT");
                response.EnvChange(9, [], descriptor);
                break;
            case 8:
                Run("ROLLBACK");
                response.EnvChange(10, [], descriptor);
                break;
            default:
                response.Error("Only local transactions are supported.");
                break;
        }
        response.Done(0xFD, 0, 0);
    }

    void Run(string sql)
    {
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    public void Dispose() => connection.Dispose();
}
