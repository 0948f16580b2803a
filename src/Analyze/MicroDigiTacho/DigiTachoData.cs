/*
 * Maps fixed-size binary tachograph records onto structs whose explicit byte offsets mirror each
 * record, so a raw block of MarshalSize bytes can be overlaid onto one instance. Two 4-byte
 * records share one shape: a one-byte Kind, a one-byte Count and a 16-bit value at offset 2. Two
 * header records carry creation time, identity and distance words. Multi-byte fields carry the
 * Endian attribute set to big-endian, while single bytes need no tag. Each ToString renders the
 * fields for logging, in hex for the small records and with CTime passed through ToDateTime for
 * the headers.
 */
using System.Runtime.InteropServices;

namespace BackupDataConverter.Analyze.MicroDigiTacho
{
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct DigiEngineInfo
    {
        /// <summary>
        /// Marshal.SizeOf on an explicit layout returns the declared Size, 4 here, which gives the
        /// byte count of one record.
        /// </summary>
        public static readonly int MarshalSize = Marshal.SizeOf(typeof(DigiEngineInfo));

        /// <summary>1byte目にあたる情報を格納。</summary>
        [FieldOffset(0)]
        public byte Kind;

        /// <summary>2byte目にあたる情報を格納。</summary>
        [FieldOffset(1)]
        public byte Count;

        /// <summary>3byte目以降にあたる情報を格納。</summary>
        [FieldOffset(2)]
        [Endian(Endian.BigEndian)]
        public ushort Engine;

        public override string ToString()
        {
            return
                string.Format(
                    "<DigiEngineInfo Kind=0x{0:X}, Count=0x{1:X}, Engine=0x{2:X}", Kind, Count, Engine);
        }
    }

    /// <summary>
    /// Declared as 32 bytes although the mapped fields end at offset 24, so bytes 24 to 31 count
    /// toward MarshalSize but have no field.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct DigiSpeedHeader1Info
    {
        public static readonly int MarshalSize = Marshal.SizeOf(typeof(DigiSpeedHeader1Info));

        /// <summary>ドライバ情報データの開始 0x00 4byte</summary>
        [FieldOffset(0)]
        [Endian(Endian.BigEndian)]
        public uint DriveNo;

        /// <summary>0x04 4byte</summary>
        [FieldOffset(4)]
        [Endian(Endian.BigEndian)]
        public CTime CreateTime;

        /// <summary>0x08 4byte</summary>
        [FieldOffset(8)]
        [Endian(Endian.BigEndian)]
        public uint DriverCode;

        /// <summary>0x0C 4byte</summary>
        [FieldOffset(12)]
        [Endian(Endian.BigEndian)]
        public uint DigiTachoID;

        /// <summary>0x10 4byte</summary>
        [FieldOffset(16)]
        [Endian(Endian.BigEndian)]
        public uint SerialNo;

        /// <summary>0x14 4byte</summary>
        [FieldOffset(20)]
        [Endian(Endian.BigEndian)]
        public uint Distance;

        public override string ToString()
        {
            return
                string.Format(
                    @"<DigiSpeedHeader1Info DriveNo={0}, CreateTime={1}, DriverCode={2}, DigiTachoID={3}, SerialNo={4}, Distance={5}",
                    DriveNo, CreateTime.ToDateTime(), DriverCode, DigiTachoID, SerialNo, Distance);
        }
    }

    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct DigiSpeedInfo
    {
        public static readonly int MarshalSize = Marshal.SizeOf(typeof(DigiSpeedInfo));

        /// <summary>1byte目にあたる情報を格納。</summary>
        [FieldOffset(0)]
        public byte Kind;

        /// <summary>2byte目にあたる情報を格納。</summary>
        [FieldOffset(1)]
        public byte Count;

        /// <summary>3byte目以降にあたる情報を格納。</summary>
        [FieldOffset(2), Endian(Endian.BigEndian)]
        public ushort Speed;

        public override string ToString()
        {
            return string.Format("<DigiSpeedInfo Kind=0x{0:X}, Count=0x{1:X}, Speed=0x{2:X}", Kind, Count, Speed);
        }
    }

    /// <summary>
    /// Declared as 16 bytes while the fields end at offset 12, so the last four bytes count toward
    /// MarshalSize without being mapped.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct DigiSpeedHeader2Info
    {
        public static readonly int MarshalSize = Marshal.SizeOf(typeof(DigiSpeedHeader2Info));

        /// <summary>4byte</summary>
        [FieldOffset(0)]
        [Endian(Endian.BigEndian)]
        public uint Kind;

        /// <summary>0x04 4byte</summary>
        [FieldOffset(4)]
        [Endian(Endian.BigEndian)]
        public CTime CreateTime;

        /// <summary>0x08 4byte</summary>
        [FieldOffset(8)]
        [Endian(Endian.BigEndian)]
        public uint Distance;

        public override string ToString()
        {
            // CreateTime is converted with ToDateTime only for display; the stored field keeps its
            // raw form.
            return string.Format("<DigiSpeedHeader2Info Kind={0}, CreateTime={1}, Distance={2}", Kind,
                CreateTime.ToDateTime(), Distance);
        }
    }
}
