/*
 * Lets the user pick Firebird tables and copy their rows into MySQL tables of the same name. The
 * source list is filled from Firebird's user tables, filtered by name, and the buttons and
 * double-clicks move names between the source and destination lists. Before starting, the move
 * button checks that every chosen MySQL table is empty, except KQZ_ATTRULE, which it clears. The
 * transfer then runs on a worker thread: it creates helper objects in Firebird, has a stored
 * procedure turn each row into MySQL INSERT text, and replays that text on MySQL in 1000-row
 * transactions. Per-table counts collect in lvList, and the callback marshals ShowResult onto the
 * UI thread to display them, re-enable the controls, reconnect to Firebird and drop the helper
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Common;
using System.Data;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace datamove
{
    public partial class DatamoveForm : Form
    {
        /// <summary>
        /// Kept so ShowResult can open a fresh Firebird connection after each transfer.
        /// </summary>
        public string SConStr = "";
        public string DConsStr = "";
        public string SDBStr = "";
        public string DDBStr = "";
        /// <summary>
        /// Replaced by a new instance in ShowResult after every transfer. mysqlExecute lives as
        /// long as the form.
        /// </summary>
        FirebirdExecute fbExecute;
        MySqlExecute mysqlExecute;
        /// <summary>
        /// True while a MySQL transaction opened by startTran is still uncommitted. The batch
        /// commits and the catch block commit only when it is set.
        /// </summary>
        bool isstartTran;

        /// <summary>
        /// Times each run from the start of TransferDataOfTable to its completion message.
        /// </summary>
        Stopwatch SW = new Stopwatch();
        /// <summary>
        /// Holds the 1-based row number of the statement being run, so log entries name the row
        /// that was in progress.
        /// </summary>
        private int errorDataNum;
        /// <summary>
        /// These totals add up across all tables of one run. btnMove_Click zeroes them before each
        /// transfer.
        /// </summary>
        private int SumSuccess;
        private int SumData;

        /// <summary>
        /// Written by the worker thread during a transfer and read by ShowResult on the UI thread
        /// only after it ends. Cleared at the start of each transfer.
        /// </summary>
        List<string> lvList = new List<string>();
        /// <summary>
        /// False while TransferDataOfTable runs. The single-item move handlers check it before
        /// changing the lists.
        /// </summary>
        bool CouldMove = true;

        /// <summary>
        /// Both database helpers are built before InitializeComponent. lvSDataBind must come after
        /// it, because it fills lvSource.
        /// </summary>
        public DatamoveForm(string SStr, string DStr,string SDB,string DDB)
        {
            fbExecute = new FirebirdExecute(SStr);
            SConStr = SStr;
            mysqlExecute = new MySqlExecute(DStr);

            InitializeComponent();
            lvSDataBind();
        }

        private void btnLtoR_Click(object sender, EventArgs e)
        {
            // The buttons are disabled during a transfer, but double-clicks on the lists still
            // call this handler, so this check is what stops list changes then.
            if (CouldMove)
            {
                ListView.SelectedListViewItemCollection items = lvSource.SelectedItems;
                if (items.Count == 0)
                {
                    return;
                }
                foreach (ListViewItem item in items)
                {
                    lvSource.Items.Remove(item);
                    lvDestination.Items.Add(item);
                }
                // When items remain and none is selected, the top one is selected, so a further
                // click or press moves it next.
                if (lvSource.SelectedItems.Count == 0 && lvSource.Items.Count > 0)
                {
                    lvSource.Items[0].Selected = true;
                }
            }
        }

        /// <summary>
        /// Mirror of btnLtoR_Click: moves the selected destination items back to the source list
        /// under the same CouldMove rule.
        /// </summary>
        private void btnRtoL_Click(object sender, EventArgs e)
        {
            if (CouldMove)
            {
                ListView.SelectedListViewItemCollection items = lvDestination.SelectedItems;
                if (items.Count == 0)
                {
                    return;
                }
                foreach (ListViewItem item in items)
                {
                    lvDestination.Items.Remove(item);
                    lvSource.Items.Add(item);
                }
                // Reselects the first remaining destination item, as the left-to-right handler
                // does for the source list.
                if (lvDestination.SelectedItems.Count == 0 && lvDestination.Items.Count > 0)
                {
                    lvDestination.Items[0].Selected = true;
                }
            }
        }

        public void lvSDataBind()
        {
            // Asks Firebird's system catalogue for relations with system flag 0 and no view
            // definition, which leaves only user tables.
            string sqlstr = "SELECT RDB$RELATION_NAME FROM RDB$RELATIONS WHERE RDB$SYSTEM_FLAG = 0 AND RDB$VIEW_BLR IS NULL ";
            DataTable dt = null;
            fbExecute.GetExecuteDT(sqlstr,out dt);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Names are trimmed and upper-cased only for matching. For example, "kq_card " is
                // kept, "R_SHIFT_PRD" is kept, "KQCX_1" and "KQZ_LOG" are dropped, and "ABC" is
                // dropped.
                if (dt.Rows[i][0].ToString().ToUpper().Trim().StartsWith("KQ") || dt.Rows[i][0].ToString().ToUpper().Trim().StartsWith("MJ") || dt.Rows[i][0].ToString().ToUpper().Trim() == "R_SHIFT_PRD")
                {
                    if (!dt.Rows[i][0].ToString().ToUpper().Trim().StartsWith("KQZ_DZ") && !dt.Rows[i][0].ToString().ToUpper().Trim().StartsWith("KQCX") && dt.Rows[i][0].ToString().ToUpper().Trim() != "KQZ_LOG")
                    {
                        // The list shows the trimmed name in its stored case, and that text is
                        // what later reaches the SQL statements.
                        lvSource.Items.Add(dt.Rows[i][0].ToString().Trim());
                    }
                }
            }
        }

        /// <summary>
        /// The call returns at once. The delegate's BeginInvoke runs TransferDataOfTable on a
        /// thread-pool thread and calls CallBackMethod when it returns.
        /// </summary>
        public void BeginTransfer(string[] tableName)
        {

            ReadAndInsertHandler readAndInsertDel = new ReadAndInsertHandler(TransferDataOfTable);
            AsyncCallback fullCallBack = new AsyncCallback(CallBackMethod);
            readAndInsertDel.BeginInvoke( tableName,fullCallBack, null);

        }

        private void btnMove_Click(object sender, EventArgs e)
        {
            if (lvDestination.Items.Count == 0)
            {
                MessageBox.Show("请选择要进行数据迁移的表");
                return;
            }
            // TransferDataOfTable only adds to these counters, so they must be reset here, or
            // totals would carry over from the last run.
            SumSuccess = 0;
            SumData = 0;
            lvResult.Items.Clear();
            // The buttons stay disabled until either the refusal branch below or ShowResult
            // re-enables them.
            btnLtoR.Enabled = false;
            btnRtoL.Enabled = false;
            btnMove.Enabled = false;
            btnLtoRALL.Enabled = false;
            btnRtoLALL.Enabled = false;
            // KQZ_ATTRULE in MySQL is emptied only when it is chosen and the check below lets the
            // move go on; its rows do not count against that check.
            string strm = "delete from KQZ_ATTRULE";

            // Each destination item fills exactly one slot in either branch of the loop, so the
            // array ends full and in list order.
            string[] tableName = new string[lvDestination.Items.Count];
            int tablenum = 0;
            IDataReader dr = null;
            string datastr = "";
            // Turns false as soon as any existing target table other than KQZ_ATTRULE holds rows.
            bool CouldEmpty = true;

            //判断目标库中的表是否存在，是否为空
            string tablecount, countstr;
            foreach (ListViewItem item in lvDestination.Items)
            {
                // information_schema.TABLES is matched by name in this connection's database.
                countstr = String.Format("SELECT count(*) from information_schema.TABLES where TABLE_SCHEMA=database() and TABLE_NAME='{0}'", item.Text.Replace("'", "''"));
                mysqlExecute.ExcuteQuery(countstr, out dr);
                // count(*) always yields one row, so a single Read is enough.
                dr.Read();
                tablecount = dr[0].ToString();
                dr.Dispose();
                dr.Close();

                // The row count is checked only when the table exists. Missing tables are still
                // passed on for transfer.
                if (tablecount == "1")
                {
                    tableName[tablenum++] = item.Text;
                    //判断目标库是否为空
                    string selstr = String.Format("select count(*) from `{0}` ", item.Text.Replace("`", "``"));
                    mysqlExecute.ExcuteQuery(selstr, out dr);
                    while (dr.Read())
                    {
                        // Compares the count as text, so only "0" counts as empty. The KQZ_ATTRULE
                        // exemption matches that exact case only.
                        if (dr[0].ToString() != "0" && item.Text != "KQZ_ATTRULE")
                        {
                            // Collects offending names as "A,B," for the refusal message.
                            datastr = datastr + item.Text + ",";
                            CouldEmpty = false;
                        }
                    }
                    dr.Dispose();
                    dr.Close();
                }
                else
                {
                    tableName[tablenum++] = item.Text;
                    dr.Dispose();
                    dr.Close();
                    
                }
            }

            // If any target table has rows, the whole move is refused and the buttons are
            // re-enabled. Nothing has been transferred or deleted at this point.
            if (!CouldEmpty)
            {
                MessageBox.Show("MYSQL中,表：" + datastr + "不为空，如进行数据迁移，需先将表清空");
                btnLtoR.Enabled = true;
                btnRtoL.Enabled = true;
                btnMove.Enabled = true;
                btnLtoRALL.Enabled = true;
                btnRtoLALL.Enabled = true;
                CouldMove = true;
                return;
            }

            dr.Dispose();
            dr.Close();
            // Array.IndexOf matches exactly, case included. The delete runs on the UI thread
            // before the worker starts.
            if (Array.IndexOf(tableName, "KQZ_ATTRULE") >= 0)
            {
                mysqlExecute.ExecuteNonQuery(strm);
            }
            BeginTransfer(tableName);
        }

        //生成脚本生成临时表
        const string DropProc = "DROP PROCEDURE PRO_INSERT";
        /// <summary>
        /// DropProc and these statements, together with the create statements, manage the helper
        /// procedure, view and table the transfer needs in Firebird.
        /// </summary>
        const string DropView = "DROP VIEW KQZ_SYSCOLUMN";
        const string DropTable = "DROP TABLE DATA_EVMERIX";
        /// <summary>
        /// Each generated INSERT statement is stored as one row of this table and must fit in 6000
        /// characters.
        /// </summary>
        const string CreatTable = "CREATE TABLE Data_evmerix( SQLSTR  VARCHAR(6000) )";
        /// <summary>
        /// Lists each column of every relation with its type name, length, nullability and
        /// position. Joining RDB$TYPES on RDB$FIELD_TYPE turns the numeric type code into names
        /// such as VARYING or TIMESTAMP.
        /// </summary>
        const string CreatView = @"CREATE VIEW KQZ_SYSCOLUMN( NAME, XTYPE, RDB$FIELD_LENGTH, RDB$NULL_FLAG, RDB$DEFAULT_COLLATE_NAME,  RDB$DEFAULT_SOURCE, RDB$COMPUTED_SOURCE, RDB$FIELD_SUB_TYPE, RDB$FIELD_PRECISION, TABLENAME) AS SELECT TRIM(RF.RDB$FIELD_NAME) AS NAME, T.RDB$TYPE_NAME AS XTYPE, F.RDB$FIELD_LENGTH AS FieldLength, RF.RDB$NULL_FLAG AS AllowNulls, CS.RDB$DEFAULT_COLLATE_NAME AS CharacterSet, RF.RDB$DEFAULT_SOURCE AS Defaultvalue, F.RDB$COMPUTED_SOURCE AS ComputedSource, F.RDB$FIELD_SUB_TYPE AS SubType, F.RDB$FIELD_PRECISION AS FieldPrecision, RF.RDB$RELATION_NAME AS TABLENAME FROM RDB$RELATION_FIELDS RF LEFT JOIN RDB$FIELDS F ON (F.RDB$FIELD_NAME = RF.RDB$FIELD_SOURCE) LEFT JOIN RDB$TYPES T ON (T.RDB$TYPE = F.RDB$FIELD_TYPE) LEFT JOIN RDB$CHARACTER_SETS CS ON (CS.RDB$CHARACTER_SET_ID = F.RDB$CHARACTER_SET_ID) WHERE T.RDB$FIELD_NAME = 'RDB$FIELD_TYPE' ORDER BY RF.RDB$FIELD_POSITION";
        /// <summary>
        /// For one table, builds and runs an INSERT ... SELECT that writes one MySQL INSERT
        /// statement per source row into Data_evmerix. BLOB columns are left out. NULLs become
        /// NULL, and text has backslashes and quotes escaped. Timestamps are cut to 19 characters,
        /// times to 8 and dates to 10. Dates before 1900-01-01 are replaced with 1900-01-01, and
        /// unlisted types are written as NULL. The column and value lists are built in the same
        /// loop, so they stay aligned.
        /// </summary>
        const string CreatProc = @"

 CREATE or alter procedure PRO_INSERT (                                                                                                         
  TABLENAME varchar(256))                                                                                                                         
 as                                                                                                                                              
 declare variable TEMPSTR2 varchar(4000) = '';                                                                                                   
 declare variable TEMPSTR1 varchar(4000) = '';                                                                                                  
  declare variable STRSQL2 varchar(8000) = '';                                                                                                   
  declare variable STRSQL1 varchar(8000) = '';                                                                                                   
  declare variable STRSQL varchar(8000) = '';                                                                                                    
  begin                                                                                                                                          
  /* Procedure Text */                                                                                                                           
  DELETE FROM Data_evmerix;                                                                                                                        
  strsql = 'insert into Data_evmerix select '' insert into '||tablename||' (';                                                                 

  strsql1 = ' values (''||';                                                                                                                 

  FOR select col||'||'',''||' ,name||','   from (select                                                                                          
  CASE                                                                                                                                           
  when a.xtype ='SHORT'  then 'case when '||a.name||' is null then ''NULL'' else '||'CAST('||a.name ||' AS varchar(12))'||' end' --SMALLINT                                                                                                                                                          
   when a.xtype ='LONG'  then 'case when '||a.name||' is null then ''NULL'' else '||'CAST('||a.name ||' AS varchar(11))'||' end' --INTEGER     
   when a.xtype ='FLOAT'  then 'case when '||a.name||' is null then ''NULL'' else '||'''''''''||'||'CAST('||a.name ||' AS varchar(20))'||'||'''''''''||' end' --FLOAT                                                                                                                                                             
   when a.xtype ='VARYING' then 'case when '||a.name||' is null then ''NULL''  else '||'''''''''||'||'replace(replace('||a.name||',''\'',''\\''),'''''''','''''''''''')' || '||'''''''''||' end' --VARCHAR                                                                   
   when a.xtype ='TEXT' then 'case when '||a.name||' is null then ''NULL'' else '||'''''''''||'||'replace(replace('||a.name||',''\'',''\\''),'''''''','''''''''''')' || '||'''''''''||' end' --CHAR                                                                                                                                                         
  when a.xtype ='TIMESTAMP'  then 'case when '||a.name||' is null then ''NULL'' else case when '||a.name||'<''1900-01-01''then ''''''1900-01-01 0:00:00'''''' else '||'''''''''||'||'substring(CAST('||a.name ||' AS varchar(40)) from 1 for 19)'|| '||'''''''''||' end end' --DATETIME                                                                                                                                                                   
  when a.xtype ='TIME'  then 'case when '||a.name||' is null then ''NULL'' else '||'''''''''||'||'substring(CAST('||a.name ||' AS varchar(40)) from 1 for 8)'|| '||'''''''''||' end' --VARCHAR                                                                                                     
  when a.xtype ='DATE'  then 'case when '||a.name||' is null then ''NULL'' else case when '||a.name||'<''1900-01-01''then ''''''1900-01-01'''''' else '||'''''''''||'||'substring(CAST('||a.name ||' AS varchar(40)) from 1 for 10)'|| '||'''''''''||' end end' --DATETIME                                                                                                                                                                               
  when a.xtype ='INT64'  then 'case when '||a.name||' is null then ''NULL'' else '||'CAST('||a.name ||' AS varchar(23))'||' end' --FLOAT
 else '''NULL'''                                                                                                                                          
  END                                                                                                                                            
  as col,a.name                                                                                                                                  
  from kqz_syscolumn a where a.tablename = :tablename AND A.xtype <> 'BLOB') t into :tempstr1,:tempstr2 DO                                                                                                                                                                                       
  BEGIN                                                                                                                                          
  strsql1 = strsql1||tempstr1;                                                                                                                   
  STRSQL2 = STRSQL2||tempstr2;                                                                                                                   
  END                                                                                                                                        

  strsql = strsql||substring(strsql2 from 1 for CHAR_LENGTH(strsql2)-1)||') '||substring(strsql1 from 1 for CHAR_LENGTH(strsql1)-4)||') '' from '||tablename;                                                                                                                                  

  if (strsql IS NOT NULL) then                                                                                                                   
  BEGIN                                                                                                                                          
  execute statement strsql;                                                                                                                      
  END
end ";
        /// <summary>
        /// 将数据库表从Firebird迁入MYSQL
        /// </summary>
        /// <param name="tableName"></param>
        private void TransferDataOfTable(string[] tableName)
        {
            // CouldMove blocks the list-move buttons while this runs on a worker thread. ShowResult
            // sets it back to true on the UI thread.
            CouldMove = false;
            // Reset and start timing, and clear the previous results, before touching the
            // databases, so the reported time covers the setup as well.
            SW.Reset();
            lvList.Clear();
            SW.Start();
            // Dropping first clears helper objects left by an earlier run. The plain CREATE TABLE
            // and CREATE VIEW in Creat would otherwise meet objects that already exist.
            Drop();
            Creat();
            IDataReader dr = null;
            string strSql = "";

            foreach (var ttableName in tableName)         //遍历要迁移的表
            {
                if (ttableName != "KQZ_RULE")
                {
                    // Reset for each table, so a transaction flag can never carry over from the
                    // previous table.
                    isstartTran = false;
                    
                    try
                    {
                        int datanum;
                        int successnum;
                        errorDataNum = 0;

                        // PRO_INSERT fills DATA_EVMERIX with one ready-made MySQL INSERT text per
                        // source row, so the rows read below are complete statements, not data. It
                        // clears DATA_EVMERIX first, so each table sees only its own statements.
                        strSql = String.Format("EXECUTE PROCEDURE PRO_INSERT('{0}')", ttableName.Replace("'", "''"));   //生成插入脚本到临时表
                        // The procedure runs to completion on Firebird before DATA_EVMERIX is
                        // read, so the reader sees the full set of statements for this table.
                        fbExecute.ExecuteNonQuery(strSql);
                        datanum = 0;
                        successnum = 0;
                        fbExecute.ExcuteQuery("SELECT * FROM DATA_EVMERIX ", out dr);
                        // The returned flag tells whether a transaction is now open. Later commits
                        // are made only when it is true.
                        isstartTran = mysqlExecute.startTran();
                        while (dr.Read())
                        {
                            datanum++;
                            ShowContentInLabel("正在操作表" + ttableName + "第" + datanum.ToString() + "行");
                            // Set before the statement runs, so both the failure log below and the
                            // catch block report this row.
                            errorDataNum = datanum;
                            strSql = dr[0].ToString();                                          ///执行从Firebird中读出的语句到MYSQL中

                            // A return of -1 counts as a failed row. The row is logged and the
                            // loop goes on with the next statement.
                            if (mysqlExecute.ExecuteNonQuery(strSql, null) != -1)
                            {
                                successnum++;
                                // Counts only successful rows. With 2500 successes, commits happen
                                // at 1000 and 2000, and the final 500 are committed after the
                                // loop. Failed rows do not advance the count, so a batch can span
                                // more than 1000 statements.
                                if (successnum % 1000 == 0)
                                {
                                    if (isstartTran)
                                    {
                                        mysqlExecute.comTran();
                                        isstartTran = false;
                                    }
                                    isstartTran = mysqlExecute.startTran();      //每1000条提交事务一次
                                }
    
                            }
                            else
                            {
                                WriteLog("表" + ttableName + "第" + errorDataNum.ToString() + "条数据");
                            }
                        }
                        // Commits the rows after the last multiple of 1000, such as the final 500
                        // of 2500.
                        mysqlExecute.comTran();                                  //表数据执行完毕提交事务
                        isstartTran = false;

                        // PRO_INSERT leaves BLOB columns out, so the employee photo and HDCPINFO
                        // bytes are copied afterwards by employee id. The match ignores case,
                        // unlike the KQZ_RULE check above.
                        if (ttableName.ToUpper() == "KQZ_EMPLOYEE")//照片表为二进制，特殊处理
                        {
                            string selStr = "select employeeid,photo,HDCPINFO from KQZ_Employee";
                            DataTable dtdata = null;
                            fbExecute.GetExecuteDT(selStr, out dtdata);
                            for (int i = 0; i < dtdata.Rows.Count; i++)
                            {
                                SqlParameter[] parms = {
                                                new SqlParameter("@EmployeeID",SqlDbType.BigInt),
                                                new SqlParameter("@photo",SqlDbType.Image),
                                                new SqlParameter("@hdcpinfo",SqlDbType.Image)
                                            };
                                Int32 id = Convert.ToInt32(dtdata.Rows[i][0]);
                                parms[0].Value = id;
                                // A DBNull value turns into an empty string through ToString, so
                                // empty results are sent as database NULL. Otherwise the value is
                                // cast to a byte array.
                                if (dtdata.Rows[i][1].ToString() != "")
                                {
                                    parms[1].Value = (byte[])dtdata.Rows[i][1];
                                }
                                else
                                {
                                    parms[1].Value = DBNull.Value;
                                }
                                if (dtdata.Rows[i][2].ToString() != "")
                                {
                                    parms[2].Value = (byte[])dtdata.Rows[i][2];
                                }
                                else
                                {
                                    parms[2].Value = DBNull.Value;
                                }
                                strSql = "update KQZ_Employee set photo=@photo,hdcpinfo=@hdcpinfo where employeeid=@EmployeeID";
                                // These updates run after this table's commit. Their results are
                                // not checked and do not change datanum or successnum.
                                mysqlExecute.ExecuteNonQuery(strSql, parms);
                            }
                        }
                        // Records "name,total,success". For example, 1200 rows with 3 failures
                        // give "T,1200,1197".
                        lvList.Add(ttableName + "," + datanum.ToString() + "," + successnum.ToString());

                        SumData = SumData + datanum;
                        SumSuccess = SumSuccess + successnum;
                    }
                    catch (Exception)
                    {
                        // Commits whatever is open, so rows that succeeded before the exception
                        // stay in MySQL. The table is then marked as failed in both count columns.
                        if (isstartTran)
                        {
                            mysqlExecute.comTran();
                            isstartTran = false;
                        }
                        lvList.Add(ttableName + "," + "失败" + "," + "失败");
                        WriteLog("表" + ttableName + "第" + errorDataNum.ToString() + "条数据");
                        // Moves on to the next table. The finally block still runs first and
                        // closes the reader.
                        continue;
                    }
                    finally
                    {
                        // Closes the DATA_EVMERIX reader whether the table succeeded or threw.
                        if (dr != null && !dr.IsClosed)
                        {
                            dr.Dispose();
                            dr.Close();
                        }
                    }
                }
                else
                {
                    // KQZ_RULE skips the generated-statement path. Each row is inserted with
                    // parameters, and no transaction or batching is used.
                    try
                    {
                        //对规则的迁移    只迁移KQZ_Rule表
                        string selStr = "select * from KQZ_RULE";
                        DataTable dtdata = null;
                        fbExecute.GetExecuteDT(selStr, out dtdata);
                        int datanum = 0;
                        int successnum = 0;
                        errorDataNum = 0;
                        for (int i = 0; i < dtdata.Rows.Count; i++)
                        {
                            datanum++;
                            errorDataNum = datanum;
                            // Column 1 must hold bytes. A NULL there fails the cast, which sends
                            // the whole table to the catch block and marks it failed.
                            byte[] RuleStr = (byte[])dtdata.Rows[i][1];                     //data中保存了规则数据
                            Int32 RuleId = Convert.ToInt32(dtdata.Rows[i][0]);              //规则id
                            strSql = "INSERT INTO  KQZ_Rule (RuleID,RuleStr) VALUES  (@RULEID,@RULESTR)";
                            SqlParameter[] parms = {
                                                new SqlParameter("@RULEID",SqlDbType.BigInt),
                                                new SqlParameter("@RULESTR",SqlDbType.Image)
                                            };
                            parms[0].Value = RuleId;
                            parms[1].Value = RuleStr;
                            // Label numbering starts at 1, matching datanum.
                            ShowContentInLabel("正在操作表KQZ_Rule第" + (i + 1).ToString() + "行");
                            if (mysqlExecute.ExecuteNonQuery(strSql, parms) != -1)
                            {
                                successnum++;
                            }
                            else
                            {
                                WriteLog("表KQZ_Rule第" + errorDataNum.ToString() + "条数据");
                            }
                        }
                        // The result row uses the fixed name "KQZ_Rule", not the list text.
                        lvList.Add("KQZ_Rule" + "," + datanum.ToString() + "," + successnum.ToString());
                        SumData = SumData + datanum;
                        SumSuccess = SumSuccess + successnum;
                    }
                    catch (Exception)
                    {
                        lvList.Add(ttableName + "," + "失败" + "," + "失败");
                        WriteLog("表" + ttableName + "第" + errorDataNum.ToString() + "条数据");
                        continue;
                    }
                    finally
                    {
                        if (dr != null && !dr.IsClosed)
                        {
                            dr.Dispose();
                            dr.Close();
                        }
                    }
                }
            }

            // lvList rows are "name,total,success" strings. ShowResult splits them on commas, so
            // table names must not contain a comma.
            lvList.Add("总和" + "," + SumData.ToString() + "," + SumSuccess.ToString());
            // MessageBox.Show blocks this worker thread. CallBackMethod, and so ShowResult and the
            // re-enabled buttons, only follow after the user dismisses the box. The time is
            // rounded to two decimals, so 12.3456 s shows as 12.35.
            SW.Stop();
            MessageBox.Show("数据迁移完成共用时" + Math.Round(SW.Elapsed.TotalSeconds, 2) + "秒", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Its signature matches TransferDataOfTable, so BeginTransfer can run that method
        /// asynchronously through BeginInvoke.
        /// </summary>
        private delegate void ReadAndInsertHandler(string[] tableName);       //定义委托

        /// <summary>
        /// Appends one entry to a fixed log file. OpenOrCreate and the seek to the end add to the
        /// existing contents, and each message is framed by begin and end lines stamped with the
        /// current time.
        /// </summary>
        public static void WriteLog(string strLog)
        {

            FileStream fs = new FileStream(@"C:\log.log", FileMode.OpenOrCreate, FileAccess.Write);
            StreamWriter streamWriter = new StreamWriter(fs);
            streamWriter.BaseStream.Seek(0, SeekOrigin.End);

            streamWriter.WriteLine("---------------------------------LOG BEGIN:" + System.DateTime.Now.ToString());
            streamWriter.WriteLine(strLog);
            streamWriter.WriteLine("---------------------------------LOG END:" + System.DateTime.Now.ToString());
            streamWriter.Flush();
            streamWriter.Close();
            fs.Close();
        }

        #region 异步修改label
        /// <summary>
        /// Called from the worker thread for every row. BeginInvoke queues the update on the UI
        /// thread without waiting, so the transfer is not slowed by repainting and the label may
        /// lag behind the real row.
        /// </summary>
        private void ShowContentInLabel(string content)
        {
            if (this.InvokeRequired)
            {
                ShowContentInLabelHandler showContentLabelDel = new ShowContentInLabelHandler(ShowContentInLabel);
                this.BeginInvoke(showContentLabelDel, new object[] { content });
                return;
            }
            label1.Text = content;
        }
        private delegate void ShowContentInLabelHandler(string content);     //委托定义
        #endregion

        /// <summary>
        /// Double-clicks reuse the button handlers. Those handlers ignore their arguments, so
        /// passing null is harmless, and the CouldMove check still applies.
        /// </summary>
        private void lvSource_DoubleClick(object sender, EventArgs e)
        {
            btnLtoR_Click(null, null);
        }

        private void lvDestination_DoubleClick(object sender, EventArgs e)
        {
            btnRtoL_Click(null, null);
        }

        /// <summary>
        /// Reads the statements in execute.txt through GetSqlScript and runs each on Firebird in
        /// file order.
        /// </summary>
        private void getScript()
        {
            string[] strsql;
            FirebirdExecute.GetSqlScript("execute.txt", out strsql);
            foreach (string str in strsql)
            {
                fbExecute.ExecuteUpdate(str);
            }
        }

        private void CallBackMethod(IAsyncResult ar)
        {
            // The callback runs on the worker thread. BeginInvoke moves ShowResult onto the UI
            // thread, where it can touch the controls.
            this.BeginInvoke(new ShowResultHandler(ShowResult));
        }

        private delegate void ShowResultHandler();

        /// <summary>
        /// Each lvList entry splits on commas into name, total and success, which fill the result
        /// list's three columns. The summary row added last appears at the bottom.
        /// </summary>
        private void ShowResult()
        {
            lvResult.Items.Clear();
            label1.Text = "";
            char[] charSplit = { ',' };
            foreach (string tempstr in lvList)
            {
                string[] templine = tempstr.Split(charSplit);
                ListViewItem li = new ListViewItem(templine[0]);
                li.SubItems.Add(templine[1]);
                li.SubItems.Add(templine[2]);
                lvResult.Items.Add(li);
            }
            btnLtoR.Enabled = true;
            btnRtoL.Enabled = true;
            btnMove.Enabled = true;
            btnLtoRALL.Enabled = true;
            btnRtoLALL.Enabled = true;

            //数据迁完后关闭连接并创建新连接以解决超时问题
            fbExecute.CloseConn();
            fbExecute = new FirebirdExecute(SConStr);
            // Runs on the new connection, so the helper procedure, view and table exist in
            // Firebird only while a transfer is in progress.
            Drop();
            // Set last, so the list handlers unlock only after the results are shown and the
            // cleanup is done.
            CouldMove = true;
        }

        private void btnLtoRALL_Click(object sender, EventArgs e)
        {
            // A copy of the items is walked, as they are removed from lvSource. Unlike the
            // single-item buttons, this is not gated by CouldMove.
            foreach (ListViewItem item in new System.Collections.ArrayList(lvSource.Items))
            {
                lvSource.Items.Remove(item);
                lvDestination.Items.Add(item);
            }
        }

        /// <summary>
        /// Moves every destination item back to the source list, walking a copy for the same reason
        /// as btnLtoRALL_Click.
        /// </summary>
        private void btnRtoLALL_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in new System.Collections.ArrayList(lvDestination.Items))
            {
                lvDestination.Items.Remove(item);
                lvSource.Items.Add(item);
            }
        }

        /// <summary>
        /// The procedure goes first because it depends on the view and the table, and Firebird will
        /// not drop objects that a procedure still uses.
        /// </summary>
        private void Drop()
        {
            fbExecute.ExecuteUpdate(DropProc);
            fbExecute.ExecuteUpdate(DropView);
            fbExecute.ExecuteUpdate(DropTable);
        }

        /// <summary>
        /// The table and the view must exist before the procedure that reads the view and fills the
        /// table is compiled.
        /// </summary>
        private void Creat()
        {
            fbExecute.ExecuteUpdate(CreatTable);
            fbExecute.ExecuteUpdate(CreatView);
            fbExecute.ExecuteUpdate(CreatProc);
        }
    }
}
