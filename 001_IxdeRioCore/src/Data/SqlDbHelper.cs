/*
 * Runs SQL Server commands over a single SqlConnection, which is created lazily by the Connection
 * property. Every command is built by CreateCommand, which reads Connection, so the connection is
 * opened before a command whenever ConnectionString is set and the connection is not already open.
 * After each call the connection is closed unless keepConnectionAlive is true; for readers the
 * close waits until the reader itself is closed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using IxdeRio.Core.Interfaces;

namespace IxdeRio.Core.Data
{
    public class SqlDbHelper : IDbHelper
    {
        #region Variables

        private SqlConnection connection;
        private string connectionString;

        #endregion Variables

        #region Properties

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// Returns an unopened connection when ConnectionString is null or empty. The setter keeps
        /// the value only if it is a SqlConnection; any other IDbConnection leaves the field null,
        /// so the next read creates a new one.
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new SqlConnection();
                }

                if (!String.IsNullOrEmpty(ConnectionString) && connection.State != ConnectionState.Open)
                {
                    connection.ConnectionString = ConnectionString;
                    connection.Open();
                }

                return connection;
            }
            set { connection = value as SqlConnection; }
        }

        #endregion Properties

        #region Methods

        public int ExecuteNonQuery(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters)
        {
            using (IDbCommand command = CreateCommand(query, commandType, parameters))
            {
                // The finally block closes the connection whether the command succeeds or throws,
                // unless keepConnectionAlive is set.
                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    if (!keepConnectionAlive) connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns default(T) for no row or a database null; otherwise it converts to T, unwrapping
        /// a nullable T first. Example: with T = int? and a long scalar of 7, ChangeType yields an
        /// int 7, which unboxes into int?.
        /// </summary>
        public T ExecuteScalar<T>(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters)
        {
            using (IDbCommand command = CreateCommand(query, commandType, parameters))
            {
                try
                {
                    object value = command.ExecuteScalar();

                    if (value == null || value == DBNull.Value) return default(T);

                    return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                }
                finally
                {
                    if (!keepConnectionAlive) connection.Close();
                }
            }
        }

        public IDataReader GetDataReader(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters)
        {
            // Without keepConnectionAlive the connection closes when the reader is closed.
            IDbCommand command = CreateCommand(query, commandType, parameters);

            // If ExecuteReader throws, the command is disposed and the connection is closed,
            // unless kept alive, before the exception is rethrown.
            try
            {
                return command.ExecuteReader(keepConnectionAlive ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            }
            catch
            {
                command.Dispose();
                if (!keepConnectionAlive) connection.Close();
                throw;
            }
        }

        private IDbCommand CreateCommand(string query, CommandType commandType, IDbDataParameter[] parameters)
        {
            IDbCommand command = Connection.CreateCommand();
            command.CommandText = query;
            command.CommandType = commandType;

            // A null parameter array is treated as empty.
            foreach (IDbDataParameter parameter in parameters ?? new IDbDataParameter[0])
            {
                command.Parameters.Add(parameter);
            }

            return command;
        }

        #endregion Methods
    }
}
