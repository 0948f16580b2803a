/*
 * Imports one Dtg work file into the destination folder tree.
 * CheckRequiredFileAndCreateIfDoesNotExist accepts a work list that is exactly a Dtg and Rtg pair
 * sharing one base name, creates the Rtg when a lone Dtg is present, and marks anything else
 * NotRequiredFile. Convert then parses the measurement data and builds OptionData from it. It
 * derives the destination path from the record start time and stops if the duplicate check reports
 * Overlap or Failure. Otherwise it copies the work files and writes an Aif file beside the
 * destination.
 */
using BackupDataConverter.Analyze;
using BackupDataConverter.Config;
using BackupDataConverter.IO;

using System;
using System.IO;
using System.Linq;

namespace BackupDataConverter.Convert {
	/// <summary>
	/// DTGファイルの取込クラスです。
	/// </summary>
	public class DTGConverter:BaseConverter {
		/// <summary>
		///	ドライブインデックスサイズを設定します。
		///	 #define SIZE_DRIVEINDEX (0xac)		// Drive index size
		/// </summary>
		private const int DRIVE_INDEX_SIZE = 172;

		/// <summary>
		/// ドライブヘッダサイズを設定します。
		/// </summary>
		private const int DRIVE_HEADER_SIZE = 80;

		/// <summary>
		/// 取込に必要なファイルが取込情報にあるかを確認します。
		/// 無い場合はダミーファイルを作成します。
		/// </summary>
		/// <returns>取込情報</returns>
		public override ConvertInfo CheckRequiredFileAndCreateIfDoesNotExist(ConvertInfo data) {
			try {
				Log.MethodStart();
				// EUのフォルダの中にdtgファイルしかなかった場合に不正なファイル読み込むとエラーとなる為
				if(data.WorkFilePathList.Count == 2
					&& (Path.GetFileNameWithoutExtension(data.WorkFilePathList[0]) == Path.GetFileNameWithoutExtension(data.WorkFilePathList[1]))
					&& (data.WorkFilePathList.Where(t => Path.GetExtension(t) == Constants.Files.Extensions.Dtg).Count() == 1)
					&& (data.WorkFilePathList.Where(t => Path.GetExtension(t) == Constants.Files.Extensions.Rtg).Count() == 1)
				) {

				} else
				// EU用
				if(data.WorkFilePathList.Count == 1 && (data.WorkFilePathList.Where(t => Path.GetExtension(t) == Constants.Files.Extensions.Dtg).Count() == 1)) {
					// Reached only when the list holds exactly one path with the Dtg extension;
					// the Rtg is created and appended, so the work list becomes a matching pair.
					this.CreateDummyRTGFile(data);
				} else {
					// Any other shape, such as three files or a Dtg and Rtg with different base
					// names, ends here, and DataConverter skips the entry without converting it.
					data.Result = ConvertResult.NotRequiredFile;
				}

				return data;
			} finally {
				Log.MethodEnd();
			}
		}




		/// <summary>
		/// data内のファイルパスを元にDtgファイルの取込を行います。
		/// </summary>
		/// <param name="data">取込情報</param>
		/// <returns>取込情報</returns>
		public override ConvertInfo Convert(ConvertInfo data) {
			try {
				Log.MethodStart();

				string path = Path.GetDirectoryName(data.WorkFilePathAccordingToDataType);
				string fileName = Path.GetFileNameWithoutExtension(data.WorkFilePathAccordingToDataType);
				// The base path is the work file path without its extension; for example
				// "C:\w\A001.dtg" becomes "C:\w\A001", and this is what GetMeasurementData
				// receives.
				string pathName = Path.Combine(path,fileName);

				var logic = new Analyze07Mdu();
				// The widest DateTime range is passed, so no start or end bound is applied.
				var result = logic.GetMeasurementData(pathName,DateTime.MinValue,DateTime.MaxValue);


				// Both timestamps come from the source file, not from its work copy.
				var dataSrcCreationTime = FileAccessor.GetCreationTime(data.SourceFilePath);
				var dataSrcLastWriteTime = FileAccessor.GetLastWriteTime(data.SourceFilePath);
				var parseData = logic.CreateDigiTachoParseData(result.Value);

				var option = new OptionData(parseData,dataSrcCreationTime,dataSrcLastWriteTime);
				data.DestFilePath = Path.Combine(this.CreateDestDirectory(option.RecStartTimestamp),this.CreateDestFileName(option,Constants.Files.Extensions.Dtg));

				//取込対象の確認
				data = this.DuplicateCheckAndSetResult(data);
				// Returning here happens before any copy or write, so a duplicate or failed check
				// leaves the destination untouched.
				if(data.Result == ConvertResult.Overlap || data.Result == ConvertResult.Failure) {
					return data;
				}

				this.CopyWorkFiles(data);

				// The Aif file has the same folder and base name as DestFilePath; for example
				// "D:\rec\X.dtg" gives "D:\rec\X" plus the Aif extension.
				var aifPath = Path.Combine(Path.GetDirectoryName(data.DestFilePath),Path.GetFileNameWithoutExtension(data.DestFilePath) + Constants.Files.Extensions.Aif);
				option.Write(aifPath);

				data.Result = ConvertResult.Success;
			} catch(Exception e) {
				Log.ErrorLog.Write(e);
				data.Result = ConvertResult.Failure;
			} finally {
				Log.MethodEnd();
			}
			return data;
		}

		/// <summary>
		/// 解析ソフト４が作っているみたいなので、同様の内容で作っておく
		/// </summary>
		/// <param name="data"></param>
		private void CreateDummyRTGFile(ConvertInfo data) {
			// Copies the 80 bytes that follow the 172-byte drive index in the Dtg into a new Rtg
			// of the same base name. There is no catch here, so IO errors reach the caller.
			try {
				Log.MethodStart();

				// Drive Composition Reading & Recording Equipment]のバイナリを持っておく
				// ファイルサイズによって構成が異なるが、中身は全て同じ
				// Drive Composition byte arrayを持っておく

				byte[] driveCompositionReadingRecording = new byte[DRIVE_HEADER_SIZE];

				// DTGファイル名はそのままで拡張子を変えた形で複製を行う
				var srcDtg = data.WorkFilePathList[0];
				using(var fs = new FileStream(srcDtg,FileMode.Open,FileAccess.Read)) {
					// ドライブインデックス後の80byteを読み込む
					fs.Seek(DRIVE_INDEX_SIZE,SeekOrigin.Begin);
					// If the file is shorter than 252 bytes, the part of the buffer that is not
					// read stays zero-filled.
					fs.Read(driveCompositionReadingRecording,0,driveCompositionReadingRecording.Length);
				}


				// DTGファイルの情報をベースにRTGファイルを作成する
				var destRtg = Path.Combine(Path.GetDirectoryName(srcDtg),Path.GetFileNameWithoutExtension(srcDtg) + Constants.Files.Extensions.Rtg);
				// The path is appended before the file is written.
				data.WorkFilePathList.Add(destRtg);
				// FileMode.Create replaces any existing file with this name.
				using(var fs = new FileStream(destRtg,FileMode.Create)) {
					using(var writer = new BinaryWriter(fs)) {
						// ドライブインデックス後の80byteをディスク読み取りの情報として記述する 
						// （ファイルサイズ共通のもの）
						writer.Write(driveCompositionReadingRecording);
					}
				}

			} finally {
				Log.MethodEnd();
			}

		}
	}
}
