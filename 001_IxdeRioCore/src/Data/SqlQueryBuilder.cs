using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxdeRio.Core.Interfaces;

namespace IxdeRio.Core.Data
{
	/// <summary>
	/// Allows the building of SQL queries.
	/// </summary>
	public class SqlQueryBuilder : IQueryBuilder
	{
		#region Private constant variables

		/// <summary>
		/// Table and column names are inserted verbatim, without quoting or escaping.
		/// </summary>
		private const string INSERT_INTO = "INSERT INTO {0} ({1})";
		private const string VALUES = "VALUES ({0})";

		#endregion

		#region Private Instance variables

		private string insertIntoClause;
		private string valuesClause;
		private string selectClause;
		private string fromClause;
		private string whereClause;

		#endregion

		#region Public Instance Methods

		#region Public Properties

		/// <summary>
		/// An insert statement.
		/// </summary>
		public string InsertStatement
		{
			// Before any CreateInsert call both clauses are null and this yields a single space.
			get { return string.Format("{0} {1}", this.insertIntoClause, this.valuesClause); }
		}

		/// <summary>
		/// A where statement.
		/// </summary>
		public string WhereStatement
		{
			// Null until the first AddWhereField call, and never reset afterwards.
			get { return this.whereClause; }
		}

		#endregion

		#region Create methods

		/// <summary>
		/// Create a SQL INSERT query.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="columns">The columns.</param>
		/// <returns>The insert statement.</returns>
		public string CreateInsert(string tableName, List<DataColumn> columns)
		{
			// Only the column names are used; column types are ignored.
			return this.CreateInsert(tableName, (from c in columns select c.ColumnName).ToList());
		}

		/// <summary>
		/// Create a SQL INSERT query.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="columns">The columns.</param>
		/// <returns>The insert statement.</returns>
		public string CreateInsert(string tableName, List<string> columns)
		{
			// Cleared first, so a call that throws on null columns leaves no statement from an
			// earlier call.
			insertIntoClause = null;
			valuesClause = null;

			string insertColumns = string.Join(",", columns);
			// Each column gets a parameter named after it; columns Id,Name on table T give "INSERT
			// INTO T (Id,Name) VALUES (@Id,@Name)".
			string insertValues = string.Join(",", (from c in columns select string.Format("@{0}", c)));

			insertIntoClause = string.Format(INSERT_INTO, tableName, insertColumns);
			valuesClause = string.Format(VALUES, insertValues);

			return this.InsertStatement;
		}

		#endregion

		#region Building methods

		/// <summary>
		/// Appends a where clause field.
		/// </summary>
		/// <param name="concatenationOperator">The concatenation operator.</param>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="comparisonOperator">The comparison operator.</param>
		/// <param name="fieldValue">The field value.</param>
		/// <param name="surroundWithApices">Indicates whether the field value should be surrounded by apices.</param>
		public void AddWhereField(QueryBooleanOperator concatenationOperator, string fieldName, QueryComparisonOperator comparisonOperator, string fieldValue, bool surroundWithApices = true)
		{
			// The WHERE keyword is added once and the clause keeps growing across calls.
			if (this.whereClause == null)
			{
				this.whereClause = "WHERE";
			}

			// IN values are wrapped in parentheses and never quoted, so "1,2,3" becomes "(1,2,3)".
			// IS NULL and IS NOT NULL drop the value.
			switch (comparisonOperator)
			{
				case QueryComparisonOperator.In:
					surroundWithApices = false;
					fieldValue = string.Format("({0})", fieldValue);
					break;

				case QueryComparisonOperator.IsNull:
				case QueryComparisonOperator.IsNotNull:
					surroundWithApices = false;
					fieldValue = string.Empty;
					break;
			}

			// A null value adds no condition for other operators, although WHERE has already been
			// added.
			if (fieldValue != null)
			{
				// A clause still equal to "WHERE" has no condition yet, so the first condition
				// ignores concatenationOperator.
				if (this.whereClause.Length == "WHERE".Length)
				{
					string statementPattern = " {0} {1} {2}";
					if (surroundWithApices)
					{
						// Single quotes are doubled: O'Neil becomes 'O''Neil'.
						fieldValue = string.Format("'{0}'", fieldValue.Replace("'", "''"));
					}
					this.whereClause += string.Format(statementPattern, fieldName, this.TranslateComparisonOperator(comparisonOperator), fieldValue);
				}
				else
				{
					string statementPattern = " {0} {1} {2} {3}";
					if (surroundWithApices)
					{
						fieldValue = string.Format("'{0}'", fieldValue.Replace("'", "''"));
					}
					// A second call with And, Age, Major, "30" and no apices turns "WHERE Name =
					// 'x'" into "WHERE Name = 'x' AND Age > 30".
					this.whereClause += string.Format(statementPattern, this.TranslateConcatenationOperator(concatenationOperator), fieldName, this.TranslateComparisonOperator(comparisonOperator), fieldValue);
				}
			}
		}

		#endregion

		#region Translate methods

		/// <summary>
		/// Translates the QueryBooleanOperator to a string.
		/// </summary>
		/// <param name="concatenationOperator">The concatenation operator.</param>
		/// <returns>The translated boolean operator.</returns>
		private string TranslateConcatenationOperator(QueryBooleanOperator concatenationOperator)
		{
			switch (concatenationOperator)
			{
				case QueryBooleanOperator.And:
					return "AND";
				case QueryBooleanOperator.Or:
					return "OR";
				default:
					// Any other enum value throws.
					throw new Exception("The specified operator is not supported.");
			}
		}

		/// <summary>
		/// Translates the QueryComparisonOperator to a string.
		/// </summary>
		/// <param name="comparisonOperator">The comparison operator.</param>
		/// <returns>The translated comparison operator.</returns>
		private string TranslateComparisonOperator(QueryComparisonOperator comparisonOperator)
		{
			switch (comparisonOperator)
			{
				case QueryComparisonOperator.Equal:
					return "=";
				case QueryComparisonOperator.NotEqual:
					return "<>";
				case QueryComparisonOperator.IsNull:
					return "IS NULL";
				case QueryComparisonOperator.IsNotNull:
					return "IS NOT NULL";
				case QueryComparisonOperator.Major:
					return ">";
				case QueryComparisonOperator.Minor:
					return "<";
				case QueryComparisonOperator.In:
					return "IN";
				default:
					throw new Exception("The specified operator is not supported.");
			}
		}

		#endregion

		#endregion
	}
}
