/*
 * End-to-end xUnit tests of DataConverter.Convert on .dtg records written by the Records base
 * class. Each test builds source folders under Root, imports them, and checks the result, the
 * files in the destination day folder, and the backup folder. Together they cover a first import,
 * a repeated import, a replacement with backup, a backup that cannot be made, a .dtg without .rtg,
 * broken input, and cancelling mid-run. Each call creates a new DataConverter, and its status and
 * progress callbacks are ignored unless the test needs them.
 */
using System;
using System.IO;
using System.Linq;
using BackupDataConverter.Analyze;
using BackupDataConverter.Convert;
using Xunit;

namespace BackupDataConverter.Tests
{
    public class DtgImportTests : Records
    {
        private readonly string day;
        /// <summary>
        /// Expected base name for a record written with WriteRecord's defaults, with
        /// Constants.UnsetCode as the drive number.
        /// </summary>
        private readonly string name = DestName(Constants.UnsetCode, DriverCode, DigiTachoID, CarCode, StartTime, StopTime);

        public DtgImportTests()
        {
            // Day folder under RecData where records with the default start are expected.
            day = Path.Combine(RecData, "20260105");
        }

        private static ConvertInfo Import(string folder, string file)
        {
            // Single fails the test unless exactly one result comes from a source ending in file,
            // so each call also checks that the record was seen once.
            return new DataConverter().Convert(folder, s => { }, (p, s) => { }).Single(r => r.SourceFilePath.EndsWith(file));
        }

