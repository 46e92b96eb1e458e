/*
 * Static connection tests for Firebird, MySQL and SQL Server. Each one checks that its fields are
 * filled in and builds a connection string. It then opens and closes a connection and reports the
 * outcome in a message box. The string it built is stored in SConStr, whether or not the
 * connection succeeded.
 */
using System;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;

namespace datamove.control
{
    public class BeforeMove
    {
        /// <summary>
        /// Holds the connection string built by the latest test call; it is set before the
        /// connection attempt, so a failed test leaves a failing string here.
        /// </summary>
        public static string SConStr = System.String.Empty;

        public static void FireBirdTest(String iserver, string idb, string iusername, string ipwd)
        {
            // The password is not checked, so an empty password is allowed and tried.
            if (iserver == "" || idb == "" || iusername == "")
            {
                MessageBox.Show("请将数据库信息填写完整");
                return;
            }
            
          // Fixed options: UTF8, no pooling, embedded server type and dialect 3; a timeout and
          // lifetime of 0 come after the user values.
          SConStr = "data source=" + iserver + ";initial catalog=" + idb + ";user id=" + iusername + ";password=" + ipwd + " ;character set=UTF8;pooling=False;server type=Embedded;dialect=3;connection timeout=0;connection lifetime=0";
            FirebirdSql.Data.FirebirdClient.FbConnection conn = new FirebirdSql.Data.FirebirdClient.FbConnection(SConStr);
            try
            {
                conn.Open();
            }
            catch
            {
                MessageBox.Show("数据库连接失败!");
                return;
            }
            conn.Close();
            MessageBox.Show("数据库连接成功");
        }

        public static void mysqlTest(String iserver, string idb, string iusername, string iport, string ipwd)
        {
            if (iserver == "" || idb == "" || iusername == "" || iport == "")
            {
                MessageBox.Show("请将数据库信息填写完整");
                return;
            }
           // https://www.connectionstrings.com/mysql-connector-net-mysqlconnection/

            SConStr = "data source=" + iserver + ";database=" + idb + ";user id=" + iusername + ";password=" + ipwd + ";Port=" + iport + ";CharSet=utf8";
            MySqlConnection conn = new MySqlConnection(SConStr);
            try
            {
                conn.Open();
            }
            catch
            {
                MessageBox.Show("数据库连接失败!");
                return;
            }
            conn.Close();
            MessageBox.Show("数据库连接成功");
        }

        public static void sqlserverTest(String iserver, string idb, string iusername, string ipwd)
        {
            if (iserver == "" || idb == "" || iusername == "")
            {
                MessageBox.Show("请将数据库信息填写完整");
                return;
            }
            SConStr = "data source=" + iserver + ";initial catalog=" + idb + ";user id=" + iusername + ";password=" + ipwd;
            SqlConnection conn = new SqlConnection(SConStr);
            try
            {
                conn.Open();
            }
            catch 
            {
                MessageBox.Show("数据库连接失败!");
                return;
            }
            conn.Close();
            MessageBox.Show("数据库连接成功");
        } 
    }
}
