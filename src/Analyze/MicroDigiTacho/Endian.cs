namespace BackupDataConverter.Analyze.MicroDigiTacho
{
    /// <summary>
    /// エンディアンの種類を表す列挙型。
    /// </summary>
    public enum Endian
    {
        /// <summary>
        /// リトルエンディアン(LSBが先頭)
        /// </summary>
        LittleEndian = 0,

        /// <summary>
        /// ビッグエンディアン(MSBが先頭)
        /// </summary>
        BigEndian
    }
}
