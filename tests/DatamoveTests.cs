/*
 * Tests share one Window fixture, which xUnit creates once for the whole class, so every test
 * drives the same open form and must leave the list views in a usable state. The constructor runs
 * before each test and resets the MySQL targets. Tests act through Window's helpers: button
 * clicks, selections and double clicks on the form's thread. They then check three things: list
 * view rows, message box texts captured by MessageBoxes, and the MySQL rows the migration wrote.
 */
using System.IO;
using System.Windows.Forms;
using datamove.control;
using Xunit;

namespace datamove.tests
{
    public class DatamoveTests : IClassFixture<Window>
    {
        readonly Window window;

        public DatamoveTests(Window window)
        {
            this.window = window;
            // Empties every target a test migrates into, so the form's empty-table check passes.
            // KQZ_ATTRULE then gets a marker row 42: tests expect it to survive when KQZ_ATTRULE
            // is not migrated and to be gone when it is.
            Window.MySqlRun("DELETE FROM KQ_SHIFT", "DELETE FROM KQ_BAD", "DELETE FROM KQZ_Rule", "DELETE FROM KQZ_Employee",
                "DELETE FROM KQZ_ATTRULE", "INSERT INTO KQZ_ATTRULE VALUES (42)");
        }

        [Fact]
        public void StartChecksBothConnectionsAndListsTheFilteredTables()
        {
            // Captured by the fixture while Main checked the Firebird connection and then the
            // MySQL one, so one text per check.
            Assert.Equal(new[] { "数据库连接成功", "数据库连接成功" }, window.StartMessages);
            var tables = window.Rows("lvSource");
            tables.AddRange(window.Rows("lvDestination"));
            tables.Sort(string.CompareOrdinal);
            // Sorted because the split between the two lists depends on earlier tests. The
            // Firebird file holds eleven tables and a view, and only these seven may appear, in
            // Firebird's upper-case names.
            Assert.Equal(new[] { "KQZ_ATTRULE", "KQZ_EMPLOYEE", "KQZ_RULE", "KQ_BAD", "KQ_SHIFT", "MJ_DOOR", "R_SHIFT_PRD" }, tables);
        }

        [Fact]
        public void ConnectionChecksRefuseEmptyFieldsAndBadConnections()
        {
            // Drops texts from earlier tests so exactly the four boxes below are compared, in call
            // order.
            MessageBoxes.Take();
            // On the window's thread, as Main runs them: Mono's X11 driver is not safe for a
            // second thread of windows.
            window.Ui(() =>
            {
                // Empty database file and, next, empty port each fail the field check; a missing
                // file and a wrong password each reach a connection attempt that fails.
                BeforeMove.FireBirdTest("localhost", "", "SYSDBA", "masterkey");
                BeforeMove.mysqlTest("127.0.0.1", Window.MySqlDatabase, "datamove_test", "", "datamove_test");
                BeforeMove.FireBirdTest("localhost", window.FirebirdFile + ".missing", "SYSDBA", "masterkey");
                BeforeMove.mysqlTest("127.0.0.1", Window.MySqlDatabase, "datamove_test", Window.MySqlPort, "wrong");
                return 0;
            });
            Assert.Equal(new[] { "请将数据库信息填写完整", "请将数据库信息填写完整", "数据库连接失败!", "数据库连接失败!" }, MessageBoxes.Take());
        }

        [Fact]
        public void ButtonsAndDoubleClicksMoveRows()
        {
            window.Click("btnLtoRALL");
            Assert.Empty(window.Rows("lvSource"));
            Assert.Equal(7, window.Rows("lvDestination").Count);
            window.Click("btnRtoLALL");
            Assert.Empty(window.Rows("lvDestination"));
            var source = window.Rows("lvSource");

            // Picks the first and third rows, leaving source[1] as the only row on the left, which
            // the next assertion expects to be selected.
            window.Select("lvSource", source[0], source[2]);
            window.Click("btnLtoR");
            Assert.Equal(new[] { source[0], source[2] }, window.Rows("lvDestination"));
            Assert.Equal(source[1], window.Ui(() => window.Control<ListView>("lvSource").SelectedItems[0].Text));

            // Raises DoubleClick, which moves the selected source[1] and appends it after the rows
            // already on the right.
            window.DoubleClick("lvSource");
            Assert.Equal(new[] { source[0], source[2], source[1] }, window.Rows("lvDestination"));

            window.Select("lvDestination", source[2]);
            window.Click("btnRtoL");
            // After source[2] goes back, this double click moves source[0] back as well, leaving
            // only source[1] on the right.
            window.DoubleClick("lvDestination");
            Assert.Equal(new[] { source[1] }, window.Rows("lvDestination"));
        }

