using System;
using System.Diagnostics;
using BackupDataConverter.Analyze;

namespace BackupDataConverter
{
    /// <summary>
    /// 共通処理
    /// </summary>
    public static class CommonLib
    {
        /// <summary>
        /// BCDの2桁を数値に変換する（0x59 → 59）
        /// </summary>
        public static int ReadBcd(byte value)
        {
            return ((value >> 4) * 10) + (value & 0x0F);
        }

        /// <summary>
        /// 数値をBCDの2桁に変換する（59 → 0x59）
        /// </summary>
        public static byte ConvertToBcd(byte value)
        {
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        /// <summary>
        /// skipFrames only counts frames above this method: 1 is its direct caller.
        /// </summary>
        public static SourceLocation GetSourceLocation(int skipFrames)
        {
            StackFrame frame = new StackFrame(skipFrames, true);
            Constants.ClassID classID;
            // A frame past the top of the stack has no method; it reads as Other.
            if (frame.GetMethod() == null || !Enum.TryParse(frame.GetMethod().ReflectedType.Name, out classID))
            {
                classID = Constants.ClassID.Other;
            }
            return new SourceLocation { ClassID = classID, FileLineNumber = frame.GetFileLineNumber() };
        }
    }
}
