/*
 * Tracks one source file through conversion: its path, the data type inferred from its extension,
 * its work copies, the destination path, any existing file it duplicates, and the outcome. The
 * constructor fixes the source path and type and starts an empty work list. The public setters let
 * converters record the destination, work paths, duplicate, overwrite flag and result as they
 * proceed. Result starts as BeforeProcessing and IsOverWrite as false, their default values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackupDataConverter.Analyze;

namespace BackupDataConverter.Convert
{
    public class ConvertInfo
    {
        private string sourceFilePath;
        private string destFilePath;
        private string duplicateFilePath;
        private List<string> workFilePathList;
        private DataType type;
        private ConvertResult result;
        private bool isOverWrite;

        /// <summary>
        /// Kept private so that every instance is created with a source path.
        /// </summary>
        private ConvertInfo()
        {
        }

        public ConvertInfo(string sourceFilePath)
        {
            try
            {
                Log.MethodStart();

                this.SourceFilePath = sourceFilePath;
                // Starting with an empty list lets converters add work paths without a null check.
                this.WorkFilePathList = new List<string>();

                string extension = Path.GetExtension(sourceFilePath);

                // The switch is case-sensitive, so .dtg and .sdd match, but .DTG or a file with no
                // extension gives Unknown.
                switch (extension)
                {
                    case Constants.Files.Extensions.Dtg:
                        this.Type = DataType.DTG;
                        break;
                    case Constants.Files.Extensions.Sdd:
                        this.Type = DataType.SDD;
                        break;
                    default:
                        this.Type = DataType.Unknown;
                        break;
                }
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 変換元ファイルへのパス
        /// </summary>
        public string SourceFilePath
        {
            get
            {
                return this.sourceFilePath;
            }
            // Only the constructor assigns the source path, so it cannot change once the object
            // exists.
            private set
            {
                this.sourceFilePath = value;
            }
        }

        /// <summary>
        /// 変換後ファイルへのパス
        /// </summary>
        public string DestFilePath
        {
            get
            {
                return this.destFilePath;
            }
            set
            {
                this.destFilePath = value;
            }
        }

        /// <summary>
        /// 重複している変換済みファイルのパス
        /// </summary>
        public string DuplicateFilePath
        {
            get
            {
                return this.duplicateFilePath;
            }
            set
            {
                this.duplicateFilePath = value;
            }
        }

        /// <summary>
        /// Workフォルダに格納したファイルのパスのリストをセットする
        /// </summary>
        public List<string> WorkFilePathList
        {
            get
            {
                return this.workFilePathList;
            }
            set
            {
                this.workFilePathList = value;
            }
        }

        public DataType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// 変換結果
        /// </summary>
        public ConvertResult Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }

        /// <summary>
        /// 上書きしたか否か
        /// </summary>
        public bool IsOverWrite
        {
            get
            {
                return this.isOverWrite;
            }
            set
            {
                this.isOverWrite = value;
            }
        }

        public string ResultName
        {
            get
            {
                // Looks up the display text by the enum's integer value in ConvertResultHelper's
                // array, so Overlap (3) shows the fourth entry.
                return this.Result.DisplayName();
            }
        }

        public string WorkFilePathAccordingToDataType
        {
            get
            {
                var extension = DataTypeHelper.Extension(this.Type);
                // Returns the first work path that ends with the type's extension; if the list is
                // empty or nothing matches, First throws InvalidOperationException.
                return this.WorkFilePathList
                    .Where(item => item.EndsWith(extension)).First();
            }
        }
    }
}