        [Fact]
        public void ImportsRecordUnderNameFromItsHeader()
        {
            var source = Folder("backup");
            WriteRecord(source, "x");

            var result = Import(source, "x.dtg");

            Assert.Equal(ConvertResult.Success, result.Result);
            Assert.Equal("成功", result.ResultName);
            // Start and stop parts follow the BCD header with its half seconds: 10:45:30.5 and 12:59:59.5.
            Assert.Equal(Path.Combine(day, name + ".dtg"), result.DestFilePath);
            Assert.Equal(new[] { name + ".aif", name + ".dtg", name + ".rtg" }, FilesIn(day));
            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "x.rtg")), File.ReadAllBytes(Path.Combine(day, name + ".rtg")));

            var option = new MDIGI14OptionDataReader().Read(Path.Combine(day, name + ".aif"));
            // The option data keeps the header codes and the start and stop times as ticks.
            Assert.Equal(new long[] { Constants.UnsetCode, DriverCode, DigiTachoID, StartTime.Ticks, StopTime.Ticks },
                new long[] { option.DriveNo, option.DriverCode, option.DigiTachoID, option.RecStartTimestamp, option.RecStopTimestamp });
            // LastWriteTime is taken from the source .dtg's modification time.
            Assert.Equal(File.GetLastWriteTime(Path.Combine(source, "x.dtg")).Ticks, option.LastWriteTime);
        }

        [Fact]
        public void SameRecordAgainIsOverlapAndCopiesNothing()
        {
            var source = Folder("backup");
            WriteRecord(source, "x");
            Import(source, "x.dtg");
            var before = FilesIn(day);

            var result = Import(source, "x.dtg");

            Assert.Equal(ConvertResult.Overlap, result.Result);
            Assert.Equal("重複", result.ResultName);
            // Overlap leaves the day folder exactly as the first import left it.
            Assert.Equal(before, FilesIn(day));
        }

        [Fact]
        public void LaterStopReplacesOlderRecordAndBacksItUp()
        {
            WriteRecord(Folder("old"), "x");
            Import(Path.Combine(Root, "old"), "x.dtg");
            var source = Folder("new");
            // Same record with a later stop, so it replaces the first import.
            WriteRecord(source, "x", stop: new byte[] { 0x26, 0x01, 0x05, 0x13, 0x30, 0 });
            var newName = DestName(Constants.UnsetCode, DriverCode, DigiTachoID, CarCode, StartTime, new DateTime(2026, 1, 5, 13, 30, 0));

            var result = Import(source, "x.dtg");

            Assert.Equal(ConvertResult.Success, result.Result);
            Assert.True(result.IsOverWrite);
            // DuplicateFilePath points at the replaced record's .aif.
            Assert.Equal(Path.Combine(day, name + ".aif"), result.DuplicateFilePath);
            Assert.Equal(new[] { newName + ".aif", newName + ".dtg", newName + ".rtg" }, FilesIn(day));
            // Single also asserts that exactly one BACKUP_* folder was created.
            var backup = Directory.GetDirectories(Path.Combine(Root, @"C:\解析ソフト17", "ConverterLog", "backup"), "BACKUP_*").Single();
            // The replaced files are gone from the day folder and sit under the same day folder
            // name inside the backup.
            Assert.Equal(new[] { name + ".aif", name + ".dtg", name + ".rtg" }, FilesIn(Path.Combine(backup, "20260105")));
        }

        [Fact]
        public void OlderRecordStaysWhenItCannotBeBackedUp()
        {
            WriteRecord(Folder("old"), "x");
            Import(Path.Combine(Root, "old"), "x.dtg");
            var before = FilesIn(day);
            // A file where the backup folder should be made.
            File.WriteAllText(Path.Combine(Root, @"C:\解析ソフト17", "ConverterLog", "backup"), "");
            WriteRecord(Folder("new"), "x", stop: new byte[] { 0x26, 0x01, 0x05, 0x13, 0x30, 0 });

            // A failed backup surfaces as an IOException from Convert, not as a Failure result.
            Assert.ThrowsAny<IOException>(() => Import(Path.Combine(Root, "new"), "x.dtg"));
            // Every file present before must still be there; any new files are ignored.
            Assert.Equal(before, FilesIn(day).Intersect(before));
        }

        [Fact]
        public void DtgAloneGetsRtgFromTheBytesAfterItsIndex()
        {
            var source = Folder("eu");
            // dtgOnly writes no .rtg, so the import has to produce one.
            WriteRecord(source, "x", dtgOnly: true);

            var result = Import(source, "x.dtg");

            Assert.Equal(ConvertResult.Success, result.Result);
            var dtg = File.ReadAllBytes(Path.Combine(source, "x.dtg"));
            // The .rtg is written beside the source .dtg and equals the 80 bytes of the .dtg
            // starting at offset 172.
            Assert.Equal(dtg.Skip(172).Take(80), File.ReadAllBytes(Path.Combine(source, "x.rtg")));
            Assert.Equal(new[] { name + ".aif", name + ".dtg", name + ".rtg" }, FilesIn(day));
        }

        [Fact]
        public void ShortDtgFailsAndStrayFileBreaksThePair()
        {
            var source = Folder("bad");
            // A 100-byte .dtg is too short to read; it fails and writes a read size error to the
            // trace log.
            File.WriteAllBytes(Path.Combine(source, "short.dtg"), new byte[100]);
            File.WriteAllBytes(Path.Combine(source, "short.rtg"), new byte[100]);
            WriteRecord(source, "x", dtgOnly: true);
            // The extra file breaks x's set, so no .rtg is made for x and nothing reaches the day
            // folder.
            File.WriteAllText(Path.Combine(source, "x.txt"), "memo");

            var results = new DataConverter().Convert(source, s => { }, (p, s) => { });

            Assert.Equal(ConvertResult.Failure, results.Single(r => r.SourceFilePath.EndsWith("short.dtg")).Result);
            Assert.Equal("組み合わせ不正", results.Single(r => r.SourceFilePath.EndsWith("x.dtg")).ResultName);
            Assert.False(File.Exists(Path.Combine(source, "x.rtg")));
            Assert.Empty(FilesIn(day));
            // The trace log is read with code page 932.
            Assert.Contains("[Critical] Read size error", File.ReadAllText(Log.TraceLog.FileName, System.Text.Encoding.GetEncoding(932)));
        }

        [Fact]
        public void CancelRemovesTheImportAndPutsBackOnlyTheReplacedRecord()
        {
            WriteRecord(Folder("old"), "x");
            Import(Path.Combine(Root, "old"), "x.dtg");
            var before = FilesIn(day);
            // One record a folder: a later stop of x, another driver's record of the same day,
            // and a deeper folder that is reached last.
            WriteRecord(Folder("run", "1"), "x", stop: new byte[] { 0x26, 0x01, 0x05, 0x13, 0x30, 0 });
            WriteRecord(Folder("run", "2"), "y", driverCode: 7);
            WriteRecord(Folder("run", "3", "last"), "z", driverCode: 8);
            // Kept in a variable so the status callback can cancel this same converter.
            var converter = new DataConverter();

            var results = converter.Convert(Path.Combine(Root, "run"), s =>
            {
                // Cancel is set when the status names the last folder, after the other two records
                // were handled.
                if (s.StartsWith("取込中：") && s.Contains("last"))
                {
                    converter.IsCanceled = true;
                }
            }, (p, s) => { });

            Assert.True(converter.IsCanceled);
            // After cancel, every result reads cancel, including records already copied.
            Assert.All(results, r => Assert.Equal("キャンセル", r.ResultName));
            // The copies are removed and the replaced x is put back, so the day folder matches its
            // state before.
            Assert.Equal(before, FilesIn(day));
            // The backup folder must exist, but cancelling leaves no folder in it.
            Assert.Empty(Directory.GetDirectories(Path.Combine(Root, @"C:\解析ソフト17", "ConverterLog", "backup")));
        }
    }
}
