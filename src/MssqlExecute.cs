/*
 * Runs SQL against SQL Server through one long-lived connection, with fallbacks that reopen or
 * rebuild it from connectionString. Optional batching works through startTran, then
 * ExecuteNonQuery calls, then comTran, all sharing the transaction held in Mssqltran.
 * ExecuteUpdateDB and GetExecuteDT each open a separate connection from the stored string instead,
 * so they never join that transaction. GetDbVersion reads the server's version text once and
 * caches it. The private query builders use that cached value to pick between the newer catalog
 * views and the older system tables. GetSqlParameter converts generic DbParameter values into
 * SqlParameter objects before ExecuteNonQuery attaches them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Windows.Forms;

namespace datamove
{
    public class MssqlExecute
    {
        private const string STR_Update_sqlserversql = "update_sqlserver.sql";

        public SqlConnection m_conn;
        private SqlCommand Mssqlcmd;
        /// <summary>
        /// Null until startTran runs; ExecuteNonQuery attaches whatever this holds, so without
        /// startTran each statement commits on its own.
        /// </summary>
        private SqlTransaction Mssqltran;
        public string connectionString = "";

        /// <summary>
        /// Cached version flag: -1 means not yet known, 1 means 2005 and 0 means 2000; GetDbVersion
        /// fills it.
        /// </summary>
        private int DBIS2005 = -1;



        /// <summary>
        /// 构造方法
        /// </summary>
        public MssqlExecute(string strconn)
        {
            // The connection is opened before its string is read back, so a failure to connect
            // throws from the constructor.
            this.m_conn = new SqlConnection(strconn);
            m_conn.Open();
            this.connectionString = m_conn.ConnectionString;
        }

        /// <summary>
        /// Rebuilds or reopens the connection if needed, then begins the transaction that later
        /// ExecuteNonQuery calls join; it always returns true and throws on failure.
        /// </summary>
        public bool startTran()
        {
            if (m_conn == null)
            {
                m_conn = new SqlConnection(connectionString);

            }
            if (m_conn.State == ConnectionState.Closed)
            {
                m_conn.Open();
            }
            Mssqltran = m_conn.BeginTransaction();

            return true;
        }

        public void comTran()
        {
            // Throws if startTran was never called, since Mssqltran is then null.
            Mssqltran.Commit();
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void CloseConn()
        {
            if (m_conn.State == ConnectionState.Open)
                m_conn.Close();
        }

        /// <summary>
        /// Insert/Update/Delete statement  
        /// </summary>
        /// <param name="query">SQL script</param>
        /// <param name="param">parameters</param>
        public int ExecuteNonQuery(string query, params DbParameter[] param)
        {
            // Conversion happens before the try, so an error while copying parameters is thrown
            // instead of returning -1.
            SqlParameter[] parameters = GetSqlParameter(param);

            try
            {
                // Recreates or reopens the connection from the stored string, so this works even
                // after CloseConn.
                if (m_conn == null)
                {
                    m_conn = new SqlConnection(connectionString);
                }
                if (m_conn.State == ConnectionState.Closed)
                {
                    m_conn.Open();
                }
                Mssqlcmd = new SqlCommand(query, m_conn);

                Mssqlcmd.Transaction = Mssqltran;

                // Only a leading "EXECUTE", after trimming and ignoring case, switches to stored
                // procedure mode, with the rest of the text as the procedure's name; any other
                // text runs as plain SQL.
                if (query.ToUpper().Trim().StartsWith("EXECUTE"))
                {
                    Mssqlcmd.CommandType = CommandType.StoredProcedure;
                    // For example, "  Execute dbo.LoadData " becomes CommandType StoredProcedure
                    // with the text "dbo.LoadData".
                    Mssqlcmd.CommandText = query.Trim().Substring("EXECUTE".Length).Trim();
                }
                else
                {
                    Mssqlcmd.CommandType = CommandType.Text;
                }

                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        Mssqlcmd.Parameters.Add(parameters[i]);
                    }
                }
                Mssqlcmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
               // Any exception gives -1, and no rollback is done here; a transaction begun by
               // startTran stays open for the caller to deal with.
               return -1;
            }
            finally
            {
                if (Mssqlcmd != null)
                {
                    Mssqlcmd.Dispose();
                    Mssqlcmd = null;
                }
            }

            return 0;
        }

        /// <summary>
        /// Excute select query without parameter
        /// </summary>
        /// <param name="query">SQL script</param>
        /// <param name="reader">out SqlDataReader</param>
        public long ExcuteQuery(string query, out IDataReader reader)
        {
            reader = null;
            try
            {
                if (m_conn == null)
                {
                    m_conn = new SqlConnection(connectionString);
                }
                if (m_conn.State == ConnectionState.Closed)
                {
                    m_conn.Open();
                }
                Mssqlcmd = new SqlCommand(query, m_conn);

                // The command is left undisposed because the reader depends on it; the caller must
                // close the reader before m_conn runs another command.
                reader = Mssqlcmd.ExecuteReader();

                return 0;
            }
            catch (Exception)
            {
                // On failure the shared connection is closed; later calls reopen it through the
                // Closed-state check.
                if (m_conn.State == ConnectionState.Open)
                    m_conn.Close();

                throw new System.ApplicationException("error");
            }
        }

        public long ExecuteUpdateDB(string query)
        {
            // This runs on a fresh connection of its own, in its own transaction, outside any
            // transaction begun by startTran on m_conn; the connection is closed at the end.
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
                Mssqlcmd = new SqlCommand(query, conn);
                Mssqlcmd.Transaction = conn.BeginTransaction();
                // Case-insensitive but not trimmed; "execute  p1" runs procedure "p1", while "
                // execute p1" runs as plain text.
                if (query.ToLower().StartsWith("execute"))
                {
                    Mssqlcmd.CommandType = CommandType.StoredProcedure;
                    Mssqlcmd.CommandText = query.Substring("execute".Length).Trim();
                }
                else
                {
                    Mssqlcmd.CommandType = CommandType.Text;
                }
                Mssqlcmd.ExecuteNonQuery();
                Mssqlcmd.Transaction.Commit();
            }
            catch (SqlException)
            {
                // Only SqlException is turned into -1; other exceptions propagate after the
                // finally block closes the connection.
                return -1;
            }
            finally
            {
                if (Mssqlcmd != null)
                {
                    Mssqlcmd.Dispose();
                    Mssqlcmd = null;
                }
                conn.Close();
            }
            return 0;
        }

        public long GetExecuteDT(string query, out DataTable dt)
        {
            dt = null;
            DataSet set = new DataSet();
            try
            {
                // A fresh connection of its own, which Fill opens and closes again.
                Mssqlcmd = new SqlCommand(query, new SqlConnection(connectionString));
                SqlDataAdapter dg;
                dg = new SqlDataAdapter(Mssqlcmd);
                dg.Fill(set);
                // Only the first result set is kept; on any error dt stays null while 0 is still
                // returned, so check dt rather than the result.
                dt = set.Tables[0];
                return 0;

            }
            catch
            {
                return 0;
            }
        }

        public string GetConnection()
        {
            return connectionString;
        }

        public void SetConnection(string Value)
        {
            connectionString = Value;
        }

        /// <summary>
        /// 测试表是否存在 
        /// 返回表名字符串
        /// </summary>
        /// <returns></returns>
        private string GetFindTableStr()
        {
            string strsql = "";

            // A result of 0 or -1 both fall back to the older sysobjects table.
            if (GetDbVersion() == 1)
            {
                strsql = "SELECT name FROM sys.sysobjects WHERE type = 'u' and name = 'SYS_CONF'";
            }
            else
            {
                strsql = "SELECT name FROM sysobjects WHERE type = 'u' and name = 'SYS_CONF'";
            }
            return strsql;
        }

        /// <summary>
        /// 搜索数据库 库名固定为hwatt
        /// </summary>
        /// <returns></returns>
        private string GetFindDatabaseStr()
        {
            string sql = "";
            if (GetDbVersion() == 1)
            {
                // The match lowercases the stored names, so any casing of that database name is
                // found.
                sql = "SELECT NAME FROM MASTER.SYS.DATABASES WHERE LOWER(NAME) = 'bradevia'";
            }
            else
            {
                sql = "SELECT NAME FROM MASTER.DBO.SYSDATABASES WHERE LOWER(NAME) = 'bradevia'";
            }
            return sql;
        }

        /// <summary>
        /// 判断是否是2005的数据库
        /// </summary>
        /// <returns> Result =1  是2005数据库  , Result = 0 不是2005数据库 ， Result = -1 查询出错</returns>
        private long GetDbVersion()
        {
            // Only -1 triggers a query, so a known 2005 or 2000 result is read just once per
            // instance. Version text matching neither string leaves the flag at -1, so each later
            // call queries again and returns -1.
            if (DBIS2005 == -1)
            {
                IDataReader reader = null;

                if (this.ExcuteQuery("SELECT @@VERSION version", out reader) == -1)
                {
                    return -1;
                }

                if (reader.Read())
                {
                    string version = reader["version"].ToString();

                    reader.Close();

                    // Plain substring tests on the @@VERSION text; for example, text holding
                    // "Microsoft SQL Server 2005" sets 1.
                    if (version.Contains("Microsoft SQL Server 2005"))
                    {
                        DBIS2005 = 1;
                    }
                    else if (version.Contains("Microsoft SQL Server 2000"))
                    {
                        DBIS2005 = 0;
                    }
                }
            }

            return DBIS2005;
        }


        /// <summary>
        /// Convert DbParameter to SqlParameter
        /// </summary>
        /// <param name="parameters">SqlParameter</param>
        /// <returns>DbParameter</returns>
        private SqlParameter[] GetSqlParameter(params DbParameter[] parameters)
        {
            if (parameters == null)
            {
                return null;
            }

            // Only name, value and type are copied; direction, size and precision fall back to
            // SqlParameter defaults. An empty input gives an empty array, and null gives null.
            SqlParameter[] returnParam = new SqlParameter[parameters.Length];

            for (int i = 0; i < parameters.Length; i++)
            {
                returnParam[i] = new SqlParameter();

                returnParam[i].ParameterName = parameters[i].ParameterName;

                returnParam[i].Value = parameters[i].Value;

                if (parameters[i].DbType == DbType.Int64)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.BigInt;
                }
                else if (parameters[i].DbType == DbType.Binary)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.Binary;
                }
                else if (parameters[i].DbType == DbType.Int16)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.SmallInt;
                }
                else if (parameters[i].DbType == DbType.String)
                {
                    // DbType.String maps to VarChar, not NVarChar, so values are sent as
                    // non-Unicode text.
                    returnParam[i].SqlDbType = System.Data.SqlDbType.VarChar;
                }
                else if (parameters[i].DbType == DbType.DateTime)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.DateTime;
                }
                else if (parameters[i].DbType == DbType.Decimal)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.Decimal;
                }
                else if (parameters[i].DbType == DbType.Int32)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.Int;
                }
                else if (parameters[i].DbType == DbType.Time)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.Time;
                }
                else if (parameters[i].DbType == DbType.Date)
                {
                    returnParam[i].SqlDbType = System.Data.SqlDbType.Date;
                }
                else
                {
                    // Other DbTypes are set as they are; SqlParameter picks the matching SqlDbType.
                    returnParam[i].DbType = parameters[i].DbType;
                }
            }
            return returnParam;
        }
    }
}