        [Fact]
        public void MigrationCopiesEveryChosenTable()
        {
            window.Choose("KQ_SHIFT", "R_SHIFT_PRD", "KQZ_RULE", "KQZ_EMPLOYEE", "KQZ_ATTRULE");
            var messages = window.Move();

            // A single box is expected, the completion message; any failure box would make a
            // second.
            Assert.Single(messages);
            Assert.StartsWith("数据迁移完成共用时", messages[0]);
            var results = window.Rows("lvResult");
            results.Sort(string.CompareOrdinal);
            // Each row is the table name, the rows read and the rows written; the total row sums
            // 2+0+1+1+1 = 5 for both. KQZ_Rule carries the MySQL spelling.
            Assert.Equal(new[] { "KQZ_ATTRULE,1,1", "KQZ_EMPLOYEE,1,1", "KQZ_Rule,1,1", "KQ_SHIFT,2,2", "R_SHIFT_PRD,0,0", "总和,5,5" }, results);
            // CONCAT turns date and time columns into text. The second source row set only ID and
            // NAME, so its NULLs read back as empty fields, and its quote must survive.
            Assert.Equal(new[] {
                "1|2|3000000000|1.5|AB|day \\ shift|2024-01-02|08:30:00|2024-01-02 08:30:00",
                "2|||||O'Brien|||" }, Window.MySqlRows("SELECT ID, CODE, BIG, RATE, TAG, NAME, CONCAT(WDATE), CONCAT(WTIME), CONCAT(STAMP) FROM KQ_SHIFT ORDER BY ID"));
            // Binary columns come back as hyphenated hex; the NULL HDCPINFO becomes an empty last
            // field.
            Assert.Equal(new[] { "7|01-02-FF" }, Window.MySqlRows("SELECT * FROM KQZ_Rule"));
            Assert.Equal(new[] { "5|li|89-50-4E-47|" }, Window.MySqlRows("SELECT * FROM KQZ_Employee"));
            // Only the migrated 7 is left, so the marker row 42 is gone.
            Assert.Equal(new[] { "7" }, Window.MySqlRows("SELECT * FROM KQZ_ATTRULE"));
        }

        [Fact]
        public void RefusedRowIsCountedAndLogged()
        {
            // Removes the log so the text checked below comes from this run only.
            File.Delete(@"C:\log.log");
            window.Choose("KQ_BAD");
            window.Move();

            // Both source rows have ID 1 and the MySQL KQ_BAD has ID as primary key, so the second
            // insert is refused: 2 read, 1 written.
            Assert.Equal(new[] { "KQ_BAD,2,1", "总和,2,1" }, window.Rows("lvResult"));
            Assert.Equal(new[] { "1|3.5" }, Window.MySqlRows("SELECT * FROM KQ_BAD"));
            // The expected log entry names KQ_BAD and the refused row's position, 2.
            Assert.Contains("表KQ_BAD第2条数据", File.ReadAllText(@"C:\log.log"));
            // KQZ_ATTRULE was not chosen, so the marker is untouched.
            Assert.Equal(new[] { "42" }, Window.MySqlRows("SELECT * FROM KQZ_ATTRULE"));
        }

        [Fact]
        public void MigrationNeedsChosenAndEmptyTables()
        {
            window.Choose();
            // With nothing on the right, only the prompt appears and no table is touched.
            Assert.Equal(new[] { "请选择要进行数据迁移的表" }, window.Move());

            Window.MySqlRun("INSERT INTO KQ_BAD VALUES (9, 9)");
            window.Choose("KQ_SHIFT", "KQ_BAD");
            Assert.Equal(new[] { "MYSQL中,表：KQ_BAD,不为空，如进行数据迁移，需先将表清空" }, window.Move());
            // KQ_SHIFT is chosen before the non-empty KQ_BAD yet stays empty, so all targets are
            // checked before anything is copied.
            Assert.Empty(Window.MySqlRows("SELECT * FROM KQ_SHIFT"));
            Assert.Equal(new[] { "9|9" }, Window.MySqlRows("SELECT * FROM KQ_BAD"));
            Assert.Equal(new[] { "42" }, Window.MySqlRows("SELECT * FROM KQZ_ATTRULE"));
        }

        [Fact]
        public void FirebirdUpdatesReturnTheirFailures()
        {
            // Reuses the Firebird connection string the form built from Main's arguments.
            var firebird = new FirebirdExecute(((DatamoveForm)window.Form).SConStr);
            // Both update methods report a failing statement as -1 rather than throwing.
            Assert.Equal(-1, firebird.ExecuteUpdate("DROP TABLE NO_SUCH_TABLE"));
            Assert.Equal(-1, firebird.ExecuteUpdateDB("DROP TABLE NO_SUCH_TABLE"));
            firebird.CloseConn();
        }
    }
}
