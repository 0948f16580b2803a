/*
 * Holds one sample of speed, engine state and cumulative distance.
 */
namespace BackupDataConverter.Analyze
{
    public class MeasurementData
    {
        /// <summary>
        /// 速度
        /// </summary>
        public ushort Speed { get; set; }

        /// <summary>
        /// エンジン状態
        /// </summary>
        public ushort Engine { get; set; }

        /// <summary>
        /// 記録された累計移動距離
        /// </summary>
        public uint Distance { get; set; }

        /// <summary>
        /// Each new sample starts as unrecorded: speed takes the Constants.UnrecordedSpeed marker,
        /// and engine and distance start at zero.
        /// </summary>
        public MeasurementData()
        {
            Speed = Constants.UnrecordedSpeed;
            Engine = 0;
            Distance = 0;
        }
    }
}
