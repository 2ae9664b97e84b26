/*
 * Runs SQL Server queries and batch inserts over one SqlConnection that the helper keeps and
 * reuses. Each public method opens it lazily through OpenConnection, reusing it while it is Open
 * and replacing it when it is Closed or Broken. GetDataTable runs a text statement or a stored
 * procedure and returns the first result table. InsertFromDataTable pushes a table's added rows
 * through a data adapter inside a transaction. Dispose closes or releases whatever connection is
 * held.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace IxdeRio.Core.Data.ADO
{
    public class DataSetHelper : IDisposable
    {
        #region Private members

        /// <summary>
        /// Only OpenConnection assigns this, and it always assigns a SqlConnection, so the later
        /// casts to SqlCommand and SqlConnection hold.
        /// </summary>
        IDbConnection connection;

        #endregion

        #region Public properties

        /// <summary>
        /// Read only when OpenConnection builds a new connection; changing it does not affect a
        /// connection already open.
        /// </summary>
        public string ConnectionString { get; set; }

        #endregion

        #region Private properties

        bool IsConnectionOpen
        {
            get { return connection != null && connection.State == ConnectionState.Open; }
        }

        #endregion

        #region Constructors and initialization code

        public DataSetHelper(string connectionString)
        {
            ConnectionString = connectionString;
        }
 
        #endregion

        #region Public methods

        /// <summary>
        /// Runs raw SQL text and returns the first table filled. A statement that returns no result
        /// set leaves the DataSet without tables, so indexing table 0 throws.
        /// </summary>
        public DataTable GetDataTable(string sqlStatement)
        {
            if (!IsConnectionOpen)
            {
                OpenConnection();
            }

            IDbCommand command = connection.CreateCommand();
            command.CommandText = sqlStatement;
            command.CommandType = CommandType.Text;

            DataSet dataSet = new DataSet();

            SqlDataAdapter adapter = new SqlDataAdapter((SqlCommand)command);
            adapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Calls a stored procedure with input-only parameters built from each DbParameterInfo in
        /// order, and returns the first result table.
        /// </summary>
        public DataTable GetDataTable(string storedProcName, params DbParameterInfo[] parameters)
        {
            if (!IsConnectionOpen)
            {
                OpenConnection();
            }

            IDbCommand command = connection.CreateCommand();
            command.CommandText = storedProcName;
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Clear();

            foreach (DbParameterInfo parameter in parameters)
            {
                IDbDataParameter sqlParameter = command.CreateParameter();

                FillParameter(ref sqlParameter, parameter);

                command.Parameters.Add(sqlParameter);
            }

            DataSet dataSet = new DataSet();

            SqlDataAdapter adapter = new SqlDataAdapter((SqlCommand)command);
            adapter.Fill(dataSet);

            return dataSet.Tables[0];
        }

        public bool InsertFromDataTable(string insertCommand, DataTable table, params DbParameterInfo[] parameters)
        {
            bool result = true;
            
            if (!IsConnectionOpen)
            {
                OpenConnection();
            }

            IDbCommand command = connection.CreateCommand();
            command.CommandText = insertCommand;
            // A trimmed command with a space is treated as SQL text, and a single word as a
            // procedure name: "InsertOrder" runs as a stored procedure, "INSERT INTO T VALUES
            // (@a)" as text.
            command.CommandType = insertCommand.Trim().Contains(" ") ? CommandType.Text : CommandType.StoredProcedure;
            command.Parameters.Clear();

            foreach (DbParameterInfo parameter in parameters)
            {
                IDbDataParameter sqlParameter = command.CreateParameter();
                FillParameter(ref sqlParameter, parameter);
                // Binding SourceColumn to the parameter name makes the adapter take each row's
                // current value from the column of the same name, so parameter names must match
                // column names.
                sqlParameter.SourceVersion = DataRowVersion.Current;
                sqlParameter.SourceColumn = parameter.Name;

                command.Parameters.Add(sqlParameter);
            }

            DataSet dataSet = new DataSet();
            // A DataTable can belong to only one DataSet; a table already in another DataSet makes
            // this Add throw.
            dataSet.Tables.Add(table);

            // The adapter inserts every row in the Added state within one transaction. Any failure
            // rolls it all back and returns false, and a failing rollback is ignored. Errors from
            // opening the connection are not caught and reach the caller.
            using (SqlTransaction  transaction = (connection as SqlConnection).BeginTransaction())
            {
                try
                {
                    // Create the adapter
                    SqlDataAdapter adapter = new SqlDataAdapter();

                    // Associate the adapter command object with our SQL command object
                    adapter.InsertCommand = command as SqlCommand;

                    // Associate the SQL command object with our transaction
                    adapter.InsertCommand.Transaction = transaction;

                    // Update the database
                    adapter.Update(table);

                    // Commit the transaction
                    transaction.Commit();
                }
                catch
                {
                    result = false;

                    try
                    {
                        transaction.Rollback();

                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills a IDbDataParameter with values from a given DbParameterInfo.
        /// </summary>
        void FillParameter(ref IDbDataParameter parameter, DbParameterInfo parameterInfo)
        {
            parameter.ParameterName = parameterInfo.Name;
            parameter.DbType = parameterInfo.Type;
            parameter.Value = parameterInfo.Value;
            parameter.Direction = ParameterDirection.Input;
        }

        /// <summary>
        /// Opens a connection to the database with respect to the connection's state.
        /// </summary>
        void OpenConnection()
        {
            // Handle the connection's state
            if (connection != null)
            {
                // An Open connection is kept. Closed or Broken ones are disposed first, and any
                // other state falls through to creating a new connection.
                switch (connection.State)
                {
                    case ConnectionState.Open:
                        return; // Connection is already open, nothing to do here
                    case ConnectionState.Closed:
                    case ConnectionState.Broken:
                        DisposeConnection();
                        break;
                }
            }

            connection = new SqlConnection(ConnectionString);
            connection.Open();
        }

        /// <summary>
        /// Close and dispose errors, including a null connection, are swallowed.
        /// </summary>
        void CloseConnection()
        {
            try
            {
                connection.Close();
                connection.Dispose();
            }
            catch
            {
                // Do nothing
            }
        }

        void DisposeConnection()
        {
            try
            {
                connection.Dispose();
            }
            catch
            {
                // Do nothing
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Works when no connection was ever opened: the null reference inside DisposeConnection is
        /// caught and ignored.
        /// </summary>
        public void Dispose()
        {
            if (IsConnectionOpen) CloseConnection();
            else DisposeConnection();
        }

        #endregion
    }
}
