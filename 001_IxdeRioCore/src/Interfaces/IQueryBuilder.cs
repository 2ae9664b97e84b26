/*
 * Contract for SQL text builders whose CreateInsert overloads take a table name with its columns
 * given either as DataColumns or as names.
 */
using System.Collections.Generic;
using System.Data;
using IxdeRio.Core.Data;

namespace IxdeRio.Core.Interfaces
{
    public interface IQueryBuilder
    {
        #region Properties

        string InsertStatement { get; }

        string WhereStatement { get; }

        #endregion Properties

        #region Methods

        string CreateInsert(string tableName, List<DataColumn> columns);

        string CreateInsert(string tableName, List<string> columns);

        /// <summary>
        /// Each condition carries a QueryBooleanOperator for joining and a QueryComparisonOperator
        /// for comparing.
        /// </summary>
        void AddWhereField(QueryBooleanOperator concatenationOperator,
                           string fieldName,
                           QueryComparisonOperator comparisonOperator,
                           string fieldValue,
                           bool surroundWithApices = true);

        #endregion Methods
    }
}
