/*
 * Reads exactly MarshalSize bytes from the start of an option data file and turns them into an
 * MDIGI14OptionData structure through MarshalUtils. Any bytes after that are ignored. A shorter
 * file raises EndOfStreamException, which reaches the caller after the end of the method is
 * logged.
 */
using BackupDataConverter.Analyze;
using System;
using System.IO;

namespace BackupDataConverter.Convert {
	/// <summary>
	/// 解析④の作成したオプションデータファイルを読み込むクラスです。
	/// </summary>
	public class MDIGI14OptionDataReader {
		/// <summary>
		///  Digi14のオプションデータファイルを読み込みます。
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns>Digi14のオプションデータファイルを読み込んだデータ</returns>
		public MDIGI14OptionData Read(string path) {
			try {
				Log.MethodStart();
				MDIGI14OptionData ret;
				byte[] byteData = new byte[MDIGI14OptionData.MarshalSize];

				using(var fs = new FileStream(path,FileMode.Open,FileAccess.Read)) {
					// A short file is not option data.
					int readsize = fs.Read(byteData,0,MDIGI14OptionData.MarshalSize);
					if(readsize != MDIGI14OptionData.MarshalSize) {
						throw new EndOfStreamException(string.Format("Read size error: request byte count was {0}, but FileStream.Read() returns {1} bytes.",MDIGI14OptionData.MarshalSize,readsize));
					}
					ret = MarshalUtils.ByteArrayToStructure<MDIGI14OptionData>(byteData);
				}
				return ret;
			} finally {
				Log.MethodEnd();
			}
		}
	}
}
