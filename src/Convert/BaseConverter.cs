/*
 * Supplies the shared steps for converting one tachograph data set into the RecData store, and
 * leaves the format-specific checks and the conversion itself to subclasses. CreateDestDirectory
 * picks a per-day folder under RecData. CreateDestFileName encodes six OptionData values as
 * 10-digit hex fields joined by underscores. DuplicateCheckAndSetResult and
 * ElapsedTimeTextToDateTime read those fields back, so they require DestFilePath to already hold a
 * name in that six-part form. CopyWorkFiles then copies each work file next to DestFilePath under
 * its base name.
 */
using System;
using System.IO;
using BackupDataConverter.Config;
using BackupDataConverter.IO;

namespace BackupDataConverter.Convert
{
    public abstract class BaseConverter
    {
        /// <summary>
        /// 重複しているaifを検索する時に使用するフォーマット
        /// 元ファイル名を{0}_{1}_{2}_{3}_{4}_*.aifへ変換して検索する
        /// </summary>
        protected const string OVERLAP_AIF_SEARCH_FORMAT = "{0}_{1}_{2}_{3}_{4}_*.aif";

        /// <summary>
        /// 格納フォルダ名作成時のフォーマット
        /// </summary>
        private const string DATE_FOLDER_FORMAT = "yyyyMMdd";

        /// <summary>
        /// 必須ファイルが存在するか検査し、
        /// なければ作成する
        /// </summary>
        /// <param name="data">対象データ</param>
        /// <returns>処理後のConvertInfo</returns>
        public abstract ConvertInfo CheckRequiredFileAndCreateIfDoesNotExist(ConvertInfo data);

        /// <summary>
        /// 各クラスごとの吸い出し処理
        /// </summary>
        /// <param name="data">対象データ</param>
        /// <returns>処理後のConvertInfo</returns>
        public abstract ConvertInfo Convert(ConvertInfo data);

