namespace BackupDataConverter.Analyze._07MDU
{
    //操作データ制御コード
    public enum OperationDataControlCode : byte
    {
        /// <summary>
        /// Byte values 250 to 255 are reserved as control codes, so ordinary operation codes must
        /// stay below 250.
        /// </summary>
        DIV_MIMAMORI = 250,         //0xFA : 見守りﾃﾞｰﾀ区切りｺｰﾄﾞ
        DIV_NON_MIMAMORI = 251,     //0xFB : 非見守りﾃﾞｰﾀ区切りｺｰﾄﾞ
        DATA_HEAD_COMP = 252,       //0xFC : 未記録箇所(ｲﾝﾌﾟｯﾄﾃﾞｰﾀ), ﾌｫｰﾏｯﾄ完了, ｽﾃｰﾀｽ(mdu)
        DATA_HEAD_DATA = 253,       //0xFD : ﾃﾞｰﾀﾍｯﾀﾞ
        DATA_HEAD_DATA_SD = 254,    //0xFE : ﾃﾞｰﾀﾍｯﾀﾞ(SDｶｰﾄﾞへの書込み先を区別するためのｺｰﾄﾞ)
        DATA_UNRECORDED = 255,      //(操作ｺｰﾄﾞ)              0xFF : 未記録
    };
}
