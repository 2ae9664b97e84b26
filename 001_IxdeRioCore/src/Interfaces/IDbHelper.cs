/*
 * Contract for running commands against a database, implemented by SqlDbHelper;
 * keepConnectionAlive decides whether each call closes the connection or leaves it open for
 * further calls.
 */
using System.Data;

namespace IxdeRio.Core.Interfaces
{
    public interface IDbHelper
    {
        #region Properties

        string ConnectionString { get; set; }

        IDbConnection Connection { get; }

        #endregion Properties

        #region Methods

        int ExecuteNonQuery(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters);

        T ExecuteScalar<T>(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters);

        IDataReader GetDataReader(string query, CommandType commandType, bool keepConnectionAlive = false, params IDbDataParameter[] parameters);

        #endregion Methods
    }
}
