/*
 * Gathers shared constants: placeholder codes, limits, time bases, settings-file locations,
 * identifier enums, message titles, file-name formats, search patterns, extensions and log message
 * formats used across the converter.
 */
using System;
using System.Windows.Forms;

namespace BackupDataConverter
{
    /// <summary>
    /// 定数
    /// </summary>
    public static class Constants
    {
        // 増分値が使用されていないことを示す定数
        public const int UnsetCode = -1;

        // アシスタントコードのダミー値
        public const int DummyAssistantCode = 99999999;

        // エリアコードのダミー値
        public const int DummyAreaCode = 9999;

        // 乗務１回の連続勤務として変換する運行の行数
        public const int DriveDayMax = 15;

        // 延長運転として記録する秒数
        public const int ExpandMax = 30 * 24 * 60 * 60;

        // 無効な速度
        public const ushort UnrecordedSpeed = 0xFFFF;

        /// <summary>
        /// Unlike the constants around it, this value is static and writable; it starts as the
        /// application's base directory.
        /// </summary>
        public static string RootDirectory = AppDomain.CurrentDomain.BaseDirectory;

        public static class Times
        {
            // 運行停車時間
            public const ushort StopTime = 1200;
            // 停車時間ダミー値
            public static TimeSpan StopTimeSpan = new TimeSpan(0, 10, 0);

            /// <summary>
            /// Serves as the zero point when elapsed-second values from file names are turned into
            /// DateTime values.
            /// </summary>
            public static DateTime DeviceDefaultTimeStamp = new DateTime(2013, 01, 01);//デジタコの初期値

            /// <summary>
            /// One tick is 100 ns, so 1,000,000 ticks is 100 ms, and dividing Ticks by this value
            /// counts tenths of a second.
            /// </summary>
            public const long TicksPer100Millisecond = 1000000;
        }

        // 利用者ソフト17の設定ファイルの場所。
        public static class DigiTachoUserSoft17
        {
            /// <summary>
            /// When the settings file is located, ROOT_DIRECTORY_NEW is checked before this folder.
            /// Relative data folders always resolve against this older root.
            /// </summary>
            public const string ROOT_DIRECTORY = @"C:\SYDANIA\DigiTachoUserSoft17";
            public const string CONFIG_FILENAME = "DigiTachoUserSoft17.xml";
            public const string ROOT_DIRECTORY_NEW = @"C:\解析ソフト17";
        }

        public enum ClassID
        {
            MainForm = 0,
            Other = 99
        }

        public enum DisplayID
        {
            MainForm = 0,
            Other = 99
        }

        public static class Strings
        {
            // デフォルトのMessageBoxのタイトル
            public const string DefaultMessageTitle = "利用者ソフト17運行データ取り込みツール";
        }

        /// <summary>
        /// ファイル関連
        /// </summary>
        public static class Files
        {
            /// <summary>
            /// デジタコデータファイルの名称フォーマット
            /// </summary>
            public const string DigiTachoFileNameFormat = "{0:X10}_{1:X10}_{2:X10}_{3:X10}_{4:X10}_{5:X10}";

            /// <summary>
            /// ファイル検索パターン
            /// </summary>
            public static class FindPattern
            {
                public const string Dtg = "*.dtg";
                public const string Sdd = "*.sdd";
                public const string Aif = "*.aif";
            }

            /// <summary>
            /// 拡張子
            /// </summary>
            public static class Extensions
            {
                /// <summary>
                /// The ConvertInfo constructor compares these values case-sensitively against
                /// Path.GetExtension results, so only lowercase extensions match.
                /// </summary>
                public const string Dtg = ".dtg";
                public const string Rtg = ".rtg";
                public const string Sdd = ".sdd";
                public const string Aif = ".aif";
                public const string WildCard = ".*";
            }

            /// <summary>ファイルパスの区切り文字（デジタコデータファイル名）</summary>
            public const char FILENAME_SPLIT_CHARACTER = '_';

            /// <summary>作業用一時フォルダの名前を作るためのフォーマット</summary>
            public const string WORK_FOLDER_FORMAT = "WORK_{0}";

            /// <summary>組み合わせ不正、拡張子不正の場合に吸い上げるフォルダの名前</summary>
            public const string BACKUP_FOLDER_FORMAT = "BACKUP_{0}";

            /// <summary>組み合わせ不正、拡張子不正の場合に吸上げるフォルダのフォーマット</summary>
            public const string BACKUP_FOLDER_DATETIME_FORMAT = "yyyyMMddHHmmssfff";
        }

    /// <summary>
    /// ログ用
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// ログ出力フォーマット
        /// </summary>
        public const string DATA_READ_START = "データ取り込み開始";

        /// <summary>
        /// Takes five counts in this order: success, update, duplicate, failure and cancel.
        /// </summary>
        public const string DATA_READ_END =
            "データ取り込み終了" +
            "【成功：{0}件 更新：{1}件 重複：{2}件 失敗：{3}件 キャンセル：{4}件】";

        /// <summary>
        /// Takes three values in this order: the result, the source path and the destination path.
        /// </summary>
        public const string READ_DATA_INFO = "[結果:{0}] 読込元:{1}、保存先:{2}";

        public const string CONVERT_RESULT_UPDATE = "更新";
    }
}
}
