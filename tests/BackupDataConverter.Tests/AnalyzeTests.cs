using System;
using System.IO;
using System.Linq;
using BackupDataConverter.Analyze;
using Xunit;

namespace BackupDataConverter.Tests
{
    public class AnalyzeTests : Records
    {
        [Fact]
        public void DriveTimesAndMaxSpeedFollowTheSpeedData()
        {
            // From 10:45:30.5, half seconds: 600 at 60 km/h, a 1199 stop, 600 at 80, a 1200 stop, 100 at 40.
            var data = new byte[] { 0xFE, 0x26, 0x01, 0x05, 0x10, 0x45, 61, 0x00 }
                .Concat(Repeat(60, 600)).Concat(Repeat(0, 1199)).Concat(Repeat(80, 600))
                .Concat(Repeat(0, 1200)).Concat(Repeat(40, 100)).ToArray();
            WriteRecord(Root, "x", data: data);
            var analyze = new Analyze07Mdu();

            var parseData = analyze.CreateDigiTachoParseData(analyze.GetMeasurementData(Path.Combine(Root, "x"), DateTime.MinValue, DateTime.MaxValue).Value);

            Assert.Equal(TimeSpan.FromSeconds(650), parseData.DriveTimeSpan);
            Assert.Equal(800, parseData.MaxSpeed);
            // The 1199 half-second stop does not break the stretch; the 1200 one does.
            Assert.Equal(TimeSpan.FromSeconds(1199.5), parseData.MaxDriveTimeSpan);
            Assert.Equal(new object[] { DriverCode, DigiTachoID, CarCode, StartTime, StopTime },
                new object[] { parseData.DriverCode, parseData.DigiTachoID, parseData.CarCode, parseData.RecStartTimestamp, parseData.RecStopTimestamp });
        }

        [Fact]
        public void SamplesBeforeTheStartKeepTheirTime()
        {
            // Speed from 10:45:00: 61 half seconds at 90 before the 10:45:30.5 start, then 600 at 60.
            // Engine (from Records) from 10:45:00: a minute at 40, then a minute at 41.
            var data = new byte[] { 0xFE, 0x26, 0x01, 0x05, 0x10, 0x45, 0, 0x00 }.Concat(Repeat(90, 61)).Concat(Repeat(60, 600)).ToArray();
            WriteRecord(Root, "x", data: data);
            var analyze = new Analyze07Mdu();

            var info = analyze.GetMeasurementData(Path.Combine(Root, "x"), DateTime.MinValue, DateTime.MaxValue).Value;
            var parseData = analyze.CreateDigiTachoParseData(info);

            Assert.Equal(TimeSpan.FromSeconds(300), parseData.DriveTimeSpan);
            Assert.Equal(600, parseData.MaxSpeed);
            // Half seconds from midnight: 10:45:30.5 and 10:46:00.
            Assert.Equal(new[] { 800, 820 }, new int[] { info.DataList[77461].Engine, info.DataList[77520].Engine });
        }

        /// <summary>
        /// Speed bytes in 0xFC runs: 0xFC, speed, count.
        /// </summary>
        private static byte[] Repeat(byte speed, int count)
        {
            var runs = Enumerable.Repeat(new byte[] { 0xFC, speed, 200 }, count / 200).SelectMany(r => r);
            return runs.Concat(new byte[] { 0xFC, speed, (byte)(count % 200) }).ToArray();
        }
    }
}
