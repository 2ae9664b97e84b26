// Part of the SQL Server stand-in: TDS packets and tokens (MS-TDS), as System.Data.SqlClient uses them.
using System.Text;

namespace SqlServerStub;

public static class PacketType
{
    public const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
}

/// <summary>Reads whole messages (one or more packets) from the client.</summary>
public sealed class PacketReader(Stream stream)
{
    public (byte Type, byte[] Data) ReadMessage()
    {
        var data = new MemoryStream();
        byte type;
        bool last;
        do
        {
            byte[] header = ReadExactly(8);
            type = header[0];
            // Only the end-of-message status bit is read. The reset-connection bits that SqlClient
            // sets on a reused pooled connection are ignored, so no session state is reset as SQL
            // Server would reset it.
            last = (header[1] & 0x01) != 0;
            int length = (header[2] << 8) | header[3];
            data.Write(ReadExactly(length - 8));
        } while (!last);
        return (type, data.ToArray());
    }

    byte[] ReadExactly(int count)
    {
        var buffer = new byte[count];
        stream.ReadExactly(buffer, 0, count);
        return buffer;
    }
}

/// <summary>Reads the little-endian fields of a message.</summary>
public sealed class TdsBuffer(byte[] data, int position = 0)
{
    public int Position = position;
    public int Length => data.Length;
    public bool AtEnd => Position >= data.Length;
    public byte Peek() => data[Position];
    public byte Byte() => data[Position++];
    public ushort UShort() { ushort v = BitConverter.ToUInt16(data, Position); Position += 2; return v; }
    public int Int() { int v = BitConverter.ToInt32(data, Position); Position += 4; return v; }
    public uint UInt() { uint v = BitConverter.ToUInt32(data, Position); Position += 4; return v; }
    public ulong ULong() { ulong v = BitConverter.ToUInt64(data, Position); Position += 8; return v; }
    public byte[] Bytes(int count) { byte[] v = data[Position..(Position + count)]; Position += count; return v; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(Byte());

    /// <summary>Skips the ALL_HEADERS that start SQL batches and RPC requests.</summary>
    public void SkipAllHeaders() => Position += BitConverter.ToInt32(data, Position);

    /// <summary>Reads a partially length-prefixed value; null for PLP_NULL.</summary>
    public byte[] Plp()
    {
        ulong total = ULong();
        if (total == ulong.MaxValue) return null;
        var value = new MemoryStream();
        for (uint chunk = UInt(); chunk != 0; chunk = UInt())
            value.Write(Bytes((int)chunk));
        return value.ToArray();
    }
}

/// <summary>Builds a response message of tokens and sends it as packets.</summary>
public sealed class TokenWriter
{
    /// <summary>
    /// The packet size is fixed and announced at login whatever the client asked for; SQL Server
    /// takes the client's requested size.
    /// </summary>
    public const int PacketSize = 4096;
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // Latin1_General_CI_AS

    readonly MemoryStream buffer = new();

    public void Byte(byte value) => buffer.WriteByte(value);
    public void UShort(int value) => buffer.Write(BitConverter.GetBytes((ushort)value));
    public void Int(int value) => buffer.Write(BitConverter.GetBytes(value));
    public void UInt(uint value) => buffer.Write(BitConverter.GetBytes(value));
    public void Long(long value) => buffer.Write(BitConverter.GetBytes(value));
    public void Bytes(byte[] value) => buffer.Write(value);
    public void BVarChar(string value) { Byte((byte)value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }
    public void UsVarChar(string value) { UShort(value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }

    public void Plp(byte[] value)
    {
        if (value == null) { Long(-1); return; }
        Long(value.Length);
        if (value.Length > 0) { UInt((uint)value.Length); Bytes(value); }
        UInt(0);
    }

    /// <summary>Writes a token whose body is preceded by its USHORT length.</summary>
    public void Token(byte token, Action<TokenWriter> body)
    {
        var inner = new TokenWriter();
        body(inner);
        Byte(token);
        UShort((int)inner.buffer.Length);
        Bytes(inner.buffer.ToArray());
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue) => Token(0xE3, t =>
    {
        t.Byte(type);
        t.Byte((byte)newValue.Length); t.Bytes(newValue);
        t.Byte((byte)oldValue.Length); t.Bytes(oldValue);
    });

    public void EnvChange(byte type, string newValue, string oldValue) => Token(0xE3, t =>
    {
        t.Byte(type);
        t.BVarChar(newValue);
        t.BVarChar(oldValue);
    });

    public void Done(byte token, ushort status, long rowCount)
    {
        Byte(token);
        UShort(status);
        UShort(0);
        Long(rowCount);
    }

    public void Error(string message) => Token(0xAA, t =>
    {
        t.Int(50000);
        t.Byte(1);
        t.Byte(16);
        t.UsVarChar(message);
        t.BVarChar("IxdeRio SQL Server stand-in");
        t.BVarChar("");
        t.Int(1);
    });

    public void Send(Stream stream)
    {
        byte[] data = buffer.ToArray();
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length == data.Length;
            // The SPID field of the header is always 0, where SQL Server puts the session's ID.
            stream.Write([PacketType.TabularResult, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0]);
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
        stream.Flush();
    }
}
