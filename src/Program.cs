/*
 * Sets up the Windows Forms UI, then initializes logging before the message dictionary, because
 * filling the dictionary writes trace entries through Log.TraceLog, and only then runs the main
 * form.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace BackupDataConverter
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            //ログ初期化
            Log.Initialize();
            //エラーメッセージ初期化
            View.Message.CreateMessageDictionary();
            //メイン画面
            Application.Run(new View.MainForm());
        }
    }
}
