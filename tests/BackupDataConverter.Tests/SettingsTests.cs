/*
 * Checks that ConfigData.Read throws FileNotFoundException until the settings XML exists, then
 * takes RecData under its DataFolder.
 */
using System.IO;
using BackupDataConverter.Config;
using Xunit;

namespace BackupDataConverter.Tests
{
    public class SettingsTests : Records
    {
        [Fact]
        public void ReadNeedsTheInstallSettingsFileAndTakesItsDataFolder()
        {
            Assert.Throws<FileNotFoundException>(() => ConfigData.Read());

            File.WriteAllText(Path.Combine(Root, @"C:\解析ソフト17", "DigiTachoUserSoft17.xml"),
                "<ConfigData><Path><DataFolder>" + Root + "/Other</DataFolder></Path></ConfigData>");
            ConfigData.Read();

            // RecDataFolderFullPath is DataFolder combined with RecData.
            Assert.Equal(Path.Combine(Root + "/Other", "RecData"), ConfigData.Settings.Path.RecDataFolderFullPath);
        }
    }
}
