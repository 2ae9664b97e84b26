/*
 * Flattens an object graph into a new DataTable row by walking each bound property path from the
 * entity. The row is added even if some paths could not be followed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxdeRio.Core.Data.Abstraction.Reflection;

namespace IxdeRio.Core.Data.Extensions
{
    public static class DbEntityExtensions
    {
        public static void FillDataRow<T>(this T entity, Dictionary<PropertyPath, DataColumn> propertyBindings, DataTable table)
        {
            DataRow row = table.NewRow();
            
            foreach(PropertyPath propPath in propertyBindings.Keys)
            {
                object matchedEntity = entity;

                // Walks every step but the leaf: for a path Customer.Address.City it reads
                // Customer, then Address, and City is read afterwards from Address.
                foreach (var prop in propPath.Path.Take(propPath.Path.Count - 1))
                {
                    matchedEntity = prop.GetValue(matchedEntity, null);

                    if (matchedEntity == null)
                    {
                        // A null on the way stops the walk, and the column for this path keeps its
                        // default value.
                        break;
                    }
                }

                if (matchedEntity != null)
                {
                    object propValue = propPath.LeafProperty.GetValue(matchedEntity, null);

                    DataColumn targetColumn = propertyBindings[propPath];

                    // A null leaf value is stored as DBNull.Value.
                    row[targetColumn] = propValue ?? DBNull.Value;
                }
            }

            table.Rows.Add(row);
        }
    }
}
