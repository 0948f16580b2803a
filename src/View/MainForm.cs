/*
 * Runs the import screen. Load reads the settings and closes the form if they cannot be read. The
 * import button asks for a folder and runs DataConverter.Convert on a worker thread through
 * Task.Run. The worker's status and progress callbacks are marshalled back to the UI thread with
 * BeginInvoke. The dataConverter field is shared between the import and cancel handlers: cancel
 * only sets a flag on it while the import is awaited. Any error is logged, shown, and ends the
 * application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BackupDataConverter.Config;
using BackupDataConverter.Convert;

namespace BackupDataConverter.View
{
    /// <summary>
    /// メイン画面
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// 実行中の取込処理
        /// </summary>
        private DataConverter dataConverter;

        public MainForm()
        {
            try
            {
                Log.MethodStart();
                InitializeComponent();
                this.Text = Constants.Strings.DefaultMessageTitle;
                // 捕捉されなかった例外はログに残してソフトを終了する
                Application.ThreadException += (sender, e) => this.showSystemError(e.Exception);
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 起動時に利用者ソフト17の設定を読み込む。読めなければ終了する。
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                Log.MethodStart();
                try
                {
                    ConfigData.Read();
                }
                catch (Exception ex)
                {
                    Log.ErrorLog.Write(ex);
                    // The read error is caught here and shown as a message. The form then closes
                    // instead of the error reaching the ThreadException handler.
                    Message.Show(Message.Code0002, Constants.DisplayID.MainForm, MessageBoxButtons.OK);
                    this.Close();
                }
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 取込ボタン：選択したフォルダのデータを別スレッドで取り込む
        /// </summary>
        private async void buttonImport_Click(object sender, EventArgs e)
        {
            try
            {
                Log.MethodStart();
                string folder;
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    // Cancelling the dialog returns before any button state changes.
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    folder = dialog.SelectedPath;
                }

                // The buttons are swapped before the await, so a second import cannot start while
                // cancel is possible.
                this.buttonImport.Enabled = false;
                this.buttonCancel.Enabled = true;
                Log.TraceLog.Write(Constants.Log.DATA_READ_START);
                this.dataConverter = new DataConverter();
                List<ConvertInfo> convertInfoList;
                try
                {
                    // The callbacks run on the worker thread. Code after the await continues on
                    // the UI thread, where the buttons can be changed.
                    convertInfoList = await Task.Run(() => this.dataConverter.Convert(folder, this.updateStatus, this.updateProgress));
                }
                catch (Exception ex)
                {
                    // An exception from the worker is handed over here: under Mono it would not reach ThreadException.
                    this.showSystemError(ex);
                    // The buttons are not restored here because showSystemError calls
                    // Application.Exit.
                    return;
                }
                this.buttonCancel.Enabled = false;
                this.buttonImport.Enabled = true;

                this.showResult(convertInfoList);
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// キャンセルボタン：実行中の取込をキャンセルする
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Log.MethodStart();
                // Only the flag is set. The button states are restored in the import handler once
                // the awaited Convert returns.
                this.dataConverter.IsCanceled = true;
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 状態ラベルを更新する（別スレッドから呼ばれる）
        /// </summary>
        private void updateStatus(string text)
        {
            // BeginInvoke queues the change on the UI thread without waiting, so the worker is not
            // blocked.
            this.BeginInvoke((Action)(() => this.labelStatus.Text = text));
        }

        /// <summary>
        /// 進捗を更新する（別スレッドから呼ばれる）
        /// </summary>
        private void updateProgress(int percent, string text)
        {
            this.BeginInvoke((Action)(() =>
            {
                // ProgressBar.Value throws if percent is outside Minimum..Maximum, which defaults
                // to 0..100.
                this.progressBar.Value = percent;
                this.labelProgress.Text = text;
            }));
        }

        /// <summary>
        /// 取込結果をログに出力し、件数を表示する
        /// </summary>
        private void showResult(List<ConvertInfo> convertInfoList)
        {
            try
            {
                Log.MethodStart();
                foreach (ConvertInfo convertInfo in convertInfoList)
                {
                    // A successful overwrite is logged with the update label instead of its
                    // ResultName.
                    string resultName = (convertInfo.IsOverWrite && convertInfo.Result == ConvertResult.Success) ? Constants.Log.CONVERT_RESULT_UPDATE : convertInfo.ResultName;
                    Log.TraceLog.Write(string.Format(Constants.Log.READ_DATA_INFO, resultName, convertInfo.SourceFilePath, convertInfo.DestFilePath));
                }

                int update = convertInfoList.Count(r => r.IsOverWrite && r.Result == ConvertResult.Success);
                // Overwrites are subtracted so each success is counted once. For example, 5
                // successes of which 2 overwrite give success 3 and update 2.
                int success = convertInfoList.Count(r => r.Result == ConvertResult.Success) - update;
                int overlap = convertInfoList.Count(r => r.Result == ConvertResult.Overlap);
                int failure = convertInfoList.Count(r => r.Result == ConvertResult.Failure);
                int cancel = convertInfoList.Count(r => r.Result == ConvertResult.Cancel);
                Log.TraceLog.Write(string.Format(Constants.Log.DATA_READ_END, success, update, overlap, failure, cancel));

                // The message shows new and updated records together, 5 in that example, and
                // failures. Overlap, cancel and NotRequiredFile counts appear only in the log.
                Message.ShowFormat(Message.Code0001, Constants.DisplayID.MainForm, MessageBoxButtons.OK,
                    new[] { (success + update).ToString(), failure.ToString() });
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 捕捉されなかった例外：ログに出力し、メッセージを表示してソフトを終了する
        /// </summary>
        private void showSystemError(Exception exception)
        {
            try
            {
                Log.MethodStart();
                Log.ErrorLog.Write(exception);
                Message.Show(Message.Code9999, Constants.DisplayID.MainForm, MessageBoxButtons.OK);
                // Exit runs after the message box is closed, because Message.Show is given the OK
                // button.
                Application.Exit();
            }
            finally
            {
                Log.MethodEnd();
            }
        }
    }
}
