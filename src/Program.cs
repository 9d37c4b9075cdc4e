/*
 * Starts the program by running the Compiler form on a single-threaded apartment thread with
 * visual styles turned on.
 */
using System;
using System.Windows.Forms;

namespace Compiler
{
    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Compiler());
        }
    }
}
