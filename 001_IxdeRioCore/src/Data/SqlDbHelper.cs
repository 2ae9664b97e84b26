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

        #endregion Variables

        #region Properties

        public string ConnectionString
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IDbConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new SqlConnection();
                }

                if (!String.IsNullOrEmpty(ConnectionString))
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
            throw new NotImplementedException();
        }

        public T ExecuteScalar<T>(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters)
        {
            throw new NotImplementedException();
        }

        public IDataReader GetDataReader(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
