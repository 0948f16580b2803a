using System;
using System.IO;
using System.Linq;
using System.Text;
using BackupDataConverter.Config;
using Xunit;

// The tests share ConfigData.Settings, Log and the working folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackupDataConverter.Tests
{
    /// <summary>
    /// Builds 07MDU records (.dtg/.rtg) in a temporary folder laid out like the user software 17's
    /// install: the working folder holds "C:\解析ソフト17" and the data folder holds RecData.
    /// </summary>
    public abstract class Records : IDisposable
    {
        protected const string CarCode = "品川500あ1234";
        protected const int DriverCode = 42;
        protected const int DigiTachoID = 12345;

        // 2026-01-05 10:45:30.5 and 12:59:59.5: BCD date and time, then half seconds in binary.
        protected static readonly byte[] Start = { 0x26, 0x01, 0x05, 0x10, 0x45, 61 };
        protected static readonly byte[] Stop = { 0x26, 0x01, 0x05, 0x12, 0x59, 119 };
        protected static readonly DateTime StartTime = new DateTime(2026, 1, 5, 10, 45, 30, 500);
        protected static readonly DateTime StopTime = new DateTime(2026, 1, 5, 12, 59, 59, 500);

        protected readonly string Root;
        protected readonly string RecData;

        protected Records()
        {
            Root = Path.Combine(Path.GetTempPath(), "bdc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, @"C:\解析ソフト17"));
            Directory.SetCurrentDirectory(Root);
            Log.Initialize();
            ConfigData.Settings = new ConfigData { Path = new PathSettings { DataFolder = Path.Combine(Root, "Data") } };
            RecData = ConfigData.Settings.Path.RecDataFolderFullPath;
            Directory.CreateDirectory(RecData);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Root, true);
        }

        protected string Folder(params string[] names)
        {
            var path = Path.Combine(new[] { Root }.Concat(names).ToArray());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Writes name.dtg (DtgOperationIndex, OperationHeader, speed data) and, unless dtgOnly,
        /// name.rtg (OperationHeader, engine data).
        /// </summary>
        protected static void WriteRecord(string folder, string name, byte[] stop = null, int driverCode = DriverCode, byte[] data = null, bool dtgOnly = false)
        {
            var header = Header(Start, stop ?? Stop, driverCode);
            var index = Enumerable.Repeat((byte)0x20, 172).ToArray();
            new byte[] { 0x20, 0x26, 0x01, 0x05, 0x13, 0x00, 0x00 }.CopyTo(index, 0);   // 受信日
            var speeds = data ?? new byte[] { 0xFE, 0x26, 0x01, 0x05, 0x10, 0x45, 61, 0x00, 0xFC, 50, 100 };
            File.WriteAllBytes(Path.Combine(folder, name + ".dtg"), index.Concat(header).Concat(speeds).ToArray());
            if (!dtgOnly)
            {
                var engine = new byte[] { 0xFE, 0x26, 0x01, 0x05, 0x10, 0x45, 0x00, 0x00, 40, 41 };
                File.WriteAllBytes(Path.Combine(folder, name + ".rtg"), header.Concat(engine).ToArray());
            }
        }

        private static byte[] Header(byte[] start, byte[] stop, int driverCode)
        {
            var header = new byte[78];
            header[0] = 1;
            start.CopyTo(header, 2);
            stop.CopyTo(header, 8);
            var car = Enumerable.Repeat((byte)0x20, 20).ToArray();
            Encoding.GetEncoding(932).GetBytes(CarCode).CopyTo(car, 0);
            car.CopyTo(header, 14);
            Encoding.ASCII.GetBytes(DigiTachoID.ToString("D8")).CopyTo(header, 34);
            Encoding.ASCII.GetBytes(driverCode.ToString("D8")).CopyTo(header, 42);
            Encoding.ASCII.GetBytes("00000000" + "0001000200030004" + "0005").CopyTo(header, 50);
            return header;
        }

        /// <summary>
        /// The name a record gets in RecData: six 10-digit hex fields, the last two in tenths of a second.
        /// </summary>
        protected static string DestName(int driveNo, int driverCode, int digiTachoID, string carCode, DateTime start, DateTime stop)
        {
            return string.Format("{0:X10}_{1:X10}_{2:X10}_{3:X10}_{4:X10}_{5:X10}",
                driveNo, driverCode, digiTachoID, carCode.GetHashCode(), start.Ticks / 1000000, stop.Ticks / 1000000);
        }

        protected string[] FilesIn(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];
        }
    }
}
