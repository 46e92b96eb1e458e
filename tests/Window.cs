/*
 * Builds a fresh embedded Firebird database with typed sample rows and recreates matching MySQL
 * tables. It then runs the program's entry point on its own STA thread with nine arguments and
 * waits for the form. Main blocks in Application.Run on that thread, so every control access
 * afterwards is marshalled there through Form.Invoke. The MySQL helpers open a new connection per
 * call, apart from the form's own. Dispose closes the form, which ends Main, and then deletes the
 * database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using MySql.Data.MySqlClient;

namespace datamove.tests
{
    /// <summary>
    /// Makes a small Firebird database and empty MySQL tables, then starts datamove.exe's Main
    /// with nine arguments and drives the window it opens.
    /// </summary>
    public class Window : IDisposable
    {
        /// <summary>
        /// The environment variable overrides the default port.
        /// </summary>
        public static readonly string MySqlPort = Environment.GetEnvironmentVariable("DATAMOVE_MYSQL_PORT") ?? "3307";
        public const string MySqlDatabase = "datamove_test";
        /// <summary>
        /// Same database and credentials as the ones passed to Main.
        /// </summary>
        public static readonly string MySql = "data source=127.0.0.1;database=" + MySqlDatabase + ";user id=datamove_test;password=datamove_test;Port=" + MySqlPort;

        /// <summary>
        /// A new GUID per fixture, so no file from an earlier run is reused.
        /// </summary>
        public readonly string FirebirdFile = Path.Combine(Path.GetTempPath(), "datamove_test_" + Guid.NewGuid().ToString("N") + ".fdb");
        public readonly List<string> StartMessages;
        public Form Form;

        public Window()
        {
            // With pooling off, closing a connection really ends it, so the file can be deleted at
            // Dispose.
            string firebird = "database=" + FirebirdFile + ";user id=SYSDBA;password=masterkey;character set=UTF8;pooling=False;server type=Embedded";
            FbConnection.CreateDatabase(firebird);
            using (var conn = new FbConnection(firebird))
            {
                conn.Open();
                // Seven tables the form should list, four more tables and a view it should not.
                // KQ_BAD repeats ID 1. The second KQ_SHIFT row leaves most columns NULL.
                foreach (string sql in new[] {
                    "CREATE TABLE KQ_SHIFT (ID INTEGER, CODE SMALLINT, BIG BIGINT, RATE FLOAT, TAG CHAR(4), NAME VARCHAR(40), WDATE DATE, WTIME TIME, STAMP TIMESTAMP)",
                    "CREATE TABLE KQ_BAD (ID INTEGER, RATE FLOAT)",
                    "CREATE TABLE MJ_DOOR (ID INTEGER)",
                    "CREATE TABLE R_SHIFT_PRD (ID INTEGER)",
                    "CREATE TABLE KQZ_RULE (RULEID INTEGER, RULESTR BLOB SUB_TYPE 0)",
                    "CREATE TABLE KQZ_EMPLOYEE (EMPLOYEEID INTEGER, NAME VARCHAR(20), PHOTO BLOB SUB_TYPE 0, HDCPINFO BLOB SUB_TYPE 0)",
                    "CREATE TABLE KQZ_ATTRULE (ID INTEGER)",
                    "CREATE TABLE KQZ_DZ1 (ID INTEGER)", "CREATE TABLE KQCX1 (ID INTEGER)", "CREATE TABLE KQZ_LOG (ID INTEGER)", "CREATE TABLE OTHER (ID INTEGER)",
                    "CREATE VIEW KQ_VIEW AS SELECT ID FROM MJ_DOOR",
                    "INSERT INTO KQ_SHIFT VALUES (1, 2, 3000000000, 1.5, 'AB', 'day \\ shift', '2024-01-02', '08:30:00', '2024-01-02 08:30:00')",
                    "INSERT INTO KQ_SHIFT (ID, NAME) VALUES (2, 'O''Brien')",
                    "INSERT INTO KQ_BAD VALUES (1, 3.5)", "INSERT INTO KQ_BAD VALUES (1, 4.5)",
                    "INSERT INTO KQZ_ATTRULE VALUES (7)",
                    "INSERT INTO KQZ_RULE VALUES (7, x'0102FF')",
                    "INSERT INTO KQZ_EMPLOYEE VALUES (5, 'li', x'89504E47', NULL)" })
                {
                    new FbCommand(sql, conn).ExecuteNonQuery();
                }
            }
            // Recreated each run so the schema is known. KQ_BAD's primary key makes the repeated
            // ID fail, and the Rule and Employee tables use mixed-case names and BIGINT ids.
            MySqlRun("DROP TABLE IF EXISTS KQ_SHIFT, KQ_BAD, MJ_DOOR, R_SHIFT_PRD, KQZ_Rule, KQZ_Employee, KQZ_ATTRULE",
                "CREATE TABLE KQ_SHIFT (ID INT, CODE SMALLINT, BIG BIGINT, RATE FLOAT, TAG CHAR(4), NAME VARCHAR(40), WDATE DATE, WTIME TIME, STAMP DATETIME)",
                "CREATE TABLE KQ_BAD (ID INT PRIMARY KEY, RATE FLOAT)", "CREATE TABLE MJ_DOOR (ID INT)", "CREATE TABLE R_SHIFT_PRD (ID INT)",
                "CREATE TABLE KQZ_ATTRULE (ID INT)",
                "CREATE TABLE KQZ_Rule (RuleID BIGINT, RuleStr BLOB)",
                "CREATE TABLE KQZ_Employee (EmployeeID BIGINT, NAME VARCHAR(20), Photo BLOB, HDCPINFO BLOB)");

            // Drops earlier texts, so StartMessages holds only those from Main's connection
            // checks.
            MessageBoxes.Take();
            // Order follows Main: Firebird server, file, user, password, then MySQL server,
            // database, user, port, password.
            string[] args = { "localhost", FirebirdFile, "SYSDBA", "masterkey", "127.0.0.1", MySqlDatabase, "datamove_test", MySqlPort, "datamove_test" };
            // The entry point is invoked by reflection. The thread is background so it cannot keep
            // the test process alive, and it must be set to STA before Start for Windows Forms.
            var ui = new Thread(() => typeof(DatamoveForm).Assembly.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Invoke needs a created handle. The checks run before Application.Run, so once the
            // form exists both check texts have been caught.
            Until(() => (Form = Application.OpenForms.OfType<DatamoveForm>().FirstOrDefault(f => f.IsHandleCreated)) != null);
            StartMessages = MessageBoxes.Take();
        }

        public static void Until(Func<bool> done)
        {
            // 600 tries 100 ms apart give about 60 seconds before TimeoutException.
            for (int i = 0; i < 600; i++)
            {
                if (done()) return;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        public static void MySqlRun(params string[] sqls)
        {
            using (var conn = new MySqlConnection(MySql))
            {
                conn.Open();
                // Runs the statements in order; the first failure throws and skips the rest.
                foreach (string sql in sqls) new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public static List<string> MySqlRows(string sql)
        {
            var rows = new List<string>();
            using (var conn = new MySqlConnection(MySql))
            {
                conn.Open();
                using (var reader = new MySqlCommand(sql, conn).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Fields joined with "|". Byte arrays become hex such as 01-02-FF, and a
                        // DBNull prints as an empty string.
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i] is byte[] b ? BitConverter.ToString(b) : reader[i].ToString())));
                    }
                }
            }
            return rows;
        }

        public T Control<T>(string name) where T : Control
        {
            // Looks up direct children of the form by Name; the cast fails if the type differs.
            return (T)Form.Controls[name];
        }

        /// <summary>Runs on the window's thread and returns what it gives.</summary>
        public T Ui<T>(Func<T> work)
        {
            // Blocks until work has run on the form's thread, then unboxes its result.
            return (T)Form.Invoke(work);
        }

        public void Click(string button)
        {
            // Returns 0 only so the action fits Func<T>.
            Ui(() => { Control<Button>(button).PerformClick(); return 0; });
        }

        public void DoubleClick(string list)
        {
            // OnDoubleClick is protected, so reflection raises the DoubleClick handlers without
            // mouse input.
            Ui(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control<ListView>(list), new object[] { EventArgs.Empty }));
        }

        public List<string> Rows(string list)
        {
            // One string per item: its subitem texts, starting with the item text, joined by
            // commas.
            return Ui(() => Control<ListView>(list).Items.Cast<ListViewItem>()
                .Select(item => string.Join(",", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList());
        }

        public void Select(string list, params string[] names)
        {
            Ui(() =>
            {
                // Every item is set, so items not named are deselected; with no names, nothing
                // stays selected.
                foreach (ListViewItem item in Control<ListView>(list).Items) item.Selected = names.Contains(item.Text);
                return 0;
            });
        }

        /// <summary>Puts exactly these tables on the right, through the window's own buttons.</summary>
        public void Choose(params string[] tables)
        {
            // Moving everything left first means only the selected tables end up on the right;
            // none if the list is empty.
            Click("btnRtoLALL");
            Select("lvSource", tables);
            Click("btnLtoR");
        }

        /// <summary>Presses 数据迁移 and waits until the buttons come back.</summary>
        public List<string> Move()
        {
            MessageBoxes.Take();
            Click("btnMove");
            // Both buttons are polled through Ui until enabled again.
            Until(() => Ui(() => Control<Button>("btnMove").Enabled && Control<Button>("btnLtoR").Enabled));
            return MessageBoxes.Take();
        }

        public void Dispose()
        {
            Ui(() => { Form.Close(); return 0; });
            File.Delete(FirebirdFile);
        }
    }
}
