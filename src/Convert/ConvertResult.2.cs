namespace BackupDataConverter.Convert
{
    /// <summary>
    /// ファイル処理結果
    /// </summary>
    public enum ConvertResult
    {
        /// <summary>
        /// 処理前
        /// </summary>
        BeforeProcessing = 0,

        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,

        /// <summary>
        /// 失敗
        /// </summary>
        Failure = 2,

        /// <summary>
        /// 重複エラー
        /// </summary>
        Overlap = 3, 

        /// <summary>
        /// キャンセル
        /// </summary>
        Cancel = 4,

        /// <summary>
        /// 対象外ファイル
        /// </summary>
        NotRequiredFile = 5,

        /// <summary>
        /// 拡張子無し
        /// </summary>
        InvalidExtension = 6
    };
}
