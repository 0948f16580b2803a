using System;

namespace BackupDataConverter.Convert
{
    /// <summary>
    /// データ変換結果
    /// </summary>
    public enum ConvertResult
    {
        /// <summary>
        /// Values are used as array indexes by DisplayName, so do not reorder or skip.
        /// </summary>
        Raw,              // = 0
        Success,          // = 1
        Error,            // = 2
        Overlap,          // = 3
        Cancel,           // = 4
        FileNameInValid,  // = 5
        ExtensionInvalid, // = 6
    }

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
