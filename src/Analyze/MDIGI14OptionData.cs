using System;
using System.Runtime.InteropServices;

namespace BackupDataConverter.Analyze
{
	/// <summary>
	/// オプションデータファイル（.aif）のデータ形式
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MDIGI14OptionData
	{
		/// <summary>
		/// 構造体サイズ（MARSHAL SIZE）
		/// </summary>
		public static readonly int MarshalSize = Marshal.SizeOf(typeof(MDIGI14OptionData));

		/// <summary>
		/// 運行番号
		/// </summary>
		public int DriveNo;

		/// <summary>
		/// 運転者コード
		/// </summary>
		public int DriverCode;

		/// <summary>
		/// DigiTacho型式コードＩＤ
		/// </summary>
		public int DigiTachoID;

		/// <summary>
		/// 車種コード（cp932、残りは0）
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] CarCode;

		/// <summary>
		/// 記録開始時刻（DateTime.Ticks）
		/// </summary>
		public long RecStartTimestamp;

		/// <summary>
		/// 記録終了時刻（DateTime.Ticks）
		/// </summary>
		public long RecStopTimestamp;

		/// <summary>
		/// 元ファイルの作成日時（DateTime.Ticks）
		/// </summary>
		public long CreationTime;

		/// <summary>
		/// 元ファイルの更新日時（DateTime.Ticks）
		/// </summary>
		public long LastWriteTime;
	}
}
