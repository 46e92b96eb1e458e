using System;
using System.Windows.Forms;
using datamove.control;

namespace datamove
{
    static class Program
    {
        /// <summary>
        /// Arguments: Firebird server, database file, user, password; MySQL server, database,
        /// user, port, password.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            BeforeMove.FireBirdTest(args[0], args[1], args[2], args[3]);
            string firebirdString = BeforeMove.SConStr;
            BeforeMove.mysqlTest(args[4], args[5], args[6], args[7], args[8]);
            Application.Run(new DatamoveForm(firebirdString, BeforeMove.SConStr, args[1], args[5]));
        }
    }
}
