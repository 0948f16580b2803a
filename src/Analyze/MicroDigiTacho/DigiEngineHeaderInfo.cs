/*
 * Describes a fixed 32-byte header whose fields sit at explicit offsets and are tagged big-endian,
 * and formats it for display with the creation time converted to a DateTime.
 */
using System.Runtime.InteropServices;

namespace BackupDataConverter.Analyze.MicroDigiTacho
{
    /// <summary>
    /// The fields cover bytes 0 to 23, and Size pads the struct to 32 bytes, so bytes 24 to 31
    /// carry no field.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct DigiEngineHeaderInfo
    {
        [FieldOffset(0), Endian(Endian.BigEndian)]
        public uint DriveNo;

        // 作成日時
        [FieldOffset(4), Endian(Endian.BigEndian)]
        public CTime CreateTime;

        [FieldOffset(8), Endian(Endian.BigEndian)]
        public uint DriverCode;

        [FieldOffset(12), Endian(Endian.BigEndian)]
        public uint DigiTachoID;

        [FieldOffset(16), Endian(Endian.BigEndian)]
        public uint SerialNo;

        [FieldOffset(20), Endian(Endian.BigEndian)]
        public uint Distance;

        public override string ToString()
        {
            return string.Format("<DigiSpeedHeaderInfo DriveNo={0}, CreateTime={1}, DriverCode={2}, DigiTachoID={3}, SerialNo={4}, Distance={5}",
                DriveNo, CreateTime.ToDateTime(), DriverCode, DigiTachoID, SerialNo, Distance);
        }

        /// <summary>
        /// Evaluates to 32 from the declared Size and is computed once, when the type is
        /// initialized.
        /// </summary>
        public static readonly int MarshalSize = Marshal.SizeOf(typeof(DigiEngineHeaderInfo));
    }
}
