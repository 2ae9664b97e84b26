/*
 * Attribute naming the database column of one property; DbEngine uses the name to create insert
 * columns and to find columns in query results.
 */
using System;

namespace IxdeRio.Core.Data.Abstraction.Reflection.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DbEntityField : Attribute
    {
        private readonly string fieldName;

        public DbEntityField(string fieldName)
        {
            this.fieldName = fieldName;
        }

        #region Properties

        public string FieldName
        {
            get { return fieldName; }
        }

        #endregion Properties
    }
}
