/*
 * Derives operation values from speed samples spaced 0.5 s apart, with sample 0 at
 * info.StartPreset. toIndex turns a time into a DataList index. Each method scans from the start
 * index to the stop index, both inclusive, and converts counts of samples back into time spans. A
 * sample equal to Constants.UnrecordedSpeed is never treated as driving or as a maximum.
 */
using System;

namespace BackupDataConverter.Analyze
{
    /// <summary>
    /// 計測データ（0.5秒毎の速度）から運行の値を求める
    /// </summary>
    public static class DigiTachoUtils
    {
        /// <summary>0.5秒のTick数</summary>
        private const long HalfSecTicks = TimeSpan.TicksPerMillisecond * 500;

        /// <summary>
        /// 走行時間（速度が0より大きい時間）を取得する
        /// </summary>
        public static TimeSpan GetDriveTimeSpan(MeasurementDataInfo info, DateTime start, DateTime stop)
        {
            try
            {
                Log.MethodStart(info, start, stop);

                int count = 0;
                // Start and stop must map to indexes inside DataList. If both fall in the same
                // half second, exactly one sample is checked.
                for (int i = toIndex(info, start); i <= toIndex(info, stop); i++)
                {
                    if (isDriving(info.DataList[i].Speed))
                    {
                        count++;
                    }
                }
                // Each driving sample adds 5,000,000 ticks, so 7 driving samples give 35,000,000
                // ticks, which is 3.5 s. The multiplication is done in long because HalfSecTicks
                // is long.
                return new TimeSpan(count * HalfSecTicks);
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 最高速度（DataListと同じ速度×10）とその時刻を取得する
        /// </summary>
        public static MaxSpeedInfo GetMaxSpeed(MeasurementDataInfo info, DateTime start, DateTime stop)
        {
            try
            {
                Log.MethodStart(info, start, stop);

                // If no sample in range is above 0, the result stays at speed 0 and time start.
                MaxSpeedInfo maxSpeedInfo = new MaxSpeedInfo() { Speed = 0, Time = start };
                for (int i = toIndex(info, start); i <= toIndex(info, stop); i++)
                {
                    ushort speed = info.DataList[i].Speed;
                    // Strict less-than keeps the earliest sample when the maximum speed repeats.
                    if (speed != Constants.UnrecordedSpeed && maxSpeedInfo.Speed < speed)
                    {
                        maxSpeedInfo.Speed = speed;
                        // The time is rebuilt from the index, so index 10 gives StartPreset plus 5
                        // s.
                        maxSpeedInfo.Time = info.StartPreset.AddTicks(i * HalfSecTicks);
                    }
                }
                return maxSpeedInfo;
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 10分以上の停車で区切られない最長の連続運転時間をセットする
        /// </summary>
        public static void SetMaxDriveTimeSpan(DigiTachoParseData parseData, MeasurementDataInfo info)
        {
            try
            {
                Log.MethodStart(parseData, info);

                int driveStart = -1;    // 連続運転の開始位置
                int lastDrive = -1;     // 最後に走行していた位置
                // max is the longest span, in samples, from a stretch's first driving sample to
                // its last. Short stops inside a stretch are counted in it.
                int max = 0;
                for (int i = toIndex(info, parseData.RecStartTimestamp); i <= toIndex(info, parseData.RecStopTimestamp); i++)
                {
                    if (!isDriving(info.DataList[i].Speed))
                    {
                        continue;
                    }
                    // A stop of StopTime half-seconds or more between two driving samples starts a new stretch.
                    if (driveStart < 0 || Constants.Times.StopTime <= i - lastDrive - 1)
                    {
                        driveStart = i;
                    }
                    lastDrive = i;
                    // The length is inclusive. With driving samples at 10 and 13 and a 2-sample
                    // gap shorter than StopTime, the span is 13 - 10 + 1 = 4 samples, which is 2
                    // s.
                    max = Math.Max(max, lastDrive - driveStart + 1);
                }
                // If no sample is driving, max stays 0 and the span is zero.
                parseData.MaxDriveTimeSpan = new TimeSpan(max * HalfSecTicks);
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 日時をDataListの位置（StartPresetからの0.5秒数）に変換する
        /// </summary>
        private static int toIndex(MeasurementDataInfo info, DateTime time)
        {
            // Integer division truncates toward zero. A time 1.2 s after StartPreset gives
            // 12,000,000 / 5,000,000 = 2.
            return (int)((time - info.StartPreset).Ticks / HalfSecTicks);
        }

        private static bool isDriving(ushort speed)
        {
            // Unrecorded samples count as not driving. A run of them therefore adds to a stop gap
            // in SetMaxDriveTimeSpan.
            return speed != Constants.UnrecordedSpeed && 0 < speed;
        }
    }
}
