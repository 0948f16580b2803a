/*
 * Groups a measurement period's times and storage position with a preallocated array of samples.
 */
using System;

namespace BackupDataConverter.Analyze
{
    public class MeasurementDataInfo
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// データの格納位置
        /// </summary>
        public uint Position { get; set; }

        public DateTime StartPreset { get; set; }

        /// <summary>
        /// 60*60*24*30 gives 2,592,000 slots.
        /// </summary>
        public MeasurementData[] DataList = new MeasurementData[60 * 60 * 24 * 30];

        public MeasurementDataInfo()
        {
            // Filling every slot means no entry is null and each starts as an unrecorded sample.
            for (int i = 0; i < DataList.Length; i++)
            {
                DataList[i] = new MeasurementData();
            }
        }
    }
}
