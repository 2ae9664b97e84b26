/*
 * Maps classes marked as database entities to and from ADO.NET DataTables through reflection over
 * the DbEntityField and DbEntityFieldsContainer attributes. Both directions first build a
 * dictionary from PropertyPath, the chain of properties from the entity root to a leaf, to a
 * DataColumn. The insert side creates new columns named after the attributes, and the select side
 * looks up the columns a stored procedure returned. Inserts fill one DataTable row per entity and
 * pass the table to DataSetHelper, generating an insert statement and parameters when no procedure
 * name is given. Selects rebuild one object per row, creating intermediate objects along each path
 * as needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using IxdeRio.Core.Data.ADO;
using IxdeRio.Core.Data.Abstraction.Reflection;
using IxdeRio.Core.Data.Abstraction.Reflection.Attributes;
using IxdeRio.Core.Data.Extensions;
using IxdeRio.Core.Extensions;

namespace IxdeRio.Core.Data.Abstraction
{
    /// <summary>
    /// Keeps only the connection string between calls; each public method creates and disposes its
    /// own DataSetHelper with it.
    /// </summary>
    public class DbEngine
    {
        #region Variables

        private readonly string connectionString;

        #endregion Variables

        #region Constructors

        public DbEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #endregion Constructors

        #region Methods

        #region Insert

        #region InsertEntities<T>(List<T> entities, string storedProcName, DbParameterInfo[] parameters)

        /// <summary>
        /// Returns false without touching the database when T yields no bindings; otherwise returns
        /// what InsertFromDataTable reports. When storedProcName is null, any parameters passed in
        /// are replaced by generated ones, so custom parameters only take effect together with a
        /// custom procedure name.
        /// </summary>
        public bool InsertEntities<T>(List<T> entities,
                                      string storedProcName = null,
                                      DbParameterInfo[] parameters = null)
        {
            var result = false;
            var entityType = typeof (T);

            // Is a database entity ?
            if (!entityType.IsDbEntity())
            {
                // A plain Exception is thrown, so callers cannot catch this case by a more
                // specific type.
                throw new Exception(string.Format("Type {0} is not a database entity. Make shure that it is decorated with DbEntity() attribute.", entityType));
            }

            // Create bindings between properties from T instances and DataColumns
            var entityBindings = ExtractBindingsForInsert<T>();

            // ExtractBindingsForInsert can return null, hence the null check next to the empty
            // check.
            if (entityBindings != null && entityBindings.Count > 0)
            {
                // The DataColumn objects stored in the bindings become the table's own columns.
                // This works because a DataColumn can belong to only one DataTable and
                // ExtractBindingsForInsert creates fresh columns on every call.
                var table = GetTableSchema(entityBindings);

                entities.ForEach(e => e.FillDataRow(entityBindings, table));

                using (var helper = new DataSetHelper(connectionString))
                {
                    // Generate dynamic stored proc and parameters ?
                    if (storedProcName == null)
                    {
                        // 1. Create insert statement
                        var query = new SqlQueryBuilder();
                        // The table columns, the statement's column list and the parameter list
                        // all come from enumerating the same bindings dictionary, so they line up
                        // in the same order.
                        storedProcName = query.CreateInsert(entityType.GetTableNameFromDbEntity(), entityBindings.Select(b => b.Value).ToList());

                        // 2. Create ADO.Net parameters
                        parameters = entityBindings.Select(b => b.Value.CreateParameterInfo()).ToArray();
                    }

                    result = helper.InsertFromDataTable(storedProcName, table, parameters);
                }
            }

            return result;
        }

        #endregion InsertEntities<T>(List<T> entities, string storedProcName, DbParameterInfo[] parameters)

        #region GetTableSchema(Dictionary<PropertyPath, DataColumn> propertyBindings)

        /// <summary>
        /// Turns the bindings into an empty DataTable typed after the leaf properties, unwrapping
        /// Nullable&lt;T&gt; because DataColumn.DataType does not accept nullable value types.
        /// Example: a leaf of type int? gives an int column, and a string leaf stays string.
        /// </summary>
        private DataTable GetTableSchema(Dictionary<PropertyPath, DataColumn> propertyBindings)
        {
            var result = new DataTable();

            foreach (var key in propertyBindings.Keys)
            {
                var column = propertyBindings[key];

                column.DataType = Nullable.GetUnderlyingType(key.LeafProperty.PropertyType) ?? key.LeafProperty.PropertyType;
                result.Columns.Add(column);
            }

            return result;
        }

        #endregion GetTableSchema(Dictionary<PropertyPath, DataColumn> propertyBindings)

        #endregion Insert

        #region Select

        #region GetEntities<T>(string storedProcName, params DbParameterInfo[] parameters)

        /// <summary>
        /// Returns null, not an empty list, when the procedure yields no table or no rows, so
        /// callers must check for null. Properties whose DbEntityField name has no matching result
        /// column keep the values their constructors give them.
        /// </summary>
        public List<T> GetEntities<T>(string storedProcName, params DbParameterInfo[] parameters)
        {
            var entityType = typeof (T);

            // Is a database entity ?
            if (!entityType.IsDbEntity())
            {
                throw new Exception(String.Format("Type {0} is not a database entity. Make shure that it is marked with class attribute DbEntity().", entityType));
            }

            DataTable resultTable = null;

            // Query data result.
            using (var helper = new DataSetHelper(connectionString))
            {
                // The helper is disposed before mapping starts; the DataTable already holds the
                // rows in memory, so mapping needs no open connection.
                resultTable = helper.GetDataTable(storedProcName, parameters);
            }

            // No results found ?
            if (resultTable == null ||
                resultTable.Rows == null ||
                resultTable.Rows.Count == 0)
            {
                return null;
            }

            // Create bindings between properties from T instances and DataColumns
            var propertyBindings = GetBindings<T>(resultTable.Columns);

            // For list.
            var result = new List<T>();
            foreach (DataRow row in resultTable.Rows)
            {
                var entity = GetEntity<T>(row, propertyBindings);
                result.Add(entity);
            }

            return result;
        }

        #endregion GetEntities<T>(string storedProcName, params DbParameterInfo[] parameters)

        #region GetEntity<T>(DataRow row, Dictionary<PropertyPath, DataColumn> propertyBindings)

        /// <summary>
        /// T and every intermediate property type on a path are created with
        /// Activator.CreateInstance, so they need parameterless constructors. Example: for the path
        /// [Address, City] on a new entity, Address is null, so a new Address is created and
        /// assigned, and then City on it receives the row value.
        /// </summary>
        private T GetEntity<T>(DataRow row, Dictionary<PropertyPath, DataColumn> propertyBindings)
        {
            var result = Activator.CreateInstance<T>();

            // Set properties.
            foreach (var path in propertyBindings.Keys)
            {
                // Navigate node for node inside the bound entitiy and create all instances lazily.
                var currentObject = (object) result;
                // Take(Count - 1) visits every property except the leaf; for a one-element path
                // the loop does nothing and the leaf is set directly on the entity.
                foreach (var property in path.Path.Take(path.Path.Count - 1))
                {
                    var propertyType = property.PropertyType;
                    var propertyValue = property.GetValue(currentObject, null);

                    if (propertyValue == null)
                    {
                        propertyValue = Activator.CreateInstance(propertyType);
                        property.SetValue(currentObject, propertyValue, null);
                    }

                    currentObject = propertyValue;
                }

                // Get column value for the property.
                var column = propertyBindings[path];
                var value = row[column];

                // Normalize column.
                NormalizeDbEntityFieldValue(ref value);

                // Set value in tree leaf-node.
                path.Path.Last()
                    .SetValue(currentObject, value, null);
            }

            return result;
        }

        #endregion GetEntity<T>(DataRow row, Dictionary<PropertyPath, DataColumn> propertyBindings)

        #region ExtractBindingsForInsert<T>()

        /// <summary>
        /// Collects a binding for each DbEntityField property of T and descends into
        /// DbEntityFieldsContainer properties. A top-level property whose type is a database entity
        /// with a different table name is skipped, so only members of T's own table take part in
        /// the insert.
        /// </summary>
        private Dictionary<PropertyPath, DataColumn> ExtractBindingsForInsert<T>()
        {
            var dict = new Dictionary<PropertyPath, DataColumn>();
            var type = typeof (T);

            // Get all public instance properties in T.
            var properties = type.GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

            // No properties ?
            if (properties == null)
            {
                dict = null;
            }

            var tableName = type.GetTableNameFromDbEntity();

            foreach (var property in properties)
            {
                var propertyIsSameDbEntity = true;

                if (property.PropertyType.IsDbEntity())
                {
                    var propertyTableName = property.PropertyType.GetTableNameFromDbEntity();

                    if (!propertyTableName.Equals(tableName))
                    {
                        propertyIsSameDbEntity = false;
                    }
                }

                if (propertyIsSameDbEntity)
                {
                    // Each top-level property starts with a fresh null path, so sibling properties
                    // never share a path list.
                    PropertyPath path = null;

                    // Find bindings
                    BuildEntityBindingsDictionaryForInsert(ref dict, ref path, property);
                }
            }

            return dict;
        }

        #endregion ExtractBindingsForInsert<T>()

        #region GetBindings<T>(DataColumnCollection columns)

        /// <summary>
        /// Select-side counterpart of ExtractBindingsForInsert: it looks columns up in the result
        /// set instead of creating them, and it does not skip properties whose type maps to another
        /// table.
        /// </summary>
        private Dictionary<PropertyPath, DataColumn> GetBindings<T>(DataColumnCollection columns)
        {
            var dict = new Dictionary<PropertyPath, DataColumn>();
            var type = typeof (T);

            // Get all public instance properties in T.
            var properties = type.GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

            // No properties ?
            if (properties == null)
            {
                dict = null;
            }

            foreach (var property in properties)
            {
                PropertyPath path = null;

                // Find bindings
                FillPathsToEntityFields(ref dict, ref path, property, columns);
            }

            return dict;
        }

        #endregion GetBindings<T>(DataColumnCollection columns)

        #region FillPathsToEntityFields()

        /// <summary>
        /// Adds a binding when property has DbEntityField and the result has a column of that name.
        /// When it has DbEntityFieldsContainer, the method recurses into each public property of
        /// its type with property appended to the path, and it appends the property only once when
        /// both attributes are present. Each child gets its own clone of the path, so extending a
        /// child's path never changes the parent's key or a sibling's path.
        /// </summary>
        public void FillPathsToEntityFields(ref Dictionary<PropertyPath, DataColumn> dict,
                                            ref PropertyPath path,
                                            PropertyInfo property,
                                            DataColumnCollection columns)
        {
            DbEntityField nestedField;
            DbEntityFieldsContainer flatContainer;

            // Try get both bing attributes for current property.
            var isField = property.TryGetCustomAttribute(typeof(DbEntityField), out nestedField);
            var isFlatContainerField = property.TryGetCustomAttribute(typeof(DbEntityFieldsContainer), out flatContainer);

            if (isField)
            {
                if (path == null)
                {
                    path = new PropertyPath();
                }

                path.AddProperty(property);

                // DataColumnCollection returns null for an unknown name, so a field missing from
                // the result is skipped instead of failing.
                var column = columns[nestedField.FieldName];

                if (column != null)
                {
                    // Keys compare by reference, because PropertyPath does not override Equals or
                    // GetHashCode, so two distinct paths never collide even when they list the
                    // same properties.
                    dict.Add(path, column);
                }
            }

            if (isFlatContainerField)
            {
                var type = property.PropertyType;
                var properties = type.GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

                if (!isField)
                {
                    if (path == null)
                    {
                        path = new PropertyPath();
                    }

                    path.AddProperty(property);
                }

                foreach (var p in properties)
                {
                    var newPath = path == null ? null : path.Clone() as PropertyPath;

                    this.FillPathsToEntityFields(ref dict, ref newPath, p, columns);
                }
            }
        }

        #endregion FillPathsToEntityFields()

        #region BuildEntityBindingsDictionaryForInsert()

        /// <summary>
        /// Insert-side twin of FillPathsToEntityFields: it creates a new DataColumn for every
        /// DbEntityField. Inside a container, it skips children whose type is a database entity
        /// with a table name different from that of the container's type.
        /// </summary>
        public void BuildEntityBindingsDictionaryForInsert(ref Dictionary<PropertyPath, DataColumn> dict,
                                                           ref PropertyPath path,
                                                           PropertyInfo property)
        {
            var tableName = property.PropertyType.GetTableNameFromDbEntity();

            // Try get both bing attributes for current property.
            DbEntityField nestedField;
            DbEntityFieldsContainer flatContainer;
            var isField = property.TryGetCustomAttribute(typeof(DbEntityField), out nestedField);
            var isFlatContainerField = property.TryGetCustomAttribute(typeof(DbEntityFieldsContainer), out flatContainer);

            if (isField)
            {
                if (path == null)
                {
                    path = new PropertyPath();
                }

                path.AddProperty(property);

                // The column starts untyped; GetTableSchema later sets its DataType from the leaf
                // property.
                var column = new DataColumn(nestedField.FieldName);

                dict.Add(path, column);
            }

            if (isFlatContainerField)
            {
                var type = property.PropertyType;
                var properties = type.GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

                if (!isField)
                {
                    if (path == null)
                    {
                        path = new PropertyPath();
                    }

                    path.AddProperty(property);
                }

                foreach (var p in properties)
                {
                    var propertyIsSameDbEntity = true;

                    if (p.PropertyType.IsDbEntity())
                    {
                        var propertyTableName = p.PropertyType.GetTableNameFromDbEntity();

                        if (!propertyTableName.Equals(tableName))
                        {
                            propertyIsSameDbEntity = false;
                        }
                    }

                    if (propertyIsSameDbEntity)
                    {
                        var newPath = path == null ? null : path.Clone() as PropertyPath;

                        this.BuildEntityBindingsDictionaryForInsert(ref dict, ref newPath, p);
                    }
                }
            }
        }

        #endregion BuildEntityBindingsDictionaryForInsert()

        #region NormalizeDbEntityFieldValue(ref object value)

        /// <summary>
        /// Non-null values other than strings pass through unchanged; a string value such as "  abc
        /// " becomes "abc".
        /// </summary>
        private void NormalizeDbEntityFieldValue(ref object value)
        {
            // DBNull is treated as a null reference for database entities.
            if (value == DBNull.Value)
            {
                value = null;
            }
            else
            {
                var type = value.GetType();

                // Trim strings.
                if (type == typeof (string))
                {
                    var v = Convert.ToString(value);
                    v = v.Trim();

                    value = v;
                }
            }
        }

        #endregion NormalizeDbEntityFieldValue(ref object value)

        #endregion Select

        #endregion Methods
    }
}
