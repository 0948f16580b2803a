/*
 * Imports an SDD record given as exactly one .sdd and one .aif work file. The destination name
 * comes from the option data in the .aif, not from the .sdd's own file name. The base class's
 * duplicate check decides whether the files are copied. The outcome is reported through
 * data.Result rather than by throwing.
 */
using BackupDataConverter.Analyze;

using System;
using System.IO;
using System.Linq;

namespace BackupDataConverter.Convert {
	/// <summary>
	/// SDDファイルの取込クラスです。
	/// </summary>
	public class SDDConverter:BaseConverter {
		/// <summary>
		/// 取込に必要なファイル（同じ名前の.sddと.aif）が取込情報にあるかを確認します。
		/// </summary>
		/// <returns>取込情報</returns>
		public override ConvertInfo CheckRequiredFileAndCreateIfDoesNotExist(ConvertInfo data) {
			try {
				Log.MethodStart();
				// The set needs exactly two paths, one of each extension. Two .sdd files, or an
				// extra .txt, give NotRequiredFile. Extensions are compared with ordinal,
				// case-sensitive string equality.
				if(!(data.WorkFilePathList.Count == 2
					&& (data.WorkFilePathList.Where(t => Path.GetExtension(t) == Constants.Files.Extensions.Sdd).Count() == 1)
					&& (data.WorkFilePathList.Where(t => Path.GetExtension(t) == Constants.Files.Extensions.Aif).Count() == 1))
				) {
					data.Result = ConvertResult.NotRequiredFile;
				}

				// When the pair is complete, Result is left as it was.
				return data;
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// data内のファイルパスを元にSddファイルの取込を行います。
		/// </summary>
		/// <param name="data">取込情報</param>
		/// <returns>取込情報</returns>
		public override ConvertInfo Convert(ConvertInfo data) {
			try {
				Log.MethodStart();

				// 解析ソフトの作成したオプションデータファイルからファイル名の値を取る
				var aifPath = data.WorkFilePathList.First(t => Path.GetExtension(t) == Constants.Files.Extensions.Aif);
				var option = new OptionData(new MDIGI14OptionDataReader().Read(aifPath));
				// The day folder comes from the record start, and the file name from the option
				// data with the .sdd extension.
				data.DestFilePath = Path.Combine(this.CreateDestDirectory(option.RecStartTimestamp),this.CreateDestFileName(option,Constants.Files.Extensions.Sdd));

				//取込対象の確認
				data = this.DuplicateCheckAndSetResult(data);
				// Returning here means no work file is copied on Overlap or Failure, so an
				// existing record stays untouched.
				if(data.Result == ConvertResult.Overlap || data.Result == ConvertResult.Failure) {
					return data;
				}

				this.CopyWorkFiles(data);

				data.Result = ConvertResult.Success;
			} catch(Exception e) {
				// Any exception, including a failed .aif read, becomes Failure instead of reaching
				// the caller.
				Log.ErrorLog.Write(e);
				data.Result = ConvertResult.Failure;
			} finally {
				Log.MethodEnd();
			}
			return data;
		}
	}
}
