using System;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace datamove
{
    /// <summary>
    /// Wraps one MySqlConnection that is opened in the constructor and reused by every call; the
    /// MySQL twin of MssqlExecute, with the members the migration uses.
    /// </summary>
    public class MySqlExecute
    {
        public MySqlConnection m_conn;
        private MySqlCommand Mysqlcmd;
        private MySqlTransaction Mysqltran;

        /// <summary>
        /// 构造方法
        /// </summary>
        public MySqlExecute(string strconn)
        {
            this.m_conn = new MySqlConnection(strconn);
            m_conn.Open();
        }

        public bool startTran()
        {
            // The transaction is kept in Mysqltran and attached to later ExecuteNonQuery calls
            // until comTran commits it.
            Mysqltran = m_conn.BeginTransaction();

            return true;
        }

        public void comTran()
        {
            // Called after every table, also when no transaction is open.
            if (Mysqltran != null)
            {
                Mysqltran.Commit();
                Mysqltran = null;
            }
        }

        /// <summary>
        /// Insert/Update/Delete statement
        /// </summary>
        /// <param name="query">SQL script</param>
        /// <param name="param">parameters</param>
        public int ExecuteNonQuery(string query, params DbParameter[] param)
        {
            try
            {
                Mysqlcmd = new MySqlCommand(query, m_conn);

                // Joins the transaction from startTran; null when none is open.
                Mysqlcmd.Transaction = Mysqltran;

                if (param != null)
                {
                    for (int i = 0; i < param.Length; i++)
                    {
                        MySqlParameter parameter = new MySqlParameter();
                        parameter.ParameterName = param[i].ParameterName;
                        parameter.DbType = param[i].DbType;
                        parameter.Value = param[i].Value;
                        Mysqlcmd.Parameters.Add(parameter);
                    }
                }
                Mysqlcmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Any failure is reported only as -1.
                return -1;
            }
            finally
            {
                if (Mysqlcmd != null)
                {
                    Mysqlcmd.Dispose();
                    Mysqlcmd = null;
                }
            }

            return 0;
        }

        /// <summary>
        /// Excute select query without parameter
        /// </summary>
        /// <param name="query">SQL script</param>
        /// <param name="reader">out MySqlDataReader</param>
        public long ExcuteQuery(string query, out IDataReader reader)
        {
            // The reader keeps the shared connection busy until the caller closes it.
            Mysqlcmd = new MySqlCommand(query, m_conn);

            reader = Mysqlcmd.ExecuteReader();

            return 0;
        }
    }
}
