namespace BackupDataConverter.Convert {
	/// <summary>
	/// データ型の拡張メソッドです。
	/// </summary>
	public static class DataTypeHelper {
		/// <summary>
		/// 拡張子を取得します。
		/// </summary>
		/// <param name="type">取得するデータ型</param>
		/// <returns>データ型に適した拡張子</returns>
		public static string Extension(this DataType type) {
			// Indexed by the enum's numeric value, so this order must follow DataType; a value of
			// 3 or more throws IndexOutOfRangeException.
			string[] ext = new string[]{ Constants.Files.Extensions.Dtg,Constants.Files.Extensions.Sdd,"不明",};
			return ext[((int)type)];
		}

	}
}
