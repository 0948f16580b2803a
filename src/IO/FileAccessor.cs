using System;
using System.IO;

namespace BackupDataConverter.IO {
	/// <summary>
	/// ファイル操作を行うクラスです。
	/// </summary>
	public static class FileAccessor {
		/// <summary>
		/// ファイルの作成日時を取得します。
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>作成日時</returns>
		public static DateTime GetCreationTime(string path) {
			try {
				Log.MethodStart();
				return File.GetCreationTime(path);
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// ファイルの更新日時を取得します。
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>更新日時</returns>
		public static DateTime GetLastWriteTime(string path) {
			try {
				Log.MethodStart();
				return File.GetLastWriteTime(path);
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// ファイルがあれば削除します。
		/// </summary>
		/// <param name="file">ファイルパス</param>
		public static void DeleteIfExists(string file) {
			try {
				Log.MethodStart();
				if(File.Exists(file)) {
					File.Delete(file);
				}
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// ファイルをコピーします。
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="dest">コピー先</param>
		public static void Copy(string src,string dest) {
			try {
				Log.MethodStart();
				File.Copy(src,dest,true);
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// コピー元の拡張子を付けた名前でファイルをコピーします。
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="destWithoutExtension">拡張子を除いたコピー先</param>
		public static void CopyFileUsingSourceExtension(string src,string destWithoutExtension) {
			try {
				Log.MethodStart();
				File.Copy(src,destWithoutExtension + Path.GetExtension(src),true);
			} finally {
				Log.MethodEnd();
			}
		}
	}
}
