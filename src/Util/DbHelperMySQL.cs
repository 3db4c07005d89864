using System.Configuration;
using System.Data;
using MySqlConnector;

namespace Util
{
    /// <summary>
    /// Runs SQL on the parking database of the connection string "ParkingDB" in App.config.
    /// </summary>
    public static class DbHelperMySQL
    {
        /// <summary>
        /// Runs a query and returns its rows.
        /// </summary>
        public static DataSet Query(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                DataSet ds = new DataSet();
                new MySqlDataAdapter(command).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        public static int ExecuteSql(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        private static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["ParkingDB"].ConnectionString; }
        }
    }
}
