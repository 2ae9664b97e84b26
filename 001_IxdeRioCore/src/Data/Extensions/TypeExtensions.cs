/*
 * Reads DbEntity table mappings from types and maps CLR types to ADO.NET DbType values. Attribute
 * lookups pass inherit false, so a subclass of a tagged class counts as untagged. ToDbType matches
 * exact types only and falls back to String.
 */
using System;
using System.Data;
using IxdeRio.Core.Data.Abstraction.Reflection.Attributes;

namespace IxdeRio.Core.Data.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsDbEntity(this Type entityType)
        {
            object[] attrs = entityType.GetCustomAttributes(typeof(DbEntity), false);
            return (attrs != null) && (attrs.Length > 0);
        }

        /// <summary>
        /// Returns the TableName of the class's DbEntity attribute, or null when the class has
        /// none.
        /// </summary>
        public static string GetTableNameFromDbEntity(this Type entityType)
        {
            object[] attrs = entityType.GetCustomAttributes(typeof(DbEntity), false);

            if (attrs != null && attrs.Length > 0)
            {
                return (entityType.GetCustomAttributes(typeof (DbEntity), false)[0] as DbEntity).TableName;
            }

            return null;
        }

        /// <summary>
        /// Matching is by exact type, so int? and enums are not matched and map to String.
        /// </summary>
        public static DbType ToDbType(this Type type)
        {
            if (type == typeof(DateTime)) return DbType.DateTime;
            if (type == typeof(Int16)) return DbType.Int16;
            if (type == typeof(Int32)) return DbType.Int32;
            if (type == typeof(Int64)) return DbType.Int64;
            if (type == typeof(Boolean)) return DbType.Boolean;
            if (type == typeof(Byte)) return DbType.Byte;
            if (type == typeof(Decimal)) return DbType.Decimal;
            if (type == typeof(Double)) return DbType.Double;
            if (type == typeof(Guid)) return DbType.Guid;
            if (type == typeof(Byte[])) return DbType.Binary;
            if (type == typeof(String)) return DbType.String;

            return DbType.String;
        }
    }
}
