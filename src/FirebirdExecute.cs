/*
 * Runs SQL against a Firebird database over one connection, which the constructor opens and every
 * method shares. Each call builds a new command in the shared Fbcmd field, so calls on one
 * instance must not overlap. ExecuteNonQuery wraps each statement in a transaction of its own and
 * throws on failure. ExecuteUpdate and ExecuteUpdateDB run without an explicit transaction and
 * report Firebird errors by returning -1. ExcuteQuery hands back an open reader, and GetExecuteDT
 * fills a DataTable. The static GetSqlScript reads a script file next to the assembly and splits
 * it into statements at each "@@end" marker.
 */
using System;
using System.Data;
using System.Windows;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Windows.Forms;

namespace datamove
{
    public class FirebirdExecute
    {
        private const string STR_Update_sqlserversql = "update.sql";
        /// <summary>
        /// Finds the non-system, non-view table named SYS_CONF; an empty result means that table is
        /// absent.
        /// </summary>
        private const string STR_FILDTABLES = "SELECT RDB$RELATION_NAME from RDB$RELATIONS WHERE RDB$SYSTEM_FLAG = 0 AND RDB$VIEW_BLR IS NULL AND RDB$RELATION_NAME = 'SYS_CONF'";
       
        public FbConnection m_conn;
        /// <summary>
        /// One command slot shared by all methods; each method overwrites it, and most dispose it
        /// and reset it to null in their finally block, so the field is null between calls.
        /// </summary>
        private FbCommand Fbcmd;
        public string connectionString = "";        //数据源

        /// <summary>
        /// 构造方法
        /// </summary>
        public FirebirdExecute(string strcon)
        {
            // Opening here means a bad connection string or an unreachable server throws from the
            // constructor, and no instance is created.
            m_conn = new FbConnection(strcon);
            connectionString = m_conn.ConnectionString;
            m_conn.Open();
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
        /// <param name="parameters">parameters</param>
        public int ExecuteNonQuery(string query, params DbParameter[] parameters)
        {
            // Each call commits or rolls back its own transaction before returning, so a statement
            // is never left half-applied and no transaction is shared across calls.
            FbTransaction tran = this.m_conn.BeginTransaction();
            try
            {
                Fbcmd = new FbCommand(query, m_conn);                

                Fbcmd.Transaction = tran;

                // The check trims and ignores case, so "  execute my_proc" also runs as a stored
                // procedure; unlike the SQL Server class, the full text, keyword included, stays
                // as the command text.
                if (query.ToUpper().Trim().StartsWith("EXECUTE"))
                {
                    Fbcmd.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    Fbcmd.CommandType = CommandType.Text;
                }

                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        Fbcmd.Parameters.Add(parameters[i]);
                    }
                }
                Fbcmd.ExecuteNonQuery();

                tran.Commit();
            }
            catch (FbException ex)
            {
                tran.Rollback();
                // Firebird errors are rethrown with their full text; other exception types are
                // rolled back too and escape as they are.
                throw new System.ApplicationException(ex.ToString());
            }
            catch (Exception)
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                if (Fbcmd != null)
                {
                    Fbcmd.Dispose();
                    Fbcmd = null;
                }
            }
            // Success always returns 0; every failure throws instead of returning a code.
            return 0;
        }

        public int ExecuteUpdate(string query, params DbParameter[] parameters)//一次性类似操作
        {
            // Here only FbException becomes a -1 return; any other exception, such as a null
            // query, propagates after the command is disposed.
            try
            {
                // Text starting with "PROCEDURE" gets "EXECUTE " added in front before it runs as
                // a stored procedure.
                if (query.ToUpper().Trim().StartsWith("PROCEDURE"))
                {
                    query = "EXECUTE " + query;
                    Fbcmd = new FbCommand(query, m_conn);
                    Fbcmd.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    Fbcmd = new FbCommand(query, m_conn);
                    Fbcmd.CommandType = CommandType.Text;
                }

                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        Fbcmd.Parameters.Add(parameters[i]);
                    }
                }
                Fbcmd.ExecuteNonQuery();

            }
            catch (FbException)
            {
                // -1 marks a Firebird error; nothing is rolled back here because no transaction
                // was begun explicitly.
                return -1;
            }
            finally
            {
                if (Fbcmd != null)
                {
                    Fbcmd.Dispose();
                    Fbcmd = null;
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
                // The command is not disposed, because the returned reader still depends on it;
                // the field is overwritten by the next call, and the caller must close the reader
                // before running anything else on m_conn.
                Fbcmd = new FbCommand(query, m_conn);

                reader = Fbcmd.ExecuteReader();

                return 0;
            }
            catch (Exception)
            {
                throw new System.ApplicationException("error");
            }
        }

        public long ExecuteUpdateDB(string query)
        {

            try
            {
                Fbcmd = new FbCommand(query, m_conn);
                // Unlike ExecuteNonQuery, the text is not trimmed, so leading whitespace before
                // "execute" makes it run as plain text.
                if (query.ToLower().StartsWith("execute"))
                {
                    Fbcmd.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    Fbcmd.CommandType = CommandType.Text;
                }
                Fbcmd.ExecuteNonQuery();

            }
            catch (FbException)
            {
                return -1;
            }
            finally
            {
                if (Fbcmd != null)
                {
                    Fbcmd.Dispose();
                    Fbcmd = null;
                }
            }

            return 0;
        }

        public long GetExecuteDT(string query, out DataTable dt)           
        {
            dt = null;
            DataSet set = new DataSet();

            try
            {
                Fbcmd = new FbCommand(query, m_conn);

                FbDataAdapter dg;
                dg = new FbDataAdapter(Fbcmd);
                dg.Fill(set);
                // Only the first result set is returned; a query with no result set leaves no
                // table, so the index throws and the catch below takes over.
                dt = set.Tables[0];

                return 0;

            }
            catch
            {
                // Failure also returns 0 but leaves dt null, so callers must test dt for null
                // rather than the return value.
                return 0;
            }
            finally
            {
                if (Fbcmd != null)
                {
                    Fbcmd.Dispose();
                    Fbcmd = null;
                }
            }
        }

        /// <summary>
        /// 获取数据库描述
        /// </summary>
        /// <returns>数据库描述</returns>
        public string GetConnection()
        {
            return connectionString;
        }

        public void SetConnection(string Value)
        {
            // Changes only the stored string; m_conn keeps the connection it was opened with, and
            // no method here rebuilds it.
            connectionString = Value;
        }

        /// <summary>
        /// 获得脚本
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>没有错误返回true，有错误抛异常</returns>
        public static bool GetSqlScript(string filename, out string[] strArr)
        {
            strArr = null;
            string path = "";
            string sqlScript = "";
            // The script is looked up in the directory of the running assembly, not in the current
            // working directory.
            string exepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!Directory.Exists(exepath))
            {
                Directory.CreateDirectory(exepath);
            }

            path = string.Format(@"{0}\{1}", exepath, filename);
            // A missing file throws, so the method never returns false.
            if (!File.Exists(path))
            {
                throw new ApplicationException("文件不存在");
            }
            try
            {
                StreamReader sr = File.OpenText(path);
                sqlScript = sr.ReadToEnd();
                sr.Close();

                Regex rgx = new Regex(@"@@end");
                // Splits at each literal "@@end"; for example, "A@@endB@@end" gives "A", "B" and
                // an empty last element, so callers may need to skip blank pieces.
                strArr = rgx.Split(sqlScript);
            }
            catch (System.Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }

            return true;
        }

    }
}
