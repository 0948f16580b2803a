/*
 * Wraps a 4-byte seconds counter and converts it to a DateTime.
 */
using System;
using System.Runtime.InteropServices;

namespace BackupDataConverter.Analyze.MicroDigiTacho
{
    // 2013/1/1 00:00:00からの経過秒数
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CTime
    {
        public uint Time;

        public CTime(uint time)
        {
            this.Time = time;
        }

        public DateTime ToDateTime()
        {
            // Adds Time seconds to the device base timestamp, so Time = 90 yields the base plus 1
            // minute 30 seconds.
            return Constants.Times.DeviceDefaultTimeStamp.AddSeconds(this.Time);
        }
    }
}
