/*
 * Holds the values parsed from one operation record as plain settable properties, with no checks
 * or defaults beyond the language's own. An instance is passed to OptionData to build option data.
 * DigiTachoUtils.SetMaxDriveTimeSpan reads RecStartTimestamp and RecStopTimestamp from it and
 * writes MaxDriveTimeSpan back.
 */
using System;

namespace BackupDataConverter.Analyze
{
    /// <summary>
    /// 解析した運行データの各要素
    /// </summary>
    public class DigiTachoParseData
    {
        public DigiTachoType DigiTachoType { get; set; }

        /// <summary>受信社員</summary>
        public string ReadAdmin { get; set; }

        /// <summary>受信日</summary>
        public DateTime ReadTimestamp { get; set; }

        public int DriverCode { get; set; }

        public string DriverName { get; set; }

        public int AssistantCode { get; set; }

        public string CarCode { get; set; }

        public string CarName { get; set; }

        public int DigiTachoID { get; set; }

        /// <summary>
        /// RecStartTimestamp and RecStopTimestamp bound the inclusive sample range that
        /// SetMaxDriveTimeSpan scans. Both must map to indexes inside the measurement DataList.
        /// </summary>
        public DateTime RecStartTimestamp { get; set; }

        public DateTime RecStopTimestamp { get; set; }

        public TimeSpan RecTimeSpan { get; set; }

        public TimeSpan DriveDaySpan { get; set; }

        public int RecStartDistance { get; set; }

        public int RecStopDistance { get; set; }

        public int DriveDistance { get; set; }

        /// <summary>走行時間</summary>
        public TimeSpan DriveTimeSpan { get; set; }

        /// <summary>最高速度（速度×10）</summary>
        public int MaxSpeed { get; set; }

        /// <summary>最長連続運転時間</summary>
        public TimeSpan MaxDriveTimeSpan { get; set; }

        public int AreaCode1 { get; set; }

        public string AreaName1 { get; set; }

        public int AreaCode2 { get; set; }

        public int AreaCode3 { get; set; }

        public int AreaCode4 { get; set; }

        public int AreaCode5 { get; set; }

        /// <summary>
        /// Mimamori is stored as given; nothing shown here reads or checks it.
        /// </summary>
        public int Mimamori { get; set; }
    }
}
