/*
 * Maps a fixed 78-byte operation header onto managed fields; the field sizes sum to exactly 78
 * under sequential, byte-packed layout, so resizing any array moves every later field. Each
 * timestamp holds five bytes for two-digit year through minute, handled by ReadBcd and
 * ConvertToBcd, plus one byte counting half-seconds, and each Get/Set pair converts that form to
 * and from DateTime. Code fields are decoded through atoi_kai or int.TryParse, and text through
 * code page 932. The getters return DateTime.MinValue, -1 or an empty string on failure; the
 * setters throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using static BackupDataConverter.CommonLib;

namespace BackupDataConverter.Analyze._07MDU
{
	/// <summary>
	/// 運行データ操作データ（KIZDTW）のデータ形式
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 78)]
	public struct OperationHeader
	{
		/// <summary>
		/// 構造体サイズ（MARSHAL SIZE）
		/// </summary>
		public static readonly int MarshalSize = Marshal.SizeOf(typeof(OperationHeader));

		/// <summary>
		/// エンコード領域
		/// </summary>
		private static readonly Encoding cp932 = Encoding.GetEncoding(932);

		/// <summary>
		/// オペレーションモードコード
		/// </summary>
		public byte DriveCode;

		/// <summary>
		/// 登録作成コード
		/// </summary>
		public byte CreateCode;

		/// <summary>
		/// 記録開始時刻
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] RecStartTimestamp;

		/// <summary>
		/// 記録終了時刻
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] RecEndTimestamp;

		/// <summary>
		/// 車種コード
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] CarCode;

		/// <summary>
		/// DigiTacho型式コードＩＤ
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] DigiTachoID;

		/// <summary>
		/// 運転者コード
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] DriverCode;

		/// <summary>
		/// 複数員乗務コード
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] AssistantCode;

		/// <summary>
		/// 地区コード１
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] AreaCode1;

		/// <summary>
		/// 地区コード２
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] AreaCode2;

		/// <summary>
		/// 地区コード３
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] AreaCode3;

		/// <summary>
		/// 地区コード４
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] AreaCode4;

		/// <summary>
		/// 地区コード５
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] AreaCode5;

		/// <summary>
		/// 記録開始時刻を、アプリケーションで扱いやすいように取り出すメソッド
		/// </summary>
		/// <returns>記録開始時刻</returns>
		public DateTime GetRecStartTimestamp()
		{
			try
			{
				// Only two year digits are stored, so the century is fixed at 2000: a year written
				// as 1999 reads back as 2099.
				int year = ReadBcd(RecStartTimestamp[0]) + 2000;
				int month = ReadBcd(RecStartTimestamp[1]);
				int day = ReadBcd(RecStartTimestamp[2]);
				int hour = ReadBcd(RecStartTimestamp[3]);
				int minute = ReadBcd(RecStartTimestamp[4]);
				// The sixth byte is a plain half-second count, not read through ReadBcd: 45 gives
				// 22 s 500 ms, and 120 or more gives second 60+, which DateTime rejects.
				int second = RecStartTimestamp[5] / 2;
				int millisecond = (RecStartTimestamp[5] % 2) * 500;
				return new DateTime(year, month, day, hour, minute, second, millisecond);
			}
			catch
			{
				// A null or short array or an impossible date ends here, so no exception escapes.
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// 記録開始時刻を、このデータ形式にセットするためのメソッド
		/// </summary>
		/// <param name="timestamp">日時情報</param>
		public void SetRecStartTimestamp(DateTime timestamp)
		{
			// The six-byte array must already exist; struct copies share the same array, so
			// writing through one copy changes what the others read.
			RecStartTimestamp[0] = ConvertToBcd((byte)(timestamp.Year % 100));
			RecStartTimestamp[1] = ConvertToBcd((byte)timestamp.Month);
			RecStartTimestamp[2] = ConvertToBcd((byte)timestamp.Day);
			RecStartTimestamp[3] = ConvertToBcd((byte)timestamp.Hour);
			RecStartTimestamp[4] = ConvertToBcd((byte)timestamp.Minute);
			// Milliseconds are cut to whole halves: 22.499 s stores 44 and 22.5 s stores 45.
			RecStartTimestamp[5] = (byte)((timestamp.Second * 2) + (timestamp.Millisecond / 500));
		}

		/// <summary>
		/// 記録終了時刻を、アプリケーションで扱いやすいように取り出すメソッド
		/// </summary>
		/// <returns>記録終了時刻</returns>
		public DateTime GetRecEndTimestamp()
		{
			try
			{
				int year = ReadBcd(RecEndTimestamp[0]) + 2000;
				int month = ReadBcd(RecEndTimestamp[1]);
				int day = ReadBcd(RecEndTimestamp[2]);
				int hour = ReadBcd(RecEndTimestamp[3]);
				int minute = ReadBcd(RecEndTimestamp[4]);
				int second = RecEndTimestamp[5] / 2;
				int millisecond = (RecEndTimestamp[5] % 2) * 500;
				return new DateTime(year, month, day, hour, minute, second, millisecond);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// 記録終了時刻を、このデータ形式にセットするためのメソッド
		/// </summary>
		public void SetRecEndTimestamp(DateTime timestamp)
		{
			RecEndTimestamp[0] = ConvertToBcd((byte)(timestamp.Year % 100));
			RecEndTimestamp[1] = ConvertToBcd((byte)timestamp.Month);
			RecEndTimestamp[2] = ConvertToBcd((byte)timestamp.Day);
			RecEndTimestamp[3] = ConvertToBcd((byte)timestamp.Hour);
			RecEndTimestamp[4] = ConvertToBcd((byte)timestamp.Minute);
			RecEndTimestamp[5] = (byte)((timestamp.Second * 2) + (timestamp.Millisecond / 500));
		}

		/// <summary>
		/// 車種コードの文字列を取得する
		/// </summary>
		public string GetCarCodeText()
		{
			try
			{
				// NULs are removed anywhere in the text before trimming, so SetCarCode's zero fill
				// reads back as nothing.
				return cp932.GetString(CarCode).Replace("\0", string.Empty).Trim();
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// 車種コードをセットする
		/// </summary>
		public void SetCarCode(byte[] value)
		{
			// A new zero-filled array replaces the old one, so shorter input leaves trailing zeros
			// and input longer than 20 bytes is cut.
			CarCode = new byte[20];
			for (int i = 0; i < CarCode.Length; i++)
			{
				// A null value throws here, uncaught.
				if (value.Length <= i)
				{
					break;
				}
				CarCode[i] = value[i];
			}
		}

		/// <summary>
		/// DigiTacho型式コードＩＤを取得する
		/// </summary>
		public int GetDigiTachoID()
		{
			try
			{
				int r = 0;
				// TryParse accepts surrounding whitespace but not NULs or letters: "00000123"
				// gives 123, while an empty or mixed field gives -1.
				if (!int.TryParse(cp932.GetString(DigiTachoID), out r)) { r = -1; }
				return r;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 運転者コードを取得する
		/// </summary>
		public int GetDriverCode()
		{
			try
			{
				// atoi_kai does not throw on a non-null array, so -1 here comes from a null field.
				return atoi_kai(DriverCode);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 複数員乗務コードを取得する
		/// </summary>
		public int GetAssistantCode()
		{
			try
			{
				return atoi_kai(AssistantCode);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 地区コード１を取得する
		/// </summary>
		public int GetAreaCode1()
		{
			try
			{
				// Area fields are four bytes, so results range from 0 to 15 * 1111 = 16665.
				return atoi_kai(AreaCode1);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 地区コード２を取得する
		/// </summary>
		public int GetAreaCode2()
		{
			try
			{
				return atoi_kai(AreaCode2);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 地区コード３を取得する
		/// </summary>
		public int GetAreaCode3()
		{
			try
			{
				return atoi_kai(AreaCode3);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 地区コード４を取得する
		/// </summary>
		public int GetAreaCode4()
		{
			try
			{
				return atoi_kai(AreaCode4);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 地区コード５を取得する
		/// </summary>
		public int GetAreaCode5()
		{
			try
			{
				return atoi_kai(AreaCode5);                  /* アスキー文字列以外を含むことあり */
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// アスキー文字列以外も読み込めるatoi
		/// </summary>
		private int atoi_kai(byte[] datap)
		{
			int i;
			int rc;

			rc = 0;

			// An empty array returns 0; at eight bytes the largest result is 15 * 11111111 =
			// 166666665, which fits in an int.
			for (i = 0; i < datap.Length; ++i)
			{
				// Only the low four bits of each byte count: '0' to '9' give 0 to 9, a space gives
				// 0, ':' gives 10; "0123" runs 0, 1, 12, 123.
				rc = (rc * 10) + (datap[i] & 0x0f);
			}

			return rc;
		}
	}
}
