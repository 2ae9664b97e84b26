// Part of the SQL Server stand-in: runs statements and stored procedures in SQLite and answers with their results.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

public sealed class Database
{
    /// <summary>
    /// Procedures are kept only in this process's memory, not in the SQLite file, and a second
    /// CREATE replaces the first. The declared parameter list is matched but never used. SQL Server
    /// stores procedures in the database and refuses a name already taken.
    /// </summary>
    static readonly Regex CreateProcedure = new(@"^\s*CREATE\s+PROC(?:EDURE)?\s+(?<name>[\w.\[\]]+)(?<parameters>.*?)\s+AS\s+(?<body>.+)$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    readonly string connectionString;
    readonly ConcurrentDictionary<string, string> procedures = new(StringComparer.OrdinalIgnoreCase);

    public Database(string file)
    {
        connectionString = new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString();
    }

    public SqliteConnection Open()
    {
        var connection = new SqliteConnection(connectionString);
        connection.Open();
        return connection;
    }

    /// <summary>Runs a stored procedure kept by CREATE PROCEDURE, its parameters bound by name.</summary>
    public bool ExecuteProcedure(SqliteConnection connection, string name, List<(string Name, object Value)> parameters, TokenWriter response)
    {
        if (name != null && procedures.TryGetValue(ProcedureKey(name), out string body))
            return Execute(connection, body, parameters, response, 0xFF);

        response.Error($"Could not find stored procedure '{name}'.");
        return true;
    }

    /// <summary>
    /// Runs a statement (or keeps a procedure), writing each result set and a DONE token (or DONEINPROC) per result;
    /// returns true when it failed, after writing the error.
    /// </summary>
    public bool Execute(SqliteConnection connection, string sql, IReadOnlyList<(string Name, object Value)> parameters, TokenWriter response, byte doneToken)
    {
        const ushort More = 0x01, Count = 0x10, Error = 0x02;
        Match procedure = CreateProcedure.Match(sql);
        if (procedure.Success)
        {
            procedures[ProcedureKey(procedure.Groups["name"].Value)] = procedure.Groups["body"].Value;
            response.Done(doneToken, More, 0);
            return false;
        }

        try
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name.StartsWith('@') ? name : "@" + name, value ?? DBNull.Value);

            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount > 0)
                    response.Done(doneToken, More | Count, WriteResultSet(reader, response));
            } while (reader.NextResult());

            if (reader.RecordsAffected >= 0)
                response.Done(doneToken, More | Count, reader.RecordsAffected);
            return false;
        }
        catch (SqliteException e)
        {
            response.Error(e.Message);
            response.Done(doneToken, More | Error, 0);
            return true;
        }
    }

    static int WriteResultSet(SqliteDataReader reader, TokenWriter response)
    {
        var rows = new List<object[]>();
        string[] declaredTypes = new string[reader.FieldCount];
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            if (rows.Count == 0)
                for (int i = 0; i < row.Length; i++) declaredTypes[i] = reader.GetDataTypeName(i);
            rows.Add(row);
        }
        if (rows.Count == 0)
            for (int i = 0; i < declaredTypes.Length; i++) declaredTypes[i] = TryGetDataTypeName(reader, i);

        var kinds = new ColumnKind[reader.FieldCount];
        response.Byte(0x81); // COLMETADATA
        response.UShort(kinds.Length);
        for (int i = 0; i < kinds.Length; i++)
        {
            kinds[i] = TypedValue.KindOf(declaredTypes[i], rows.Select(r => r[i]).FirstOrDefault(v => v is not DBNull));
            response.UInt(0);
            response.UShort(0x0001); // nullable
            TypedValue.WriteTypeInfo(response, kinds[i]);
            response.BVarChar(reader.GetName(i));
        }

        foreach (object[] row in rows)
        {
            response.Byte(0xD1); // ROW
            for (int i = 0; i < kinds.Length; i++)
                TypedValue.WriteValue(response, kinds[i], row[i]);
        }
        return rows.Count;
    }

    static string TryGetDataTypeName(SqliteDataReader reader, int ordinal)
    {
        try { return reader.GetDataTypeName(ordinal); }
        catch (InvalidOperationException) { return null; }
    }

    /// <summary>
    /// Brackets and any "dbo." are dropped and case is ignored, so dbo.[P] and p are one procedure;
    /// SQL Server resolves schema and name as identifiers.
    /// </summary>
    static string ProcedureKey(string name) => name.Replace("[", "").Replace("]", "").Replace("dbo.", "", StringComparison.OrdinalIgnoreCase);
}
