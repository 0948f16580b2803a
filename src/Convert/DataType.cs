namespace BackupDataConverter.Convert
{
    /// <summary>
    /// データファイル種類
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// DTG
        /// </summary>
        DTG = 0x00,
        
        /// <summary>
        /// SDD
        /// </summary>
        SDD = 0x01,

        /// <summary>
        /// 不明
        /// </summary>
        Unknown = 0x02
    };
}
