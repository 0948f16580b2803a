/*
 * Chooses the converter for a data type: DTG and SDD each get a new converter instance, and any
 * other value, Unknown included, raises ArgumentException.
 */
using System;
using BackupDataConverter.Convert;

namespace BackupDataConverter.Convert
{
    public class ConverterFactory
    {
        /// <summary>
        /// データタイプに対応した変換クラスを返す
        /// </summary>
        /// <param name="type">データタイプ</param>
        /// <returns>変換クラスのInstance</returns>
        public static BaseConverter CreateInstance(DataType type)
        {
            try
            {
                Log.MethodStart();

                switch (type)
                {
                    case DataType.DTG:
                        return new DTGConverter();
                    case DataType.SDD:
                        return new SDDConverter();
                    default:
                        // Reached for DataType.Unknown, which ConvertInfo assigns to any extension
                        // other than .dtg or .sdd.
                        throw new ArgumentException();
                }
            }
            finally
            {
                Log.MethodEnd();
            }
        }
    }
}
