/*
 * Mapping attributes: DbEntity tags a class with a database table name that TypeExtensions reads,
 * and DbEntityFieldsContainer tags a property. Neither is inherited or repeatable.
 */
using System;

namespace IxdeRio.Core.Data.Abstraction.Reflection.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DbEntityFieldsContainer : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DbEntity : Attribute
    {
        readonly string tableName;

        public DbEntity(string tableName)
        {
            this.tableName = tableName;
        }

        public string TableName
        {
            get { return tableName; }
        }
    }
}
