// Part of the SQL Server stand-in: the typed values of RPC parameters and result columns.
using System.Globalization;
using System.Text;

namespace SqlServerStub;

public enum ColumnKind { TinyInt, SmallInt, Int, BigInt, Bit, DateTime, Float, NVarChar, VarBinary }

public static class TypedValue
{
    static readonly DateTime SqlEpoch = new(1900, 1, 1);

    /// <summary>Reads a parameter's TYPE_INFO and value, as SqlClient sends them.</summary>
    public static object Read(TdsBuffer b)
    {
        byte type = b.Byte();
        switch (type)
        {
            case 0x26: // INTN
            {
                b.Byte();
                return b.Byte() switch { 0 => null, 1 => (object)b.Byte(), 2 => (short)b.UShort(), 4 => b.Int(), _ => (long)b.ULong() };
            }
            case 0x68: // BITN
                b.Byte();
                return b.Byte() == 0 ? null : b.Byte() != 0;
            case 0x6D: // FLTN
                b.Byte();
                return b.Byte() switch { 0 => null, 4 => (object)(double)BitConverter.ToSingle(b.Bytes(4)), _ => BitConverter.ToDouble(b.Bytes(8)) };
            case 0x6F: // DATETIMN
            {
                b.Byte();
                switch (b.Byte())
                {
                    case 0: return null;
                    case 4: return SqlEpoch.AddDays(b.UShort()).AddMinutes(b.UShort());
                    default:
                        int days = b.Int();
                        uint ticks = b.UInt();
                        return SqlEpoch.AddDays(days).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300));
                }
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                b.Byte(); b.Byte();
                byte scale = b.Byte();
                int length = b.Byte();
                if (length == 0) return null;
                bool positive = b.Byte() == 1;
                byte[] mantissa = b.Bytes(length - 1);
                decimal value = (decimal)new System.Numerics.BigInteger(mantissa, isUnsigned: true) / (decimal)Math.Pow(10, scale);
                return positive ? value : -value;
            }
            case 0xE7: case 0xA7: // NVARCHAR, VARCHAR
            {
                ushort maxLength = b.UShort();
                // The collation is skipped, so VARCHAR and TEXT are decoded as Latin-1 whatever
                // code page it names, unlike SQL Server.
                b.Bytes(5);
                byte[] bytes = maxLength == 0xFFFF ? b.Plp() : ShortLengthBytes(b);
                return bytes == null ? null : (type == 0xE7 ? Encoding.Unicode : Encoding.Latin1).GetString(bytes);
            }
            case 0xA5: case 0xAD: // VARBINARY, BINARY
            {
                ushort maxLength = b.UShort();
                return maxLength == 0xFFFF ? b.Plp() : ShortLengthBytes(b);
            }
            case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
            {
                b.Int();
                if (type != 0x22) b.Bytes(5);
                int length = b.Int();
                if (length < 0) return null;
                byte[] bytes = b.Bytes(length);
                return type == 0x22 ? bytes : (type == 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(bytes);
            }
            default:
                // Other parameter types, such as UNIQUEIDENTIFIER, MONEYN or DATETIME2N, are not
                // read here, though SQL Server takes them.
                throw new NotSupportedException($"TDS parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    static byte[] ShortLengthBytes(TdsBuffer b)
    {
        ushort length = b.UShort();
        return length == 0xFFFF ? null : b.Bytes(length);
    }

    /// <summary>The SQL Server type of a column, from its declared type, else from its first value.</summary>
    public static ColumnKind KindOf(string declaredType, object firstValue)
    {
        string type = (declaredType ?? "").ToLowerInvariant();
        if (type.Contains("bigint")) return ColumnKind.BigInt;
        if (type.Contains("smallint")) return ColumnKind.SmallInt;
        if (type.Contains("tinyint")) return ColumnKind.TinyInt;
        if (type.Contains("bit") || type.Contains("bool")) return ColumnKind.Bit;
        if (type == "integer") return ColumnKind.BigInt;
        if (type.Contains("int")) return ColumnKind.Int;
        // DATE, TIME and DATETIME2-like declarations all become DATETIME, with its 1/300 second
        // precision; SQL Server sends each as its own type.
        if (type.Contains("date") || type.Contains("time")) return ColumnKind.DateTime;
        if (type.Contains("char") || type.Contains("text") || type.Contains("clob")) return ColumnKind.NVarChar;
        if (type.Contains("binary") || type.Contains("blob") || type.Contains("image")) return ColumnKind.VarBinary;
        // Decimal, numeric and money columns are sent as FLOAT, where SQL Server sends DECIMAL,
        // NUMERIC or MONEY values.
        if (type.Contains("real") || type.Contains("floa") || type.Contains("doub") || type.Contains("dec") || type.Contains("num") || type.Contains("money")) return ColumnKind.Float;
        return firstValue switch
        {
            long => ColumnKind.BigInt,
            double => ColumnKind.Float,
            byte[] => ColumnKind.VarBinary,
            _ => ColumnKind.NVarChar,
        };
    }

    public static void WriteTypeInfo(TokenWriter t, ColumnKind kind)
    {
        switch (kind)
        {
            case ColumnKind.TinyInt: t.Byte(0x26); t.Byte(1); break;
            case ColumnKind.SmallInt: t.Byte(0x26); t.Byte(2); break;
            case ColumnKind.Int: t.Byte(0x26); t.Byte(4); break;
            case ColumnKind.BigInt: t.Byte(0x26); t.Byte(8); break;
            case ColumnKind.Bit: t.Byte(0x68); t.Byte(1); break;
            case ColumnKind.DateTime: t.Byte(0x6F); t.Byte(8); break;
            case ColumnKind.Float: t.Byte(0x6D); t.Byte(8); break;
            // Every text and binary column is described as a MAX type and sent in PLP chunks,
            // whatever its declared length; SQL Server sends the column's declared type and
            // length.
            case ColumnKind.NVarChar: t.Byte(0xE7); t.UShort(0xFFFF); t.Bytes(TokenWriter.Collation); break;
            case ColumnKind.VarBinary: t.Byte(0xA5); t.UShort(0xFFFF); break;
        }
    }

    /// <summary>Writes a SQLite value as a row value of the column's type.</summary>
    public static void WriteValue(TokenWriter t, ColumnKind kind, object value)
    {
        if (value == null || value is DBNull)
        {
            if (kind is ColumnKind.NVarChar or ColumnKind.VarBinary) t.Plp(null);
            else t.Byte(0);
            return;
        }

        switch (kind)
        {
            case ColumnKind.TinyInt: t.Byte(1); t.Byte((byte)Convert.ToInt64(value)); break;
            case ColumnKind.SmallInt: t.Byte(2); t.UShort((ushort)Convert.ToInt16(value)); break;
            case ColumnKind.Int: t.Byte(4); t.Int(Convert.ToInt32(value)); break;
            case ColumnKind.BigInt: t.Byte(8); t.Long(Convert.ToInt64(value)); break;
            case ColumnKind.Bit: t.Byte(1); t.Byte((byte)(ToBoolean(value) ? 1 : 0)); break;
            case ColumnKind.Float: t.Byte(8); t.Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(value, CultureInfo.InvariantCulture))); break;
            case ColumnKind.DateTime:
            {
                DateTime date = value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture) : Convert.ToDateTime(value);
                t.Byte(8);
                t.Int((date.Date - SqlEpoch).Days);
                t.UInt((uint)Math.Round(date.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                break;
            }
            case ColumnKind.NVarChar: t.Plp(Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture))); break;
            case ColumnKind.VarBinary: t.Plp(value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture))); break;
        }
    }

    static bool ToBoolean(object value) => value is string text ? text is "1" or "true" or "True" : Convert.ToInt64(value) != 0;
}
