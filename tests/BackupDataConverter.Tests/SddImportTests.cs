/*
 * Tests SDD import through DataConverter. Import returns the Result of the single SDD-type entry
 * and fails if there is not exactly one. The .aif written through OptionData is the file the
 * converter reads back to name the destination.
 */
using System;
using System.IO;
using System.Linq;
using BackupDataConverter.Analyze;
using BackupDataConverter.Convert;
using Xunit;

namespace BackupDataConverter.Tests
{
    public class SddImportTests : Records
    {
        private static ConvertResult Import(string folder)
        {
            return new DataConverter().Convert(folder, s => { }, (p, s) => { }).Single(r => r.Type == DataType.SDD).Result;
        }

        [Fact]
        public void ImportsSddWithItsAifUnderNameFromTheAif()
        {
            var source = Folder("sdd");
            var start = new DateTime(2026, 2, 3, 8, 0, 0, 500);
            var stop = new DateTime(2026, 2, 3, 17, 30, 0);
            File.WriteAllBytes(Path.Combine(source, "y.sdd"), new byte[] { 1, 2, 3 });
            // The two DateTime.Now arguments are not checked by this test.
            new OptionData(new DigiTachoParseData { DriverCode = 7, DigiTachoID = 99, CarCode = "足立", RecStartTimestamp = start, RecStopTimestamp = stop },
                DateTime.Now, DateTime.Now).Write(Path.Combine(source, "y.aif"));
            // The start carries 500 ms, so the expected name is built from a start with a half
            // second.
            var name = DestName(Constants.UnsetCode, 7, 99, "足立", start, stop);

            Assert.Equal(ConvertResult.Success, Import(source));
            var day = Path.Combine(RecData, "20260203");
            Assert.Equal(new[] { name + ".aif", name + ".sdd" }, FilesIn(day));
            // The .aif is copied byte for byte, not rewritten.
            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "y.aif")), File.ReadAllBytes(Path.Combine(day, name + ".aif")));

            // Importing the same source again finds the record already present.
            Assert.Equal(ConvertResult.Overlap, Import(source));
        }

        [Fact]
        public void SddWithoutAifBreaksThePair()
        {
            var source = Folder("sdd");
            File.WriteAllBytes(Path.Combine(source, "y.sdd"), new byte[] { 1, 2, 3 });

            // An .sdd alone fails the pair check, and nothing is written under RecData.
            Assert.Equal(ConvertResult.NotRequiredFile, Import(source));
            Assert.Empty(Directory.GetFileSystemEntries(RecData));
        }
    }
}
