using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace BackupDataConverter.IO {
	/// <summary>
	/// フォルダ操作を行うクラスです。
	/// </summary>
	public static class DirectoryAccessor {
		/// <summary>
		/// フォルダ配下のファイルをサブフォルダも含めて取得します。
		/// キャンセルされた場合はそれまでに見つけたファイルを返します。
		/// </summary>
		/// <param name="path">検索するフォルダのパス</param>
		/// <param name="update">検索中のフォルダの通知</param>
		/// <param name="token">キャンセルトークン</param>
		/// <returns>ファイルパスのリスト</returns>
		public static List<string> CancelableGetFiles(string path,Action<string> update,CancellationToken token) {
			try {
				Log.MethodStart();
				var files = new List<string>();
				var folders = new Queue<string>();
				folders.Enqueue(path);
				// A folder's own files come before those of its subfolders.
				while(folders.Count > 0 && token.IsCancellationRequested == false) {
					var folder = folders.Dequeue();
					update(folder);
					files.AddRange(Directory.GetFiles(folder));
					foreach(var subFolder in Directory.GetDirectories(folder)) {
						folders.Enqueue(subFolder);
					}
				}
				return files;
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// 指定ファイルと同じ名前（拡張子を除く）で、指定した拡張子のファイルを取得します。
		/// </summary>
		/// <param name="filePath">基準となるファイルのパス</param>
		/// <param name="extension">拡張子（".*"は全て）</param>
		/// <param name="option">検索オプション</param>
		/// <returns>ファイルパスのリスト</returns>
		public static List<string> GetFilesSpecifyExtension(string filePath,string extension,SearchOption option) {
			try {
				Log.MethodStart();
				var name = Path.GetFileNameWithoutExtension(filePath);
				// The pattern alone would also take "x.y.dtg" for "x", so the name is compared too.
				return Directory.GetFiles(Path.GetDirectoryName(filePath),name + extension,option)
					.Where(f => Path.GetFileNameWithoutExtension(f) == name).ToList();
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// ファイルを格納しているフォルダの名前を取得します。
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>フォルダ名</returns>
		public static string GetLowestFolderName(string path) {
			try {
				Log.MethodStart();
				return Path.GetFileName(Path.GetDirectoryName(path));
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// フォルダがなければ作成します。
		/// </summary>
		/// <param name="dir">フォルダパス</param>
		public static void ExistsCreateIfNeeded(string dir) {
			try {
				Log.MethodStart();
				if(Directory.Exists(dir) == false) {
					Directory.CreateDirectory(dir);
				}
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// フォルダがあれば中身ごと削除します。
		/// </summary>
		/// <param name="dir">フォルダパス</param>
		public static void DeleteIfExists(string dir) {
			try {
				Log.MethodStart();
				if(Directory.Exists(dir)) {
					Directory.Delete(dir,true);
				}
			} finally {
				Log.MethodEnd();
			}
		}
	}
}
