/*
 * Keeps one shared SQL Server connection in static fields and runs queries over it. Connect builds
 * the connection string from the ConfigInfo singleton and opens a connection only when none is
 * open, and Query and insertQuery call it first, so callers need no setup. ConfigQuery closes the
 * shared connection, runs its query on a newly opened one, then reopens through Connect. Test
 * reopens using the string saved by the last Connect. SQL errors in Query and insertQuery are
 * shown in a message box rather than thrown.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace EvidencePrace
{
    public class SqlHelper
    {
        #region Main Class Area

        public static SqlConnection sConn = null;
        public static string cs;
        public static string DBName = String.Empty;
        #endregion

        public static bool Connect()
        {
            // Only a missing or closed connection is rebuilt; an open, connecting or broken one is
            // kept as it is, so repeated calls reuse the same connection.
            if(sConn == null || sConn.State == ConnectionState.Closed)
            {
                ConfigInfo _configInfo = ConfigInfo.GetInstance();
                // cs is stored in the static field so Test can reopen with the same string.
                cs = "Data Source=" + _configInfo.Server + ";Initial Catalog=" + _configInfo.ConfigDatabase + ";User ID=" + _configInfo.User + ";Password=" + _configInfo.Password + ";";
                sConn = new SqlConnection(cs);
                // If the server or login is bad, Open throws and the exception leaves Connect, so
                // any call that returns gives true.
                sConn.Open();
            }
            return true;
        }

        private static void SqlConnection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
        }

        public static bool Test()
        {
            if (sConn != null)
                try { sConn.Close(); }
                catch { }
            try
            {
                sConn = new SqlConnection(cs);
                sConn.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void Dispose()
        {
            if (sConn != null)
                sConn.Close();
        }

        public static DataTable Query(string query, SqlParameter[] parameters)
        {
            if (sConn == null || sConn.State == ConnectionState.Closed)
            {
                Connect();
            }

            DataTable dt = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = query;
                // parameters must not be null, so pass an empty array for a query without
                // parameters; only SqlException is caught below.
                foreach (SqlParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                cmd.Connection = sConn;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                adapter.Fill(dt);
            }
            catch (SqlException ex)
            {
                // After the message, the table built so far is returned, so an empty result can
                // mean either no rows or a failed query.
                MessageBox.Show("CHYBA:" + ex.Message);
            }
            return dt;
        }

        public static void insertQuery(string query)
        {
            if (sConn == null || sConn.State == ConnectionState.Closed)
            {
                Connect();
            }
            try
            {
                SqlCommand command = new SqlCommand();
                // The text is not run directly; it is passed as the @cmd argument of the
                // PROC_Insert stored procedure.
                command.CommandText = "PROC_Insert";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@cmd", SqlDbType.NVarChar).Value = query;
                command.Connection = sConn;
                command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                MessageBox.Show("CHYBA:" + ex.Message);
            }
        }

        public static DataTable ConfigQuery(string query, SqlParameter[] parameters)
        {
            if (sConn != null)
                sConn.Close();

            ConfigInfo _configInfo = ConfigInfo.GetInstance();
            // This local cs hides the static field, so the string Test uses is left unchanged.
            string cs = "Data Source=" + _configInfo.Server + ";Initial Catalog=" + _configInfo.ConfigDatabase + ";User ID=" + _configInfo.User + ";Password=" + _configInfo.Password + ";";
            sConn = new SqlConnection(cs);
            sConn.Open();

            DataTable dt = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = query;
                foreach (SqlParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                cmd.Connection = sConn;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                adapter.Fill(dt);
            }
            catch (SqlException)
            {
                sConn.Close();
                Connect();
                // Unlike Query, an SQL error here returns null, after the shared connection has
                // been reopened.
                return null;
            }
            // Closing and then calling Connect leaves a newly opened shared connection for the
            // next Query or insertQuery call.
            sConn.Close();
            Connect();
            return dt;
        }
    }
}
