/*
 * Loads application settings from an XML file into the static Settings instance, which other code
 * reads for folder paths. Read prefers the settings file under the new root folder and falls back
 * to the one under the older root. If neither exists it throws FileNotFoundException. PathSettings
 * turns the configured data folder into an absolute path and derives the RecData folder from it.
 */
using System.IO;
using System.Xml.Serialization;

namespace BackupDataConverter.Config
{
    public class ConfigData
    {
        private PathSettings path;

        public PathSettings Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        /// <summary>
        /// Until Read succeeds this is a fresh instance whose Path is null, so Settings.Path
        /// members cannot be used before Read.
        /// </summary>
        public static ConfigData Settings = new ConfigData();

        public static void Read()
        {
            try
            {
                Log.MethodStart();

                // パスをセットする
                string configPath = System.IO.Path.Combine(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW,
                    Constants.DigiTachoUserSoft17.CONFIG_FILENAME);

                // 解析ソフトの設定ファイルがなければデジタコソフトの設定ファイルを参照する
                if (!File.Exists(configPath))
                {
                    configPath = System.IO.Path.Combine(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY,
                            Constants.DigiTachoUserSoft17.CONFIG_FILENAME);

                    if (!File.Exists(configPath))
                    {
                        throw new FileNotFoundException();
                    }
                }

                // 取得したパスを元に設定を読み込む
                // XmlSerializerに設定情報型を渡して初期化
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigData));

                // 指定したファイルからデシリアライズしてインスタンスを得る
                using (FileStream fs = new FileStream(configPath, FileMode.Open, FileAccess.Read))
                {
                    // The deserialized object replaces Settings as a whole; if any step throws,
                    // the previous instance stays in place.
                    Settings = (ConfigData)serializer.Deserialize(fs);
                }
            }
            finally
            {
                Log.MethodEnd();
            }
        }
    }

    /// <summary>
    /// パス設定クラス
    /// </summary>
    public class PathSettings
    {
        private const string RECDATA_FOLDER_NAME = "RecData";

        /// <summary>
        /// Kept as the value when the XML supplies no data folder, because deserialization only
        /// overwrites the fields it finds.
        /// </summary>
        private string dataFolder = @"C:\SYDANIA\DigiTachoUserSoft17\DigiTachoUserSoft17Data";

        /// <summary>
        /// データフォルダのフルパスを取得する
        /// </summary>
        public string DataFolder
        {
            get
            {
                if (Path.IsPathRooted(this.dataFolder))
                {
                    return this.dataFolder;
                }
                // Relative values are resolved against the older ROOT_DIRECTORY, not
                // ROOT_DIRECTORY_NEW, so "Data" becomes ROOT_DIRECTORY\Data. GetFullPath then
                // normalizes parts such as "..".
                return Path.GetFullPath(Path.Combine(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY, this.dataFolder));
            }
            set
            {
                this.dataFolder = value;
            }
        }

        /// <summary>
        /// 運行データフォルダのフルパスを取得する。
        /// </summary>
        public string RecDataFolderFullPath
        {
            get
            {
                // Appends the fixed RecData folder name to the resolved data folder; every search
                // and destination under RecData depends on this path.
                return Path.Combine(this.DataFolder, RECDATA_FOLDER_NAME);
            }
        }
    }
}
