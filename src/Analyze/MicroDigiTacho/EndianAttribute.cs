/*
 * Attaches one fixed Endian value to a field; the constructor sets it and Endian only reads it
 * back.
 */
using System;

namespace BackupDataConverter.Analyze.MicroDigiTacho
{
    /// <summary>
    /// フィールドのエンディアンを表す属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EndianAttribute : Attribute
    {
        public EndianAttribute(Endian endian)
        {
            this.Endian = endian;
        }

        public Endian Endian { get; private set; }
    }
}
