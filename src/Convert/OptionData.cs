/*
 * Holds one record's option values and converts them to and from the fixed-layout
 * MDIGI14OptionData struct of an .aif file. One constructor takes parsed drive data and the source
 * file's times, with DriveNo set to UnsetCode. The other decodes a struct that has already been
 * read: the cp932 car code and the tick counts become a string and DateTimes. Write does the
 * reverse: it packs the values into the struct, marshals it into a byte array of MarshalSize and
 * writes that array as the whole file. Each method logs its start, and its end in a finally block.
 */
using BackupDataConverter.Analyze;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace BackupDataConverter.Convert {
	/// <summary>
	/// 取込先のファイル名とオプションデータファイル（.aif）の内容を保持するクラスです。
	/// </summary>
	public class OptionData {
		/// <summary>
		/// エンコード領域
		/// </summary>
		private static readonly Encoding cp932 = Encoding.GetEncoding(932);

		/// <summary>
		/// 元ファイルの作成日時
		/// </summary>
		private DateTime creationTime;

		/// <summary>
		/// 元ファイルの更新日時
		/// </summary>
		private DateTime lastWriteTime;

		/// <summary>
		/// 解析した運行データから作成します。
		/// </summary>
		/// <param name="parseData">解析データ</param>
		/// <param name="creationTime">元ファイルの作成日時</param>
		/// <param name="lastWriteTime">元ファイルの更新日時</param>
		public OptionData(DigiTachoParseData parseData,DateTime creationTime,DateTime lastWriteTime) {
			try {
				Log.MethodStart();
				// 07MDUの記録には運行番号がない
				this.DriveNo = Constants.UnsetCode;
				this.DriverCode = parseData.DriverCode;
				this.DigiTachoID = parseData.DigiTachoID;
				this.CarCode = parseData.CarCode;
				this.RecStartTimestamp = parseData.RecStartTimestamp;
				this.RecStopTimestamp = parseData.RecStopTimestamp;
				this.creationTime = creationTime;
				this.lastWriteTime = lastWriteTime;
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// オプションデータファイルの内容から作成します。
		/// </summary>
		/// <param name="data">オプションデータ</param>
		public OptionData(MDIGI14OptionData data) {
			try {
				Log.MethodStart();
				this.DriveNo = data.DriveNo;
				this.DriverCode = data.DriverCode;
				this.DigiTachoID = data.DigiTachoID;
				// The 20-byte field is zero-filled past the text, and Write pads the same way, so
				// trailing NULs are trimmed. For example, a 13-byte name comes back without its 7
				// zero bytes.
				this.CarCode = cp932.GetString(data.CarCode).TrimEnd('\0');
				// Ticks round-trip exactly with Write's .Ticks, but Kind is not stored, so every
				// value comes back Unspecified.
				this.RecStartTimestamp = new DateTime(data.RecStartTimestamp);
				this.RecStopTimestamp = new DateTime(data.RecStopTimestamp);
				this.creationTime = new DateTime(data.CreationTime);
				this.lastWriteTime = new DateTime(data.LastWriteTime);
			} finally {
				Log.MethodEnd();
			}
		}

		/// <summary>
		/// 運行番号
		/// </summary>
		public int DriveNo { get; private set; }

		/// <summary>
		/// 運転者コード
		/// </summary>
		public int DriverCode { get; private set; }

		/// <summary>
		/// DigiTacho型式コードＩＤ
		/// </summary>
		public int DigiTachoID { get; private set; }

		/// <summary>
		/// 車種コード
		/// </summary>
		public string CarCode { get; private set; }

		/// <summary>
		/// 記録開始時刻
		/// </summary>
		public DateTime RecStartTimestamp { get; private set; }

		/// <summary>
		/// 記録終了時刻
		/// </summary>
		public DateTime RecStopTimestamp { get; private set; }

		/// <summary>
		/// オプションデータファイルを書き込みます。
		/// </summary>
		/// <param name="path">ファイルパス</param>
		public void Write(string path) {
			try {
				Log.MethodStart(path);
				// A null CarCode throws here, before anything is written.
				var carCode = cp932.GetBytes(this.CarCode);
				// The field is marshalled at its fixed size: longer text is cut, shorter is zero-filled.
				Array.Resize(ref carCode,20);
				var data = new MDIGI14OptionData() {
					DriveNo = this.DriveNo,
					DriverCode = this.DriverCode,
					DigiTachoID = this.DigiTachoID,
					CarCode = carCode,
					RecStartTimestamp = this.RecStartTimestamp.Ticks,
					RecStopTimestamp = this.RecStopTimestamp.Ticks,
					CreationTime = this.creationTime.Ticks,
					LastWriteTime = this.lastWriteTime.Ticks,
				};
				// With Pack = 1 the struct has no padding, so the file is exactly MarshalSize
				// bytes.
				byte[] byteData = new byte[MDIGI14OptionData.MarshalSize];
				// Pinning keeps the array from moving while StructureToPtr writes through its
				// address. The handle is freed in finally, so a failed marshal does not leave it
				// pinned.
				GCHandle handle = GCHandle.Alloc(byteData,GCHandleType.Pinned);
				try {
					// false: the new buffer holds only zeros, so there are no old contents to
					// release.
					Marshal.StructureToPtr(data,handle.AddrOfPinnedObject(),false);
				} finally {
					handle.Free();
				}
				// Creates the file, or overwrites an existing one.
				File.WriteAllBytes(path,byteData);
			} finally {
				Log.MethodEnd();
			}
		}
	}
}