        /// <summary>
        /// 吸い出し先フォルダパスを生成する。
        /// </summary>
        /// <param name="startTime">吸い出し先フォルダのフォルダ名「日付」部分となるデータ</param>
        /// <returns>吸い出し先フォルダのフォルダ部分（ファイル名を含まない）</returns>
        protected string CreateDestDirectory(DateTime startTime)
        {
            try
            {
                Log.MethodStart();

                // Yields RecDataFolderFullPath plus an eight-digit yyyyMMdd folder, so all runs
                // starting on the same calendar day share one folder.
                return Path.Combine(ConfigData.Settings.Path.RecDataFolderFullPath, startTime.ToString(DATE_FOLDER_FORMAT));
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 変換後のファイル名を生成する。
        /// </summary>
        /// <param name="option">吸い出し先のファイル名を決定づけるデジタコの情報</param>
        /// <param name="extension">拡張子</param>
        /// <returns>拡張子付きのファイル名</returns>
        protected string CreateDestFileName(OptionData option, string extension)
        {
            try
            {
                Log.MethodStart();

                // Each value is written as at least 10 uppercase hex digits, and the timestamps
                // are first divided into 100 ms units; Ticks of 1,000,000,000 give 1000 and the
                // field 00000003E8. CarCode enters the name only through its GetHashCode result.
                var destFileName = string.Format(Constants.Files.DigiTachoFileNameFormat,
                    option.DriveNo,
                    option.DriverCode,
                    option.DigiTachoID,
                    option.CarCode.GetHashCode(),
                    option.RecStartTimestamp.Ticks / Constants.Times.TicksPer100Millisecond,
                    option.RecStopTimestamp.Ticks / Constants.Times.TicksPer100Millisecond);

                return destFileName + extension;
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 作業ファイルを変換後のファイル名でコピーする
        /// </summary>
        /// <param name="data">対象データ</param>
        protected void CopyWorkFiles(ConvertInfo data)
        {
            try
            {
                Log.MethodStart();

                // The folder is created once before the loop so that every copy can be placed in
                // it.
                var destFolder = Path.GetDirectoryName(data.DestFilePath);

                //フォルダがなければ作成
                DirectoryAccessor.ExistsCreateIfNeeded(destFolder);

                foreach (var filePath in data.WorkFilePathList)
                {
                    var srcExt = Path.GetExtension(filePath);
                    // Every work file gets the same base path, and only each source file's
                    // extension tells the copies apart.
                    var destFilePath = Path.Combine(Path.GetDirectoryName(data.DestFilePath), Path.GetFileNameWithoutExtension(data.DestFilePath));
                    FileAccessor.CopyFileUsingSourceExtension(filePath, destFilePath);

                    // The attribute check looks for the copy at that base path plus the source
                    // extension, so a work file ending in .sdd is expected at Base.sdd.
                    var destPath = destFilePath + srcExt;
                    FileAttributes attr = File.GetAttributes(destPath);
                    if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Clearing ReadOnly on the copy keeps later overwrites or deletions of it
                        // from being refused.
                        attr &= ~FileAttributes.ReadOnly;
                        File.SetAttributes(destPath, attr);
                    }
                }
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 変換済み同一ファイルの検査をし、ConvertInfoに結果をセットする命令
        /// </summary>
        /// <param name="data">対象データ</param>
        /// <returns>処理後のConvertInfo</returns>
        protected ConvertInfo DuplicateCheckAndSetResult(ConvertInfo data)
        {
            try
            {
                Log.MethodStart();

                // 検索対象ファイル名
                string targetName = Path.GetFileNameWithoutExtension(data.DestFilePath);

                // ファイル名を解析し、最後の部分以外が一致するaifを検索するための文字列を作る。
                string[] destFileParts = targetName.Split(Constants.Files.FILENAME_SPLIT_CHARACTER);
                // The name needs at least six parts; with fewer fields an IndexOutOfRangeException
                // is raised before any search.
                string overlapSearch = string.Format(OVERLAP_AIF_SEARCH_FORMAT, destFileParts[0],
                    destFileParts[1],
                    destFileParts[2],
                    destFileParts[3],
                    destFileParts[4]);

                // Throws ArgumentException if the last field is empty or not hex.
                long elapsedTime = ParseElapsedTime(destFileParts[5]);

                // 運行データフォルダ内の全ファイルから検索
                string[] files = Directory.GetFiles(ConfigData.Settings.Path.RecDataFolderFullPath, overlapSearch,
                    SearchOption.AllDirectories);

                foreach (string check in files)
                {
                    string checkName = Path.GetFileNameWithoutExtension(check);
                    string[] checkFileParts =
                        checkName.Split(Constants.Files.FILENAME_SPLIT_CHARACTER);
                    // デコードする
                    long checkElapsedTime = ParseElapsedTime(checkFileParts[5]);

                    // Every match is checked without stopping. A match whose last field is equal
                    // or larger sets Overlap, and each smaller one overwrites DuplicateFilePath,
                    // so the last smaller match wins and Overlap and IsOverWrite can both end up
                    // set. For example, a new 3E8 against an existing 3E7 compares 1000 > 999 and
                    // becomes an overwrite.
                    if (elapsedTime <= checkElapsedTime)
                    {
                        // 既存ファイルの方が新しいか同じ
                        data.Result = ConvertResult.Overlap;
                    }
                    else
                    {
                        // 既存ファイルを上書きする
                        data.DuplicateFilePath = check;
                        data.IsOverWrite = true;
                    }
                }
            }
            finally
            {
                Log.MethodEnd();
            }

            // Result is left unchanged when nothing matches or when every match is older.
            return data;
        }

        /// <summary>
        /// ファイル名中の経過時間の文字列を DateTime オブジェクトに変換する。
        /// </summary>
        /// <param name="elapsedTimeText">経過時間の文字列</param>
        /// <returns>経過時間的な意味の DateTime オブジェクト</returns>
        protected DateTime ElapsedTimeTextToDateTime(string elapsedTimeText)
        {
            // 基準点
            DateTime baseTime = Constants.Times.DeviceDefaultTimeStamp;

            try
            {
                Log.MethodStart();

                if (String.IsNullOrEmpty(elapsedTimeText))
                {
                    throw new ArgumentException();
                }

                // 経過秒数に変換する
                long seconds = this.ParseElapsedTime(elapsedTimeText);

                // 基準点に加算する
                baseTime = baseTime.AddSeconds(seconds);
            }
            finally
            {
                Log.MethodEnd();
            }

            // The hex text is treated as whole seconds after DeviceDefaultTimeStamp, so "3C" gives
            // 60 seconds past it. On an exception the finally block still logs the end and the
            // exception propagates.
            return baseTime;
        }

        /// <summary>
        /// 経過時間の文字列を long 型にデコードする。
        /// </summary>
        /// <param name="elapsedTimeText">デコードされる文字列</param>
        /// <returns>デコードされた long 型の数値</returns>
        private long ParseElapsedTime(string elapsedTimeText)
        {
            // Starts at 0 only so the out parameter has a value; any parse failure throws instead
            // of returning it.
            long seconds = 0;

            try
            {
                Log.MethodStart();

                if (String.IsNullOrEmpty(elapsedTimeText))
                {
                    throw new ArgumentException();
                }

                // 16進数として数値変換する。変換できなかった場合は ArgumentException を投げる。
                if (!long.TryParse(elapsedTimeText, System.Globalization.NumberStyles.HexNumber, null, out seconds))
                {
                    // HexNumber accepts hex digits with optional surrounding white space, but no
                    // 0x prefix and no sign.
                    throw new ArgumentException();
                }
            }
            finally
            {
                Log.MethodEnd();
            }

            return seconds;
        }
    }
}
