/*
 * Pairs a speed value with the time it was recorded.
 */
using System;

namespace BackupDataConverter.Analyze
{
    public class MaxSpeedInfo
    {
        public int Speed { get; set; }
        public DateTime Time { get; set; }
    }
}
