/*
 * Writes CSV-style log lines, encoded as Shift_JIS, to one file per day named from a path prefix
 * plus the date. Initialize picks a log directory, creates it, and builds the two shared
 * instances: TraceLog, without host details or stack traces, and ErrorLog, with both. Each
 * instance deletes files older than 30 days as soon as its retention period is set. Write puts a
 * header into a new file, then adds one quoted row per call whose columns follow the same two
 * flags, and hands the text to WriteInner, which appends it under a per-instance lock. MethodStart
 * and MethodEnd log the calling method's name to TraceLog, so Initialize must run before either is
 * called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace BackupDataConverter
{
    public class Log
    {
        private const string LogDirectoryName = "Log";
        private const string TraceLogFileNamePrefix = "Trace";
        /// <summary>
        /// Age in days beyond which older trace files are deleted.
        /// </summary>
        private const int TraceLogRetentionPeriod = 30;
        private const string ErrorLogFileNamePrefix = "Error";
        private const int ErrorLogRetentionPeriod = 30;

        /// <summary>
        /// Null until Initialize runs; the static MethodStart and MethodEnd dereference it.
        /// </summary>
        public static Log TraceLog;

        public static Log ErrorLog;

        private string fileNamePrefix;
        /// <summary>
        /// Full path including the date suffix; fileNamePrefix holds the same path without it and
        /// is used to match older files of this log.
        /// </summary>
        private string pathAndFileName;
        /// <summary>
        /// Per instance, so it orders writes only among threads that use the same Log object.
        /// </summary>
        private readonly object syncObj = new object();
        private bool writeEnabled = true;
        /// <summary>
        /// Used only by instances whose RetentionPeriod is never set, and then no deletion runs,
        /// because only the setter calls deleteOldFile.
        /// </summary>
        private int retentionPeriod = 7;
        private bool stackTraceEnabled = true;
        private bool detailInfoEnabled = true;
        /// <summary>
        /// Set while a failed address lookup is being logged, so the entry that logs it does not
        /// look the address up again.
        /// </summary>
        private bool ipAddressFailing = false;

        /// <summary>
        /// Read once when the type is first used, then repeated in every detailed row.
        /// </summary>
        private static string applicationPath = System.Windows.Forms.Application.StartupPath;
        private static string version = System.Windows.Forms.Application.ProductVersion;

        public Log(string filePath)
        {
            FileName = filePath;
        }

        public Log(string filePath, bool isWriteEnabled)
        {
            this.FileName = filePath;
            this.WriteEnabled = isWriteEnabled;
        }

        public static void Initialize()
        {
            string executePath = "";
            string logDirectoryName = "//ConverterLog";
            // Tries the new root directory constant, then a fixed install directory, and otherwise
            // uses the application's startup folder; the first one that exists gets a ConverterLog
            // subfolder.
            if (System.IO.Directory.Exists(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW))
            {
                // 新データ取り込みツールからの呼び出しの場合
                executePath = Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW + logDirectoryName;
                // The directory must exist before the purge enumerates it and before the first
                // append opens a file in it.
                System.IO.Directory.CreateDirectory(executePath);
            }
            else
            {
                if (System.IO.Directory.Exists(@"C:\ExampleVendor\DigiTachoUserSoft17"))
                {
                    // 旧データ取り込みツール (デジタコ利用者ソフト17.exe) からの呼び出しの場合
                    executePath = @"C:\ExampleVendor\DigiTachoUserSoft17" + logDirectoryName;
                    System.IO.Directory.CreateDirectory(executePath);
                }
                else
                {
                    executePath = Log.applicationPath + logDirectoryName;
                    System.IO.Directory.CreateDirectory(executePath);
                }
            }

            // This gives only the prefix, such as ...\ConverterLog\Trace; the FileName setter adds
            // the date and extension.
            var fileName = System.IO.Path.Combine(executePath, TraceLogFileNamePrefix);
            TraceLog = new Log(fileName);
            // The setter purges old files immediately, which needs FileName set first because the
            // purge takes its directory from pathAndFileName.
            TraceLog.RetentionPeriod = TraceLogRetentionPeriod;
            TraceLog.DetailInfoEnabled = false;
            TraceLog.StackTraceEnabled = false;

            fileName = System.IO.Path.Combine(executePath, ErrorLogFileNamePrefix);
            // ErrorLog keeps both flags at their default of true, so its header and rows include
            // host detail and stack-trace columns.
            ErrorLog = new Log(fileName);
            ErrorLog.RetentionPeriod = ErrorLogRetentionPeriod;
        }

        /// <summary>
        /// Returns -1 when the process lookup throws, after logging that exception through Write.
        /// </summary>
        private int processID
        {
            get
            {
                try
                {
                    using (System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess())
                        return p.Id;
                }
                catch (Exception e)
                {
                    Write(e);
                }
                return -1;
            }
        }

        private string hostName
        {
            get
            {
                return Dns.GetHostName();
            }
        }

        /// <summary>
        /// Returns the first address of the host; any failure, including an empty address array, is
        /// logged once and yields an empty string.
        /// </summary>
        private string ipAddress
        {
            get
            {
                try
                {
                    return Dns.GetHostAddresses(hostName)[0].ToString();
                }
                catch (Exception e)
                {
                    // The nested Write asks for the address again; with the flag set, that inner
                    // lookup returns an empty string without logging, so the recursion ends after
                    // one level.
                    if (!ipAddressFailing)
                    {
                        ipAddressFailing = true;
                        Write(e);
                        ipAddressFailing = false;
                    }
                    return string.Empty;
                }
            }
        }

        private string computerName
        {
            get
            {
                return System.Windows.Forms.SystemInformation.ComputerName;
            }
        }

        /// <summary>
        /// A failure here is logged and gives an empty domain column instead of aborting the row.
        /// </summary>
        private string userDomainName
        {
            get
            {
                try
                {
                    return System.Windows.Forms.SystemInformation.UserDomainName;
                }
                catch (Exception e)
                {
                    Write(e);
                    return string.Empty;
                }
            }
        }

        private bool isNetwork
        {
            get
            {
                return System.Windows.Forms.SystemInformation.Network;
            }
        }

        private string userName
        {
            get
            {
                return System.Windows.Forms.SystemInformation.UserName;
            }
        }

        private string bootMode
        {
            get
            {
                return System.Windows.Forms.SystemInformation.BootMode.ToString();
            }
        }

        public bool WriteEnabled
        {
            get { return writeEnabled; }
            set { writeEnabled = value; }
        }

        public int RetentionPeriod
        {
            get { return retentionPeriod; }
            set
            {
                retentionPeriod = value;
                // Setting the value deletes old files at once; a value of 0 deletes every file
                // with this prefix except today's.
                deleteOldFile(fileNamePrefix, DateTime.Now, retentionPeriod);
            }
        }

        public string FileName
        {
            get { return pathAndFileName; }
            set
            {
                DateTime dt = DateTime.Now;
                // The date is taken once, when the name is set, and a single-digit month or day is
                // zero-padded (month 3, day 5 give "0305"). A long-running instance therefore
                // keeps appending to the file of the day it was named.
                pathAndFileName = value + string.Format("_{0:0000}{1:00}{2:00}.log", dt.Year, dt.Month, dt.Day);
                fileNamePrefix = value;
            }
        }

        public bool StackTraceEnabled
        {
            get { return stackTraceEnabled; }
            set { stackTraceEnabled = value; }
        }

        public bool DetailInfoEnabled
        {
            get
            {
                return detailInfoEnabled;
            }

            set
            {
                detailInfoEnabled = value;
            }
        }


        /// <summary>
        /// 実引数をログ出力文字列に変換して返します。
        /// </summary>
        /// <param name="arg">実引数</param>
        /// <returns>ログ出力文字列</returns>
        private static String ToLogString(Object arg)
        {
            // A null argument becomes the word null, and any other non-string value uses ToString.
            // A string is wrapped in a pair of double quotes on each side, so abc becomes ""abc"",
            // which reads as a quoted value inside the quoted message field.
            if (arg == null)
            {
                return "null";
            }
            else if (arg is string)
            {
                return "\"\"" + arg + "\"\"";
            }
            else
                return arg.ToString();
        }

        /// <summary>
        /// Scans the directory of the current file and deletes every entry whose name starts with
        /// the prefix's file name and is older than keepDays. The current day's file is always
        /// skipped.
        /// </summary>
        private void deleteOldFile(string originalFileName, DateTime baseDateTime, int keepDays)
        {
            // The directory comes from pathAndFileName; originalFileName only supplies the name
            // part, such as Trace, that entries are matched against.
            FileInfo pathAndFileInfo = new FileInfo(pathAndFileName);
            FileInfo fileInfo = new FileInfo(originalFileName);
            DirectoryInfo curDirectoryInfo = new DirectoryInfo(pathAndFileInfo.DirectoryName);

            try
            {
                FileSystemInfo[] fileAndDirectoryInfo = curDirectoryInfo.GetFileSystemInfos();
                foreach (FileSystemInfo info in fileAndDirectoryInfo)
                {
                    //ログ出力を行ったその日であった場合は、削除しない
                    if (info.FullName.Equals(pathAndFileInfo.FullName))
                        continue;

                    if (!info.Name.StartsWith(fileInfo.Name))
                        continue;

                    // The comparison is strictly greater: with keepDays 30, a file last written 31
                    // days before baseDateTime is deleted and one written 29 days before is kept.
                    if ((baseDateTime - info.LastWriteTime) > TimeSpan.FromDays(keepDays) || keepDays == 0)
                    {
                        info.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure stops the scan and is logged to this same instance.
                Write(e);
            }
        }

        /// <summary>
        /// Opens, appends and closes the file on every call. FileShare.ReadWrite lets the file stay
        /// open elsewhere, and the lock keeps threads that share this instance from interleaving
        /// their text.
        /// </summary>
        protected void WriteInner(string logMessage)
        {
            lock (syncObj)
            {
                using (Stream stream = new FileStream(pathAndFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter sw = new StreamWriter(stream, Encoding.GetEncoding("shift_jis")))
                {
                    sw.Write(logMessage);
                }
            }
        }

        /// <summary>
        /// skipFrames 2 makes the class-name column show the method that called Write(Exception),
        /// not this overload.
        /// </summary>
        public void Write(Exception ex)
        {
            if (ex.InnerException != null)
            {
                Write(ex.ToString() + " STACK:" + ex.StackTrace + " Inner:" + ex.InnerException.ToString(), 2);
            }
            else
            {
                Write(ex.ToString() + " STACK:" + ex.StackTrace, 2);
            }
        }

        public void Write(string sMsg, TraceEventType eventType)
        {
            // skipFrames 2 makes the class-name column show the caller of this overload.
            Write(string.Format("[{0}] {1}", eventType, sMsg), 2);
        }

        /// <summary>
        /// Builds the row and writes it; every exception inside is swallowed, so logging never
        /// throws to the caller.
        /// </summary>
        public void Write(string sMsg, int skipFrames = 1)
        {
            try
            {

                StringBuilder sb = new StringBuilder();

                // Disabled logging returns before anything is written, the header included.
                if (!WriteEnabled)
                {
                    return;
                }
                //新規ログファイルの場合は、初回ログ出力時にデバッグ情報を出力する
                if (!System.IO.File.Exists(pathAndFileName))
                {
                    // The header and the rows line up only while the two flags keep the values
                    // they had when the file was created.
                    sb.Append("記録日時,PID,");
                    if (detailInfoEnabled)
                    {
                        sb.Append("ホスト名,IPアドレス,コンピュータ名,ドメイン名,ネットワーク接続,ユーザー名,ブートモード,パス,パージョン,");
                    }
                    if (stackTraceEnabled)
                    {
                        sb.Append("スタックトレース,");
                    }
                    sb.AppendLine("クラス名,メッセージ");
                    WriteInner(sb.ToString());
                    // Starts a fresh builder so the header text is not written a second time with
                    // the row.
                    sb = new StringBuilder();
                }

                sb.AppendFormat("\"{0}\"", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") );
                sb.AppendFormat(",\"{0}\"", processID);
                if (detailInfoEnabled)
                {
                    // These properties are evaluated again, DNS lookups included, on every
                    // detailed row.
                    sb.AppendFormat(string.Format(",\"{0}\"", hostName));
                    sb.AppendFormat(",\"{0}\"", ipAddress);
                    sb.AppendFormat(",\"{0}\"", computerName);
                    sb.AppendFormat(",\"{0}\"", userDomainName);
                    sb.AppendFormat(",\"{0}\"", isNetwork);
                    sb.AppendFormat(",\"{0}\"", userName);
                    sb.AppendFormat(",\"{0}\"", bootMode);
                    sb.AppendFormat(",\"{0}\"", applicationPath);
                    sb.AppendFormat(",\"{0}\"", version);
                }
                if (stackTraceEnabled)
                {
                    // Captures the full stack of this Write call, so the logging frames appear at
                    // its top.
                    StackTrace stackTrace = new StackTrace();
                    sb.AppendFormat(",\"{0}\"", stackTrace.ToString());
                }
                
                // Frame 0 is this method, so the default of 1 names the caller's class. Callers
                // that go through one wrapper pass 2, for example MethodStart, where frame 2 is
                // the method that called MethodStart.
                StackFrame sf = new StackFrame(skipFrames);
                string className = sf.GetMethod().ReflectedType.Name;
                sb.AppendFormat(",\"{0}\"", className);
                sb.AppendFormat(",\"{0}\"", sMsg );
                // Line breaks inside any field become "∠" so that each entry stays on one line;
                // the AppendLine that follows adds the row's only line break.
                sb = sb.Replace(Environment.NewLine, "∠");
                sb.AppendLine();

                WriteInner(sb.ToString());
            }
            catch
            {
                //失敗を握りつぶす
            }
        }


        /// <summary>
        /// メソッド開始のログを出力します。
        /// </summary>
        public static void MethodStart()
        {
            //メソッド名を取得する
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1);
            // Frame 1 is the method that called MethodStart, whose name is logged; passing 2 to
            // Write makes the class column name that same method's class.
            TraceLog.Write(sf.GetMethod().Name + " start.",2);
        }

        /// <summary>
        /// メソッド開始のログを出力します。
        /// </summary>
        /// <param name="args">メソッドの実行時の引数</param>
        public static void MethodStart( params object[] args)
        {
            StringBuilder lParameterStr = new StringBuilder();

            //メソッド名とその引数を取得する
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1);
            lParameterStr.Append(sf.GetMethod().Name);
            lParameterStr.Append(" start.");
            // A call with no arguments binds to the parameterless overload instead; with args "A",
            // null and 5 the text becomes Name start. [""A"", null, 5].
            int argCount = args.Length;
            if (0 < argCount)
            {
                lParameterStr.Append(" [");
                for (int index = 0; index < argCount; index++)
                {
                    lParameterStr.Append(ToLogString(args[index]));
                    if (index + 1 < argCount)
                    {
                        lParameterStr.Append(", ");
                    }
                }
                lParameterStr.Append("]");
            }
            TraceLog.Write(lParameterStr.ToString(),2);
        }

        /// <summary>
        /// メソッド終了のログを出力します。
        /// </summary>
        public static void MethodEnd()
        {
            //メソッド名を取得する
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1);
            // Same frame handling as MethodStart, with "end." in place of "start.".
            TraceLog.Write(sf.GetMethod().Name + " end.", 2);
        }
    }
}
