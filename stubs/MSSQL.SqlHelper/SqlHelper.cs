// Stand-in for the outside library MSSQL.SqlHelper, which no package registry serves: only the
// calls that SolroVel.DAL.Db2 makes, each doing its work with SqlCommand and SqlDataAdapter.
using System.Data;
using System.Data.SqlClient;

namespace MSSQL.SqlHelper
{
    public static class SqlHelper
    {
        public static DataTable ExecuteDataTable(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Fill(Command(connection, null, commandType, commandText, commandParameters)).Tables[0];
        }

        public static DataTable ExecuteDataTable(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Fill(Command(transaction.Connection, transaction, commandType, commandText, commandParameters)).Tables[0];
        }

        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Fill(Command(connection, null, commandType, commandText, commandParameters));
        }

        public static DataSet ExecuteDataset(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Fill(Command(transaction.Connection, transaction, commandType, commandText, commandParameters));
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = Command(connection, null, commandType, commandText, commandParameters))
                return cmd.ExecuteScalar();
        }

        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = Command(transaction.Connection, transaction, commandType, commandText, commandParameters))
                return cmd.ExecuteScalar();
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = Command(connection, null, commandType, commandText, commandParameters))
                return cmd.ExecuteNonQuery();
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = Command(transaction.Connection, transaction, commandType, commandText, commandParameters))
                return cmd.ExecuteNonQuery();
        }

        private static SqlCommand Command(SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(commandText, connection, transaction);
            cmd.CommandType = commandType;
            if (commandParameters != null)
                cmd.Parameters.AddRange(commandParameters);
            return cmd;
        }

        private static DataSet Fill(SqlCommand cmd)
        {
            DataSet ds = new DataSet();
            using (cmd)
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                da.Fill(ds);
            return ds;
        }
    }
}
