/*
 * Holds one stop interval as a start time, an end time and a length. The constructor sets both
 * times to DateTime's zero value and the span to zero, and nothing here keeps the three values
 * consistent.
 */
using System;

namespace BackupDataConverter.Analyze
{
    ///<summary>
    ///停車時間情報クラス
    ///</summary>
    public class StopTimeInfo
    {
        /// <summary>コンストラクタ（引数無）</summary>
        public StopTimeInfo()
        {
            StartTimestamp = new DateTime();
            EndTimestamp = new DateTime();
            StopTimeSpan = new TimeSpan();
        }

        /// <summary>停車時間開始時刻</summary>
        public DateTime StartTimestamp { get; set; }

        /// <summary>停車時間終了時刻</summary>
        public DateTime EndTimestamp { get; set; }

        /// <summary>停車時間の長さ</summary>
        public TimeSpan StopTimeSpan { get; set; }
    }
}
