/*
 * Builds a DbParameterInfo named after a DataColumn and typed through ToDbType. Value stays unset
 * because InsertFromDataTable binds each parameter to the same-named column.
 */
using System.Data;

namespace IxdeRio.Core.Data.Extensions
{
    public static class DataColumnExtensions
    {
        public static DbParameterInfo CreateParameterInfo(this DataColumn column)
        {
            DbParameterInfo param = new DbParameterInfo()
                                        {
                                            Name = column.ColumnName,
                                            Type = column.DataType.ToDbType()
                                        };

            return param;
        }
    }
}
