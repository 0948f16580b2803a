/*
 * Runs a batch import over the entries found under a path, reports progress, and undoes the run on
 * cancel. Convert builds a ConvertInfo for each entry and picks a converter by type. It checks the
 * entry's files and converts them, and every visited entry is added to the result list. Successful
 * results that overwrote older records then have those records copied into a backup folder named
 * from one run timestamp, after which the originals are deleted. On cancel, new outputs are
 * deleted, backed-up files are restored to the record folder, the backup folder is removed and
 * every result becomes Cancel. The cancel flag and token source are shared across threads through
 * lockObj.
 */
using BackupDataConverter.Config;
using BackupDataConverter.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BackupDataConverter.Convert {
	/// <summary>
	/// データの取込を行うクラスです。
	/// </summary>
	public class DataConverter {
		/// <summary>
		/// キャンセルトークンソースを取得します。
		/// </summary>
		private CancellationTokenSource tokenSource;

		/// <summary>
		/// 現在のキャンセル状態を取得および設定します。
		/// </summary>
		public bool IsCanceled {
			get {
				lock(this.lockObj) {
					return this.isCanceled;
				}
			}
			// Setting true also cancels the token passed to CancelableGetFiles, so cancellation
			// reaches the file listing too; setting false does not reset the token.
			set {
				lock(this.lockObj) {
					this.isCanceled = value;
					if(value == true) {
						this.tokenSource.Cancel();
					}
				}
			}
		}
		/// <summary>
		/// 現在のキャンセル状態を取得および保持します。
		/// </summary>
		private bool isCanceled;

		/// <summary>
		/// ロックオブジェクトを取得します。
		/// </summary>
		private object lockObj;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public DataConverter() {
			try {
				Log.MethodStart();
				this.lockObj = new object();
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// データを取り込みます。
		/// </summary>
		/// <param name="path">取込対象のパス</param>
		/// <param name="updateDelegate">ラベル更新</param>
		/// <param name="updateDelegateProgress">進捗更新</param>
		/// <returns>取込結果</returns>
		public List<ConvertInfo> Convert(string path,Action<string> updateDelegate,Action<int,string> updateDelegateProgress) {
			try {
				Log.MethodStart();
				// A cancelled source cannot be reused, so each run creates a new one, and it is
				// created before the flag is reset.
				this.tokenSource = new CancellationTokenSource();
				this.IsCanceled = false;

				var convertInfoList = new List<ConvertInfo>();
				// One timestamp serves the whole run, so backup, restore and cleanup all compute
				// the same backup folder name.
				var nowTicks = DateTime.Now.Ticks;

				try {
					var files = DirectoryAccessor.CancelableGetFiles(path,updateDelegate,this.tokenSource.Token);
					//updateDelegateProgressはpercentと任意の文字列
					var progress = 0;
					double percent = 0;
					var total = files.Count;
					var count = " / " + files.Count + " 件";
					foreach(var f in files) {
						var r = new ConvertInfo(f);
						progress++;
						// For example, progress 3 of 40 gives 7.5, which is reported as 7 with "3
						// / 40 件". With zero files the loop never runs, so there is no division by
						// zero.
						percent = (double)progress / total * 100;
						updateDelegateProgress(((int)Math.Floor(percent)),progress.ToString() + count);

						try {
							updateDelegate("取込中：" + f);

							// The flag is checked once per entry, so a cancel during a conversion
							// is seen only at the next entry. That entry is still added by the
							// finally block.
							if(this.IsCanceled == true) {
								break;
							}
							if(r.Type == DataType.Unknown) {
								// Unknown entries are added to the list with their initial Result.
								continue;
							}
							var converter = ConverterFactory.CreateInstance(r.Type);
							// Only files directly inside the entry are collected, so each entry is
							// treated as a folder.
							var workFiles = DirectoryAccessor.GetFilesSpecifyExtension(f,Constants.Files.Extensions.WildCard,System.IO.SearchOption.TopDirectoryOnly);
							foreach(var wf in workFiles) {
								r.WorkFilePathList.Add(wf);
							}
							r = converter.CheckRequiredFileAndCreateIfDoesNotExist(r);
							if(r.Result == ConvertResult.NotRequiredFile) {
								continue;
							}
							r = converter.Convert(r);
						} catch(Exception e) {
							Log.ErrorLog.Write(e);
							r.Result = ConvertResult.Failure;
							continue;
						} finally {
							convertInfoList.Add(r);
						}
					}
				} finally {
					// The label is cleared even when the listing or the loop throws.
					updateDelegate(string.Empty);
				}
				// バックアップとフォルダ削除
				this.BackupOverWriteData(convertInfoList,nowTicks);
				// The order matters, because the deletion removes the very files the backup has
				// just copied.
				this.DeleteOverWriteData(convertInfoList);

				//キャンセルの場合取込済のファイルを消す
				if(this.IsCanceled == true) {
					// Outputs are deleted and overwritten records restored before the backup
					// folder is removed, since the restore reads from that folder.
					this.DeleteConvertedFile(convertInfoList);
					this.RestoreOverWriteDeletedFiles(convertInfoList,nowTicks);
					var backupFolder = "";

					//ConverterLogファイルの移行フォルダ名チェック
					var pathMoveFolder = "//ConverterLog//backup";
					// This folder choice must match the one in BackupOverWriteData and
					// RestoreOverWriteDeletedFiles, or a different destPath would be deleted.
					if(System.IO.Directory.Exists(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW)) {
						backupFolder = Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW + pathMoveFolder;
					} else if(System.IO.Directory.Exists("C:\\ExampleVendor\\DigiTachoUserSoft17")) {
						backupFolder = "C:\\ExampleVendor\\DigiTachoUserSoft17" + pathMoveFolder;
					} else {
						backupFolder = Constants.RootDirectory + pathMoveFolder;
					}

					var folderDateString = new DateTime(nowTicks).ToString(Constants.Files.BACKUP_FOLDER_DATETIME_FORMAT);

					var destPath = System.IO.Path.Combine(backupFolder,string.Format(Constants.Files.BACKUP_FOLDER_FORMAT,folderDateString));
					DirectoryAccessor.DeleteIfExists(destPath);

					// Every entry becomes Cancel, including entries that had converted
					// successfully before the cancel.
					this.SetCancellationToResult(convertInfoList);
				}

				return convertInfoList;
			} finally {
				Log.MethodEnd();
			}
		}
		/// <summary>
		/// 取込済のファイルを削除します。
		/// </summary>
		/// <param name="convertInfoList">取込情報リスト</param>
		private void DeleteConvertedFile(List<ConvertInfo> convertInfoList) {
			try {
				Log.MethodStart();
				// The query is lazy, so Count and foreach each re-run the filter over the list.
				var convertOkList = convertInfoList.Where((r) => r.Result == ConvertResult.Success);
				if(convertOkList.Count() > 0) {
					foreach(var convertInfo in convertOkList) {
						var dir = System.IO.Path.GetDirectoryName(convertInfo.DestFilePath);
						// The search pattern is the destination base name plus the WildCard
						// pattern, matched only in the destination folder.
						var searchName = System.IO.Path.GetFileNameWithoutExtension(convertInfo.DestFilePath) + Constants.Files.Extensions.WildCard;

						var files = System.IO.Directory.EnumerateFiles(dir,searchName);
						foreach(var file in files) {
							FileAccessor.DeleteIfExists(file);
						}
					}
				}
			} catch(Exception err) {
				Log.ErrorLog.Write(err);
			} finally {
				Log.MethodEnd();
			}
		}
		/// <summary>
		/// 取込時に上書きが発生したファイルをバックアップします。
		/// </summary>
		/// <param name="convertInfoList">取込情報リスト</param>
		/// <param name="nowTicks">タイムスタンプ</param>
		private void BackupOverWriteData(List<ConvertInfo> convertInfoList,long nowTicks) {
			try {
				Log.MethodStart();
				// Only successful results that flagged IsOverWrite are backed up.
				var convertOkList = convertInfoList.Where((r) => r.IsOverWrite && r.Result == ConvertResult.Success);
				if(convertOkList.Count() > 0) {
					var backupFolder = "";

					//ConverterLogファイルの移行フォルダ名チェック
					var pathMoveFolder = "//ConverterLog//backup";
					if(System.IO.Directory.Exists(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW)) {
						backupFolder = Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW + pathMoveFolder;
						System.IO.Directory.CreateDirectory(backupFolder);
					} else if(System.IO.Directory.Exists("C:\\ExampleVendor\\DigiTachoUserSoft17")) {
						backupFolder = "C:\\ExampleVendor\\DigiTachoUserSoft17" + pathMoveFolder;
						System.IO.Directory.CreateDirectory(backupFolder);
					} else {
						backupFolder = Constants.RootDirectory + pathMoveFolder;
						System.IO.Directory.CreateDirectory(backupFolder);
					}

					var folderDateString = new DateTime(nowTicks).ToString(Constants.Files.BACKUP_FOLDER_DATETIME_FORMAT);

					var destPath = System.IO.Path.Combine(backupFolder,string.Format(Constants.Files.BACKUP_FOLDER_FORMAT,folderDateString));
					DirectoryAccessor.ExistsCreateIfNeeded(destPath);

					foreach(var convertInfo in convertOkList) {
						// Each overwritten record gets a subfolder under the run folder, named by
						// GetLowestFolderName. All top-level files of DuplicateFilePath are copied
						// into it.
						var folderName = DirectoryAccessor.GetLowestFolderName(convertInfo.DuplicateFilePath);
						var pathMkDir = System.IO.Path.Combine(destPath,folderName);
						DirectoryAccessor.ExistsCreateIfNeeded(pathMkDir);

						var files = DirectoryAccessor.GetFilesSpecifyExtension(convertInfo.DuplicateFilePath,Constants.Files.Extensions.WildCard,System.IO.SearchOption.TopDirectoryOnly);
						foreach(var file in files) {
							var copyFileName = System.IO.Path.GetFileName(file);
							var destFileFullPath = System.IO.Path.Combine(pathMkDir,copyFileName);
							FileAccessor.Copy(file,destFileFullPath);
						}
					}
				}
			} catch(Exception err) {
				Log.ErrorLog.Write(err);
				// Without a complete backup the replaced records must not be deleted, so the run stops here.
				throw;
			} finally {
				Log.MethodEnd();
			}
		}
		/// <summary>
		/// 取込時に上書きされたファイルを削除します。
		/// </summary>
		/// <param name="convertInfoList">取込情報リスト</param>
		private void DeleteOverWriteData(List<ConvertInfo> convertInfoList) {
			try {
				Log.MethodStart();
				var convertOkList = convertInfoList.Where((r) => r.IsOverWrite && r.Result == ConvertResult.Success);
				if(convertOkList.Count() > 0) {
					foreach(var convertInfo in convertOkList) {
						var dir = System.IO.Path.GetDirectoryName(convertInfo.DuplicateFilePath);
						var searchName = System.IO.Path.GetFileNameWithoutExtension(convertInfo.DuplicateFilePath) + Constants.Files.Extensions.WildCard;

						var files = System.IO.Directory.EnumerateFiles(dir,searchName);
						foreach(var file in files) {
							FileAccessor.DeleteIfExists(file);
						}
					}
				}
			} catch(Exception err) {
				Log.ErrorLog.Write(err);
			} finally {
				Log.MethodEnd();
			}
		}
		/// <summary>
		/// 取込時に上書きされたファイルを入力フォルダに戻します。
		/// </summary>
		/// <param name="convertInfoList">取込情報リスト</param>
		private void RestoreOverWriteDeletedFiles(List<ConvertInfo> convertInfoList,long nowTicks) {
			try {
				Log.MethodStart();
				var convertOkList = convertInfoList.Where((r) => r.IsOverWrite && r.Result == ConvertResult.Success);
				if(convertOkList.Count() > 0) {
					var backupFolder = "";

					//ConverterLogファイルの移行フォルダ名チェック
					var pathMoveFolder = "//ConverterLog//backup";
					if(System.IO.Directory.Exists(Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW)) {
						backupFolder = Constants.DigiTachoUserSoft17.ROOT_DIRECTORY_NEW + pathMoveFolder;
						System.IO.Directory.CreateDirectory(backupFolder);
					} else if(System.IO.Directory.Exists("C:\\ExampleVendor\\DigiTachoUserSoft17")) {
						backupFolder = "C:\\ExampleVendor\\DigiTachoUserSoft17" + pathMoveFolder;
						System.IO.Directory.CreateDirectory(backupFolder);
					} else {
						backupFolder = Constants.RootDirectory + pathMoveFolder;
						System.IO.Directory.CreateDirectory(backupFolder);
					}

					var folderDateString = new DateTime(nowTicks).ToString(Constants.Files.BACKUP_FOLDER_DATETIME_FORMAT);

					var destPath = System.IO.Path.Combine(backupFolder,string.Format(Constants.Files.BACKUP_FOLDER_FORMAT,folderDateString));

					// Every file under the run's backup folder, at any depth, is mapped to
					// RecDataFolderFullPath, then the folder name GetLowestFolderName returns for
					// it, then its file name.
					var filePathList = System.IO.Directory.EnumerateFiles(destPath,"*.*",System.IO.SearchOption.AllDirectories);
					foreach(var file in filePathList) {
						var fileName = System.IO.Path.GetFileName(file);
						var fileDir = DirectoryAccessor.GetLowestFolderName(file);
						var destFilePath = System.IO.Path.Combine(ConfigData.Settings.Path.RecDataFolderFullPath,fileDir,fileName);
						// Files already present in the record folder are left as they are and not
						// overwritten.
						if(System.IO.File.Exists(destFilePath) == false) {
							System.IO.File.Copy(file,destFilePath);
						}
					}
				}
			} catch(Exception err) {
				Log.ErrorLog.Write(err);
				// The backup folder is kept when a file could not be copied back, so the run stops here.
				throw;
			} finally {
				Log.MethodEnd();
			}
		}
		/// <summary>
		/// 取込情報リストの結果をキャンセルに設定します。
		/// </summary>
		/// <param name="convertInfoList"></param>
		/// <returns></returns>
		private List<ConvertInfo> SetCancellationToResult(List<ConvertInfo> convertInfoList) {
			try {
				Log.MethodStart();
				foreach(var convertInfo in convertInfoList) {
					// Results are changed in place; the returned list is the same instance that
					// was passed in.
					convertInfo.Result = ConvertResult.Cancel;
				}
			} finally {
				Log.MethodEnd();
			}
			return convertInfoList;
		}
	}
}
