/*
 * Maps one fixed 172-byte index record onto managed fields under sequential, byte-packed layout.
 * The field sizes add up to exactly 172, so resizing or reordering any field shifts every field
 * after it. MarshalSize gives that byte count for slicing a buffer into records. The getters turn
 * raw bytes into values: a seven-byte date read through ReadBcd, and code page 932 text with
 * surrounding whitespace removed.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using static BackupDataConverter.CommonLib;

namespace BackupDataConverter.Analyze._07MDU
{
	/// <summary>
	/// 運行データ操作データ（KIZDTW）のインデックス格納情報
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 172)]
	public struct DtgOperationIndex
	{
		/// <summary>
		/// インデックスのデータサイズ
		/// </summary>
		public static readonly int MarshalSize = Marshal.SizeOf(typeof(DtgOperationIndex));

		/// <summary>
		/// パディングに使用するデータ
		/// </summary>
		private const byte PaddingValue = 0x20;

		/// <summary>
		/// エンコード領域
		/// </summary>
		private static readonly Encoding cp932 = Encoding.GetEncoding(932);

		/// <summary>
		/// 受信日
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public byte[] SaveDay;

		/// <summary>
		/// 受信社員
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
		public byte[] SaveMan;

		/// <summary>
		/// 記録日
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] RecordDay;

		/// <summary>
		/// 運行日
		/// </summary>
		public byte DriveDay;

		/// <summary>
		/// 乗務員
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
		public byte[] DriverName;

		/// <summary>
		/// 車両
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
		public byte[] CarNum;

		/// <summary>
		/// 運行表１
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] DriveRoute1;

		/// <summary>
		/// 運行表２
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] DriveRoute2;

		/// <summary>
		/// 運行表３
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] DriveRoute3;

		/// <summary>
		/// 運行表４
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] DriveRoute4;

		/// <summary>
		/// 運行表５
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] DriveRoute5;

		/// <summary>
		/// 受信日を変換する
		/// </summary>
		public DateTime GetSaveDay()
		{
			// The first two bytes hold the century and the year within it: ReadBcd results of 20
			// and 24 give 20 * 100 + 24 = 2024.
			int year = (ReadBcd(SaveDay[0]) * 100) + ReadBcd(SaveDay[1]);
			int month = ReadBcd(SaveDay[2]);
			int day = ReadBcd(SaveDay[3]);
			int hour = ReadBcd(SaveDay[4]);
			int minute = ReadBcd(SaveDay[5]);
			int second = ReadBcd(SaveDay[6]);
			// Nothing is caught here, so a month of 0, a day of 32 or a null SaveDay throws to the
			// caller.
			return new DateTime(year, month, day, hour, minute, second);
		}

		/// <summary>
		/// 受信社員の文字列を取得する
		/// </summary>
		public string GetSaveManText()
		{
			try
			{
				// Trim strips space padding but not NUL characters; a null array makes GetString
				// throw ArgumentNullException, an ArgumentException, so the result is an empty
				// string.
				return cp932.GetString(SaveMan).Trim();
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 運転者名の文字列を取得する
		/// </summary>
		public string GetDriverNameText()
		{
			try
			{
				return cp932.GetString(DriverName).Trim();
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 車両の文字列を取得する
		/// </summary>
		public string GetCarNumText()
		{
			try
			{
				// All 30 bytes are decoded, so NUL filler stays inside the returned text.
				return cp932.GetString(CarNum).Trim();
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 運行表１の文字列を取得する
		/// </summary>
		public string GetDriveRoute1Text()
		{
			try
			{
				// Only the first of the five route fields has a text getter; the other four stay
				// raw bytes.
				return cp932.GetString(DriveRoute1).Trim();
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}
	}
}
