using System;

namespace BackupDataConverter.Convert
{
    /// <summary>
    /// ファイル処理結果
    /// データ変換結果
    /// </summary>
    public enum ConvertResult
    {
        // Values are used as array indexes by DisplayName, so do not reorder or skip.

        /// <summary>
        /// 処理前
        /// </summary>
        BeforeProcessing = 0,

        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,          // = 1

        /// <summary>
        /// 失敗
        /// </summary>
        Failure = 2,

        /// <summary>
        /// 重複エラー
        /// </summary>
        Overlap = 3,          // = 3

        /// <summary>
        /// キャンセル
        /// </summary>
        Cancel = 4,           // = 4

        /// <summary>
        /// 対象外ファイル
        /// </summary>
        NotRequiredFile = 5,

        /// <summary>
        /// 拡張子無し
        /// </summary>
        InvalidExtension = 6,
    };

    public static class ConvertResultHelper
    {
        public static string DisplayName(this ConvertResult result)
        {
            // The order must match the ConvertResult enum values. A new member without a name here
            // throws IndexOutOfRange.
            string[] convertResultString = { "処理前", "成功", "失敗", "重複", "キャンセル", 
                                               "組み合わせ不正", "拡張子不正" };
            return convertResultString[(int)result];
        }
    }
}
