/*
 * Rebuilds a half-second time series of speed, cumulative distance and engine revolution from a
 * pair of binary record files that share one base path, and derives an operation summary from it.
 * GetMeasurementData resets the parse state and expands the .dtg stream into a
 * MeasurementDataInfo. That stream holds fixed headers followed by 128-byte blocks of date
 * markers, run-length groups and speed bytes. The .rtg stream is then expanded and writes engine
 * values into that same object. A marker split across a block boundary passes to the next block
 * through a per-stream carry buffer, and the current day slot and half-second index also persist
 * in fields between blocks. The header data and total distance kept from the .dtg pass feed
 * CreateDigiTachoParseData, so it must run after a successful GetMeasurementData on the same
 * instance.
 */
using System;
using BackupDataConverter.Analyze._07MDU;
using System.Diagnostics;
using System.IO;

namespace BackupDataConverter.Analyze
{
    /// <summary>
    /// All parse state lives in instance fields, so one instance expands one file pair at a time
    /// and calls on the same instance must not overlap.
    /// </summary>
    public class Analyze07Mdu
    {
        /// <summary>
        /// Number of day slots in each day table; samples are addressed as slot ×
        /// HalfSecCountPerDay + half-second of day, so the data list is walked over 10 × 172800 =
        /// 1,728,000 entries.
        /// </summary>
        private const int MaxRecordDays    = 10;
        /// <summary>
        /// Bytes requested per Read from either stream; the final read may return fewer, and only
        /// the returned count is parsed.
        /// </summary>
        private const int BlockSize        = 128;
        /// <summary>
        /// Room for the unparsed tail of a block: at most 7 bytes of a date marker or 2 bytes of a
        /// run, placed ahead of the next block in a buffer of BlockSize + CarrySize bytes.
        /// </summary>
        private const int CarrySize        = 30;
        private const int HalfSecCountPerDay = 172800;//60sec/min * 60min/h * 24h * 2/s

        /// <summary>
        /// Bundles what the .dtg pass keeps for the summary: the decoded operation index, the
        /// record header and the final cumulative distance.
        /// </summary>
        private class OperationInfo
        {
            private DtgOperationIndex operationIndex;
            private OperationHeader  header;
            private uint recStopDistance;

            public DtgOperationIndex OperationIndex
            {
                get { return this.operationIndex; }
                set { this.operationIndex = value; }
            }

            public OperationHeader Header
            {
                get { return this.header; }
                set { this.header = value; }
            }
            /// <summary>
            /// Running distance total after the last entry of the data list, as summed from
            /// calcDistance.
            /// </summary>
            public uint RecStopDistance
            {
                get { return this.recStopDistance; }
                set { this.recStopDistance = value; }
            }
        }

        /// <summary>データテーブル　日付</summary>
        private DateTime[] digiDayTable = new DateTime[MaxRecordDays];
        /// <summary>キャリーエリア</summary>
        private byte[] digiCarryData = new byte[CarrySize];
        /// <summary>キャリーされているデータ数</summary>
        private int digiCarryCount = 0;
        /// <summary>現在のデータが書き込まれるべき日付位置</summary>
        private int digiCurrentDayIndex = 0;
        /// <summary>現在のデータが書き込まれるべきデータ位置</summary>
        private int digiCurrentDataIndex = 0;
        /// <summary>速度データからの走行距離計算に使用する、速度データ及び時刻データを単位ｍに変換し直したときの端数</summary>
        private int putiDistance = 0;

        /// <summary>データテーブル　日付</summary>
        private DateTime[] revoDayTable = new DateTime[MaxRecordDays];
        /// <summary>キャリーエリア</summary>
        private byte[] revoCarryData = new byte[CarrySize];
        /// <summary>キャリーされているデータ数</summary>
        private int revoCarryCount = 0;
        /// <summary>現在のデータが書き込まれるべき日付位置</summary>
        private int revoCurrentDayIndex = 0;
        /// <summary>現在のデータが書き込まれるべきデータ位置</summary>
        private int revoCurrentDataIndex = 0;

        /// <summary>パース処理のカレントデータにおける西暦(yyyy)変数</summary>
        private int currentYear = 0;
        /// <summary>パース処理のカレントデータにおける月(MM)変数</summary>
        private int currentMonth = 0;
        /// <summary>パース処理のカレントデータにおける日(dd)変数</summary>
        private int currentDay = 0;
        /// <summary>パース処理のカレントデータにおける時(hh)変数</summary>
        private int currentHour = 0;
        /// <summary>パース処理のカレントデータにおける分(mm)変数</summary>
        private int currentMinute = 0;
        /// <summary>パース処理のカレントデータにおける0.5秒単位の変数</summary>
        private int currentHalfSec = 0;

        /// <summary>運行データファイルヘッダー</summary>
        private OperationInfo operationInfo = new OperationInfo();

        /// <summary>
        /// .dtgファイル及び参照する.rtgファイルより計測データを取得する<br/>
        /// ※.dtg及び.rtgファイルは同じファイル名で同じディレクトリに置いてあること
        /// </summary>
        /// <param name="pathNoExtension">
        /// .dtgファイル及び参照する.rtgファイルのパス<br/>
        /// ※.dtg、.rtgファイルを含めないパスを指定
        /// </param>
        /// <param name="startTime">トリミング開始時間</param>
        /// <param name="endTime">トリミング終了時間</param>
        /// <returns></returns>
        public ReturnValue<MeasurementDataInfo> GetMeasurementData(string pathNoExtension, DateTime startTime, DateTime endTime)
        {
            try
            {
                Log.MethodStart(pathNoExtension, startTime, endTime);

                // Clears carry counts, day and data positions, the distance remainder and both day
                // tables, so nothing left from an earlier file pair leaks into this parse.
                this.InitExpandData();

                ReturnValue<MeasurementDataInfo> ret = null;

                //デジタコのデータを作成
                string dtgPath = pathNoExtension + Constants.Files.Extensions.Dtg;
                // The .dtg is expanded first because it creates the MeasurementDataInfo that the
                // .rtg pass fills; FileMode.Open throws when the file is absent, and such
                // exceptions propagate after the finally block logs the end.
                using (Stream dtg = new FileStream(dtgPath, FileMode.Open, FileAccess.Read))
                {
                    //固定長データを読み込む
                    ret = this.ExpandDigitachoData(dtg, startTime, endTime);
                    // A .dtg failure returns before the .rtg file is opened.
                    if (ret.ReturnCode != ErrorCode.None)
                    {
                        return ret;
                    }
                }

                string rtgPath = pathNoExtension + Constants.Files.Extensions.Rtg;
                using (Stream rtg = new FileStream(rtgPath, FileMode.Open, FileAccess.Read))
                {
                    // Writes Engine values into the object returned above; on success ret still
                    // carries that object, now holding both speed and engine data.
                    var ret2 = this.ExpandRevotachoData(ret.Value, rtg, startTime, endTime);
                    if (ret2.ReturnCode != ErrorCode.None)
                    {
                        // On an .rtg failure the partly filled data is dropped and only the error
                        // code is returned, with a null value.
                        return ret2.Wrap<MeasurementDataInfo>(ret2.ReturnCode, null);
                    }
                }

                // Holds the speed, distance and engine series; the operation summary stays in
                // operationInfo for CreateDigiTachoParseData.
                return ret;
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 計測データの各要素からIDigiTachoParseDataのインスタンスを作成します
        /// </summary>
        /// <param name="measurementDataInfo"></param>
        /// <returns></returns>
        public DigiTachoParseData CreateDigiTachoParseData(MeasurementDataInfo measurementDataInfo)
        {
            // Uses the offline type; every summary field comes from operationInfo and the data
            // produced by the last successful GetMeasurementData on this instance.
            return this.createDigiTachoParseData(DigiTachoType.Offline07Mdu, measurementDataInfo);
        }

        /// <summary>
        /// 計測データの各要素からIDigiTachoParseDataのインスタンスを作成します
        /// </summary>
        /// <param name="measurementDataInfo"></param>
        /// <returns></returns>
        private DigiTachoParseData createDigiTachoParseData(DigiTachoType type, MeasurementDataInfo measurementDataInfo)
        {
            try
            {
                Log.MethodStart(type, measurementDataInfo);

                DigiTachoParseData parseData = new DigiTachoParseData();

                parseData.DigiTachoType = type;

                // Names and read details come from the operation index, while codes and timestamps
                // come from the record header.
                parseData.ReadAdmin = this.operationInfo.OperationIndex.GetSaveManText();
                parseData.ReadTimestamp = this.operationInfo.OperationIndex.GetSaveDay();
                parseData.DriverCode = this.operationInfo.Header.GetDriverCode();
                parseData.DriverName = this.operationInfo.OperationIndex.GetDriverNameText();
                parseData.AssistantCode = this.operationInfo.Header.GetAssistantCode();
                parseData.CarCode = this.operationInfo.Header.GetCarCodeText();
                parseData.CarName = this.operationInfo.OperationIndex.GetCarNumText();
                parseData.DigiTachoID = this.operationInfo.Header.GetDigiTachoID();
                parseData.RecStartTimestamp = this.operationInfo.Header.GetRecStartTimestamp();
                parseData.RecStopTimestamp = this.operationInfo.Header.GetRecEndTimestamp();
                // The extra 500 ms counts the final half-second sample, e.g. start 10:00:00.0 and
                // end 10:00:01.5 give a span of 2 s; an end before the start yields a zero span
                // instead of a negative one.
                if (parseData.RecStartTimestamp <= parseData.RecStopTimestamp)
                {
                    parseData.RecTimeSpan = parseData.RecStopTimestamp.AddMilliseconds(500) - parseData.RecStartTimestamp;
                }
                else
                {
                    parseData.RecTimeSpan = default(TimeSpan);
                }

                // Counts calendar days inclusively regardless of clock time: start and end on the
                // same date give 1, an end on the next date gives 2.
                int days = (int)(parseData.RecStopTimestamp.Date - parseData.RecStartTimestamp.Date).TotalDays + 1;
                parseData.DriveDaySpan = new TimeSpan(days, 0, 0, 0);

                // The start distance is fixed at zero, so the drive distance equals the cumulative
                // distance stored by the .dtg pass.
                parseData.RecStartDistance = 0;
                parseData.RecStopDistance = (int)this.operationInfo.RecStopDistance;
                parseData.DriveDistance = parseData.RecStopDistance - parseData.RecStartDistance;

                // Drive time and maximum speed are taken only from entries inside the header's
                // record start and end times.
                parseData.DriveTimeSpan = DigiTachoUtils.GetDriveTimeSpan(measurementDataInfo, parseData.RecStartTimestamp, parseData.RecStopTimestamp);

                parseData.MaxSpeed = DigiTachoUtils.GetMaxSpeed(measurementDataInfo, parseData.RecStartTimestamp, parseData.RecStopTimestamp).Speed;

                DigiTachoUtils.SetMaxDriveTimeSpan(parseData, measurementDataInfo);

                // Only the first area gets a name; areas 2 to 5 get codes alone.
                parseData.AreaCode1 = this.operationInfo.Header.GetAreaCode1();
                parseData.AreaName1 = this.operationInfo.OperationIndex.GetDriveRoute1Text();
                parseData.AreaCode2 = this.operationInfo.Header.GetAreaCode2();
                parseData.AreaCode3 = this.operationInfo.Header.GetAreaCode3();
                parseData.AreaCode4 = this.operationInfo.Header.GetAreaCode4();
                parseData.AreaCode5 = this.operationInfo.Header.GetAreaCode5();

                if (type == DigiTachoType.Online07Mdu)
                {
                    parseData.DriverName = this.operationInfo.OperationIndex.GetDriverNameText();
                    parseData.CarName = this.operationInfo.OperationIndex.GetCarNumText();
                    parseData.AreaName1 = this.operationInfo.OperationIndex.GetDriveRoute1Text();
                }
                // Set to 0 only when the header's drive code is 250, otherwise 1.
                parseData.Mimamori = (this.operationInfo.Header.DriveCode == 250) ? 0 : 1;

                return parseData;
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// 展開に必要なデータを初期化
        /// </summary>
        private void InitExpandData()
        {
            // Only the counts are reset; old bytes left in the carry arrays are never read because
            // copies are bounded by the count. The current year, month and day fields are not
            // reset here; the next date marker sets them.
            this.digiCarryCount = 0;
            this.digiCurrentDayIndex = 0;
            this.digiCurrentDataIndex = 0;
            this.putiDistance = 0;
            for (int i = 0; i < MaxRecordDays; i++)
            {
                // MinValue marks an unused slot; the scan after parsing stops at the first such
                // slot.
                this.digiDayTable[i] = DateTime.MinValue;
            }

            this.revoCarryCount = 0;
            this.revoCurrentDayIndex = 0;
            this.revoCurrentDataIndex = 0;
            for (int i = 0; i < MaxRecordDays; i++)
            {
                this.revoDayTable[i] = DateTime.MinValue;
            }
        }

        /// <summary>
        /// .dtg(デジタコ)データを展開します
        /// </summary>
        /// <param name="digiStream">ストリーム</param>
        /// <param name="startTime">運転開始日時</param>
        /// <param name="endTime">運転終了日時</param>
        /// <returns></returns>
        private ReturnValue<MeasurementDataInfo> ExpandDigitachoData(Stream digiStream, DateTime startTime, DateTime endTime)
        {
            try
            {
                Log.MethodStart(digiStream, startTime, endTime);

                // Slot 0 is seeded with startTime, and the loop below then refills slot 0 onward
                // from the header's record start date.
                this.digiDayTable[this.digiCurrentDayIndex] = startTime;

                //計測データの作成
                digiStream.Seek(0, SeekOrigin.Begin);
                // The length is used only to count down the bytes left after the two headers.
                long fileSize = digiStream.Length;

                //運転者毎の記録用データ　head部を読み込み
                byte[] dtgOperationIndexBytes = new byte[DtgOperationIndex.MarshalSize];
                // A short read of the fixed-size index or header aborts with ReadFailure before
                // any data block is parsed.
                int readSize = digiStream.Read(dtgOperationIndexBytes, 0, DtgOperationIndex.MarshalSize);
                if (readSize != DtgOperationIndex.MarshalSize)
                {
                    string msg = string.Format("Read size error: request byte count was {0}, but FileStream.Read() returns {1} bytes.", DtgOperationIndex.MarshalSize, readSize);
                    Log.TraceLog.Write(msg, TraceEventType.Critical);
                    return ReturnValue.CreateDefault<MeasurementDataInfo>(ErrorCode.ReadFailure);
                }
                DtgOperationIndex operationIndex = MarshalUtils.ByteArrayToStructure<DtgOperationIndex>(dtgOperationIndexBytes);

                // Dtgファイルの運行データ中記録データ部制御情報を読み込み
                byte[] operationHeaderBytes = new byte[OperationHeader.MarshalSize];
                readSize = digiStream.Read(operationHeaderBytes, 0, OperationHeader.MarshalSize);
                if (readSize != OperationHeader.MarshalSize)
                {
                    string msg = string.Format("Read size error: request byte count was {0}, but FileStream.Read() returns {1} bytes.", OperationHeader.MarshalSize, readSize);
                    Log.TraceLog.Write(msg, TraceEventType.Critical);
                    return ReturnValue.CreateDefault<MeasurementDataInfo>(ErrorCode.ReadFailure);
                }
                OperationHeader operationHeader = MarshalUtils.ByteArrayToStructure<OperationHeader>(operationHeaderBytes);

                DateTime recStart = operationHeader.GetRecStartTimestamp();
                DateTime recEnd = operationHeader.GetRecEndTimestamp();
                int startDayIndex = 0;
                // Timestamp bytes 3 and 4 are BCD hour and minute and byte 5 is a binary
                // half-second count; startDayIndex is always 0 because the day table begins at the
                // record start date.
                int startTimeIndex = calcIndex(CommonLib.ReadBcd(operationHeader.RecStartTimestamp[3]),
                                               CommonLib.ReadBcd(operationHeader.RecStartTimestamp[4]),
                                               operationHeader.RecStartTimestamp[5]);
                // Calendar days from the start date to the end date, e.g. 1 when recording ends
                // the day after it starts.
                int endDayIndex = (recEnd.Date - recStart.Date).Days;
                int endTimeIndex = calcIndex(CommonLib.ReadBcd(operationHeader.RecEndTimestamp[3]),
                                             CommonLib.ReadBcd(operationHeader.RecEndTimestamp[4]),
                                             operationHeader.RecEndTimestamp[5]);

                // Fills consecutive dates from the start date until the end date is written, at
                // most MaxRecordDays slots; later slots stay MinValue, so a marker with such a
                // date finds no slot unless a day rollover has filled it.
                for (int i = 0; i < MaxRecordDays; i++)
                {
                    this.digiDayTable[i] = recStart.Date.AddDays(i);
                    if (this.digiDayTable[i] == recEnd.Date)
                    {
                        break;
                    }
                }

                MeasurementDataInfo measurementDataInfo = new MeasurementDataInfo();
                measurementDataInfo.StartPreset = recStart.Date;
                // Flat index of the last recorded half-second, e.g. an end at 01:00:00.0 on the
                // day after the start gives 1 × 172800 + 7200 = 180000.
                measurementDataInfo.Position = (uint)(endDayIndex * HalfSecCountPerDay + endTimeIndex);
                measurementDataInfo.StartTime = recStart;
                measurementDataInfo.EndTime = recEnd;

                byte[] operationDataBlock = new byte[BlockSize];
                // Bytes left after the two headers; the loop stops when they are used up or Read
                // returns 0, and a tail still in the carry after the last block is not parsed.
                long currentOffset = fileSize - DtgOperationIndex.MarshalSize - OperationHeader.MarshalSize;

                while (0 < currentOffset)
                {
                    readSize = digiStream.Read(operationDataBlock, 0, BlockSize);
                    if (1 > readSize)
                    {
                        break;
                    }

                    // Each block is parsed with the carry, day slot and data index left by the
                    // previous block, so blocks must be fed strictly in file order.
                    ReturnValue<Void> ret = this.ExpandDigitachoData_StoreSpeedValues(measurementDataInfo, operationDataBlock, readSize, startDayIndex, startTimeIndex, endDayIndex, endTimeIndex);
                    if (ret.ReturnCode != ErrorCode.None)
                    {
                        return ret.WrapDefault<MeasurementDataInfo>(ErrorCode.ExpandFailure, 2);
                    }

                    currentOffset = currentOffset - readSize;
                }

                // 実際に書き込まれた"現在の年月日区間"の最後を現在の年月日として設定
                for (int i = 0; i < MaxRecordDays; i++)
                {
                    if (this.digiDayTable[i] == DateTime.MinValue)
                    {
                        break;

                    }
                    this.digiCurrentDayIndex = i;
                }

                this.digiCurrentDataIndex = HalfSecCountPerDay;

                // Flat bounds of the header's record window, used below to decide which unrecorded
                // entries count as stopped.
                int putiStartTimeIndex = startDayIndex * HalfSecCountPerDay + startTimeIndex;
                int putiEndTimeIndex = endDayIndex * HalfSecCountPerDay + endTimeIndex;
                uint distance = 0;
                // Walks every slot of all ten days, so DataList must hold at least 1,728,000
                // entries; every entry receives the running total, so entries after the last
                // sample repeat the final distance.
                for (int i = 0; i < (HalfSecCountPerDay * MaxRecordDays); i++)
                {

                    ushort speed = measurementDataInfo.DataList[i].Speed;
                    // Stored speeds are raw bytes × 10, so dividing by 10 gives back the raw byte
                    // for calcDistance.
                    if (speed != Constants.UnrecordedSpeed)
                    {
                        distance += this.calcDistance((byte)(speed / 10));
                    }
                    else
                    {
                        // Unrecorded entries inside the record window become speed 0, while those
                        // outside keep the unrecorded value; neither adds distance.
                        if ((putiStartTimeIndex <= i) && (i <= putiEndTimeIndex))
                        {
                            measurementDataInfo.DataList[i].Speed = 0;
                        }
                    }

                    measurementDataInfo.DataList[i].Distance = distance;
                }

                // Replaced only when parsing succeeds, so an early error return leaves the
                // previous summary data in place.
                this.operationInfo = new OperationInfo()
                {
                    OperationIndex = operationIndex,
                    Header = operationHeader,
                    RecStopDistance = distance,
                };

                return ReturnValue.Create<MeasurementDataInfo>(ErrorCode.None, measurementDataInfo);
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// Converts hour, minute and a half-second within the minute (0 to 119) into a half-second
        /// index within the day, e.g. 12:34 with half-second 3 gives (12 × 60 + 34) × 120 + 3 =
        /// 90483, and 23:59 with 119 gives 172799, the last index of a day.
        /// </summary>
        private static int calcIndex(int hour, int min, int halfSec)
        {
            return (((hour * 60) + min) * 60 * 2) + halfSec;
        }

        private uint calcDistance(byte speed)
        {
            // Adds speed × 1000 / 72 (integer division) to the remainder left by the previous
            // call, e.g. speed 72 gives 1000, which returns 1 with remainder 0.
            uint kmh1000 = (uint)((speed * 1000 / 72) + this.putiDistance);

            // Keeps the part below 1000 for the next call, e.g. speed 36 gives 500 and returns 0,
            // then a second 36 gives 500 + 500 = 1000 and returns 1; the result therefore depends
            // on call order, so samples must be fed in time order.
            this.putiDistance = (int)(kmh1000 % 1000);

            return kmh1000 / 1000;
        }

        private ReturnValue<Void> ExpandRevotachoData(MeasurementDataInfo measurementInfo, Stream revoStream, DateTime startTime, DateTime endTime)
        {
            try
            {
                Log.MethodStart(measurementInfo, revoStream, startTime, endTime);

                // Reads from the start regardless of the stream's current position.
                revoStream.Seek(0, SeekOrigin.Begin);
                long fileSize = revoStream.Length;

                // 運行データ中記録データ部制御情報を読み込み
                byte[] operationHeaderBytes = new byte[OperationHeader.MarshalSize];
                // The .rtg has only the record header before its data blocks, so no operation
                // index is read here.
                int readSize = revoStream.Read(operationHeaderBytes, 0, OperationHeader.MarshalSize);
                if (readSize != OperationHeader.MarshalSize)
                {
                    string msg = string.Format("Read size error: request byte count was {0}, but FileStream.Read() returns {1} bytes.", OperationHeader.MarshalSize, readSize);
                    Log.TraceLog.Write(msg, TraceEventType.Critical);
                    return ReturnValue.CreateDefault<Void>(ErrorCode.ReadFailure);
                }
                OperationHeader operationHeader = MarshalUtils.ByteArrayToStructure<OperationHeader>(operationHeaderBytes);

                // The window and day table are built from this file's own header in the same way
                // as for the .dtg, so engine samples are filtered by the .rtg's record times.
                DateTime recStart = operationHeader.GetRecStartTimestamp();
                DateTime recEnd = operationHeader.GetRecEndTimestamp();
                int startDayIndex = 0;
                int startTimeIndex = calcIndex(CommonLib.ReadBcd(operationHeader.RecStartTimestamp[3]),
                                               CommonLib.ReadBcd(operationHeader.RecStartTimestamp[4]),
                                               operationHeader.RecStartTimestamp[5]);
                int endDayIndex = (recEnd.Date - recStart.Date).Days;
                int endTimeIndex = calcIndex(CommonLib.ReadBcd(operationHeader.RecEndTimestamp[3]),
                                             CommonLib.ReadBcd(operationHeader.RecEndTimestamp[4]),
                                             operationHeader.RecEndTimestamp[5]);

                // Day slots that stay MinValue after this loop make markers with those dates
                // discard their data.
                for (int i = 0; i < MaxRecordDays; i++)
                {
                    this.revoDayTable[i] = recStart.Date.AddDays(i);
                    if (this.revoDayTable[i] == recEnd.Date)
                    {
                        break;
                    }
                }

                byte[] operationDataBlock = new byte[BlockSize];
                // Bytes left after the header; parsing ends when they are used up or Read returns
                // 0.
                long currentOffset = fileSize - OperationHeader.MarshalSize;

                while (0 < currentOffset)
                {
                    readSize = revoStream.Read(operationDataBlock, 0, BlockSize);
                    if (1 > readSize)
                    {
                        break;
                    }

                    // Engine values go into the same DataList entries as the speeds, addressed by
                    // the same flat index.
                    var ret = this.ExpandRevotachoData_StoreEngineRevolutionValues(measurementInfo, operationDataBlock, readSize, startDayIndex, startTimeIndex, endDayIndex, endTimeIndex);
                    if (ret.ReturnCode != ErrorCode.None)
                    {
                        return ret.WrapDefault<Void>(ErrorCode.ExpandFailure, 2);
                    }

                    currentOffset = currentOffset - readSize;
                }

                // 実際に書き込まれた"現在の年月日区間"の最後を現在の年月日として設定
                for (int i = 0; i < MaxRecordDays; i++)
                {
                    if (this.revoDayTable[i] == DateTime.MinValue)
                    {
                        break;

                    }
                    this.revoCurrentDayIndex = i;
                }

                this.revoCurrentDataIndex = HalfSecCountPerDay;
            }
            finally
            {
                Log.MethodEnd();
            }

            // Reached only when no error return happened inside the try block.
            return ReturnValue.CreateDefault<Void>(ErrorCode.None);
        }

        private ReturnValue<Void> ExpandDigitachoData_StoreSpeedValues(MeasurementDataInfo measurementDataInfo, byte[] operationDataBlock, int validDataCount
                                                                        , int startDayIndex, int startTimeIndex, int endDayIndex, int endTimeIndex)
        {
            // キャリーしていたデータがあるならくっつける
            byte[] buffer = new byte[BlockSize + CarrySize];
            // Puts the tail carried from the previous block ahead of this block so a marker split
            // across the boundary is parsed whole; the carry is consumed here and set again only
            // if this block ends inside a marker.
            int bufferLength = 0;
            if (0 < this.digiCarryCount)
            {
                Buffer.BlockCopy(this.digiCarryData, 0, buffer, 0, this.digiCarryCount);
                Buffer.BlockCopy(operationDataBlock, 0, buffer, this.digiCarryCount, validDataCount);
                bufferLength = this.digiCarryCount + validDataCount;
                this.digiCarryCount = 0;
            }
            else
            {
                Buffer.BlockCopy(operationDataBlock, 0, buffer, 0, validDataCount);
                bufferLength = validDataCount;
            }

            // 速度データをテーブルにセットするAction
            Action<byte> SpeedSet = (speed) =>
            {
                if (digiCurrentDayIndex < 0)
                {
                    return;
                }

                // その日の終了データを突破してしまったら次の日にする
                if (HalfSecCountPerDay <= digiCurrentDataIndex)
                {
                    // 記録可能な日数を超える場合は、次の年月日の記録が出てくるまでデータを破棄する
                    if (MaxRecordDays <= digiCurrentDayIndex + 1)
                    {
                        digiCurrentDayIndex = -1;
                        return;
                    }

                    digiCurrentDayIndex++;

                    // The next date is derived from the year, month and day fields that the last
                    // date marker or the previous rollover set.
                    DateTime year_month_day = new DateTime(currentYear, currentMonth, currentDay);
                    DateTime next_year_month_day = year_month_day.AddDays(1);
                    currentYear = next_year_month_day.Year;
                    currentMonth = next_year_month_day.Month;
                    currentDay = next_year_month_day.Day;

                    this.digiDayTable[digiCurrentDayIndex] = next_year_month_day;

                    digiCurrentDataIndex = 0;
                }

                // 展開しないとわかり得ないので、ここで時刻チェックを行って、
                // 範囲外のデータだったら捨てる
                bool isLaterThanStartDay = startDayIndex < digiCurrentDayIndex;
                bool isStartDay = (digiCurrentDayIndex == startDayIndex) && (startTimeIndex <= digiCurrentDataIndex);

                bool isBeforeEndDay = digiCurrentDayIndex < endDayIndex;
                bool isEndDay = (digiCurrentDayIndex == endDayIndex) && (digiCurrentDataIndex <= endTimeIndex);

                if ((isLaterThanStartDay || isStartDay) && (isBeforeEndDay || isEndDay))
                {
                    int timeIndex = (digiCurrentDayIndex * HalfSecCountPerDay) + digiCurrentDataIndex;
                    // Raw speed bytes are stored multiplied by 10, e.g. 60 becomes 600.
                    measurementDataInfo.DataList[timeIndex].Speed = (ushort)((speed) * 10);
                }
                // The index advances for dropped samples too, so later samples stay on their
                // correct half-second.
                digiCurrentDataIndex++;
            };

            // 1ブロック分を解析する
            for (int i = 0; i < bufferLength; i++)
            {
                // 0xFE and 0xFD start an 8-byte date marker, 0xFC a 3-byte run, 0xFF is skipped,
                // and any other byte is one speed sample.
                switch (buffer[i])
                {
                    // 年月日が記録されている領域
                    case 0xFE:
                    case 0xFD:

                        // 年月日を展開するには8バイト必要なので、足りなければキャリー
                        if (8 > (bufferLength - i))
                        {
                            // The rest of the buffer from the marker's first byte is kept and this
                            // block's parse ends, so the next block resumes at that marker.
                            this.digiCarryCount = bufferLength - i;
                            Buffer.BlockCopy(buffer, i, this.digiCarryData, 0, this.digiCarryCount);
                            return ReturnValue.CreateDefault<Void>(ErrorCode.None);
                        }

                        // Marker layout: byte 1 is the BCD year within the 2000s, bytes 2 and 3
                        // the BCD month and day, bytes 4 and 5 the BCD hour and minute, byte 6 a
                        // binary half-second; byte 7 is not read.
                        this.currentYear = CommonLib.ReadBcd(buffer[i + 1]) + 2000; // 2バイト目以降が日時データ
                        this.currentMonth = CommonLib.ReadBcd(buffer[i + 2]);
                        this.currentDay = CommonLib.ReadBcd(buffer[i + 3]);
                        DateTime nextTable = new DateTime();
                        try
                        {
                            nextTable = new DateTime(this.currentYear, this.currentMonth, this.currentDay);
                        }
                        catch (System.ArgumentOutOfRangeException)
                        {
                            // A date that cannot exist falls back to 1900-01-01 so the lookup
                            // below still runs; unless a slot holds that date, the marker's data
                            // is discarded.
                            Log.TraceLog.Write("日時データが日時として表せられないため、後続の処理をスキップする日時データを設定", TraceEventType.Critical);
                            this.currentYear = 1900;
                            this.currentMonth = 01;
                            this.currentDay = 01;
                            nextTable = new DateTime(this.currentYear, this.currentMonth, this.currentDay);
                        }
                        this.digiCurrentDataIndex = 0;

                        int backDayIndex = 0;
                        // Looks up the marker's date in the day table, and the first matching slot
                        // becomes the current day.
                        while (backDayIndex < MaxRecordDays)
                        {
                            if (this.digiDayTable[backDayIndex].Date == nextTable)
                            {
                                // 新しく書き込むDayTableと、
                                // 現在記録されているテーブルのIndex+1が違ったら、新しい日付のデータが書き込まれていたらしいので、
                                // カレントデータを先頭からにする
                                // 先頭よりも昔(Index-1)からまた書き出される場合は、一度ダミーのデータを書いたのだから、
                                // Indexは現在開いてるのが一致して先頭にカレントを持ってくる
                                if ((this.digiCurrentDayIndex + 1) < backDayIndex)
                                {
                                    this.digiCurrentDataIndex = 0;
                                }
                                this.digiCurrentDayIndex = backDayIndex;
                                break;
                            }
                            else if (backDayIndex == 9)
                            {
                                //ここに来るまで一度も同じ日付のDayTableが見つからなかった場合、このデータは捨てる必要がある
                                this.digiCurrentDayIndex = -1;
                                i += 7;             //7バイトデータ読み飛ばし
                                break;
                            }
                            backDayIndex++;
                        }
                        // After a failed lookup the marker has already been skipped, so its hour,
                        // minute and half-second are not read.
                        if (this.digiCurrentDayIndex < 0)
                        {
                            break;
                        }

                        this.digiDayTable[this.digiCurrentDayIndex] = nextTable;

                        this.currentHour = CommonLib.ReadBcd(buffer[i + 4]);
                        this.currentMinute = CommonLib.ReadBcd(buffer[i + 5]);
                        this.currentHalfSec = buffer[i + 6];

                        // Samples after this marker start at its time of day, e.g. 08:00 with
                        // half-second 0 gives index 57600.
                        this.digiCurrentDataIndex = calcIndex(this.currentHour, this.currentMinute, this.currentHalfSec);

                        // Together with the loop's own increment this consumes all 8 marker bytes.
                        i += 7;             // 7バイトデータ読み進め
                        break;
                    // データ圧縮部
                    case 0xFC:
                        // 圧縮データを解凍するには3バイト必要なので、足りなければキャリー
                        if (3 > (bufferLength - i))
                        {
                            // Fewer than 3 bytes left: the marker, value and count bytes go to the
                            // carry and resume with the next block.
                            this.digiCarryCount = bufferLength - i;
                            Buffer.BlockCopy(buffer, i, this.digiCarryData, 0, this.digiCarryCount);
                            return ReturnValue.CreateDefault<Void>(ErrorCode.None);
                        }

                        // While discarding, the run is skipped without writing.
                        if (this.digiCurrentDayIndex < 0)
                        {
                            i += 2;             // 2バイトデータ読み進め
                        }
                        else
                        {
                            byte data = buffer[i + 1];
                            byte size = buffer[i + 2];

                            // Writes the value count times through SpeedSet, so a run can cross
                            // midnight into the next slot; a count of 0 writes nothing.
                            for (int c = 0; c < size; c++)
                            {
                                SpeedSet(data);
                            }

                            i += 2;             // 2バイトデータ読み進め
                        }
                        break;
                    // 制御コード
                    case 0xFF:
                        // A single 0xFF byte is consumed with no effect on time or data.
                        break;
                    // 速度データ
                    default:
                        // 年月日の記録が出てくる前にデータが来ていたら、ダミーだと判定して破棄する
                        if (this.digiCurrentDayIndex < 0)
                        {
                            break;
                        }

                        SpeedSet(buffer[i]);

                        break;
                }
            }

            return ReturnValue.CreateDefault<Void>(ErrorCode.None);
        }

        private ReturnValue<Void> ExpandRevotachoData_StoreEngineRevolutionValues(MeasurementDataInfo measurementInfo, byte[] operationDataBlock, int validDataCount
                                                                , int startDayIndex, int startTimeIndex, int endDayIndex, int endTimeIndex)
        {
            // キャリーしていたデータがあるならくっつける
            byte[] buffer = new byte[BlockSize + CarrySize];
            // Puts the tail carried from the previous block ahead of this block; the carry is
            // consumed here and set again only if this block ends inside a date marker.
            int bufferLength = 0;
            if (0 < this.revoCarryCount)
            {
                Buffer.BlockCopy(this.revoCarryData, 0, buffer, 0, this.revoCarryCount);
                Buffer.BlockCopy(operationDataBlock, 0, buffer, this.revoCarryCount, validDataCount);
                bufferLength = this.revoCarryCount + validDataCount;
                this.revoCarryCount = 0;
            }
            else
            {
                Buffer.BlockCopy(operationDataBlock, 0, buffer, 0, validDataCount);
                bufferLength = validDataCount;
            }

            // 1ブロック分を解析する
            for (int i = 0; i < bufferLength; i++)
            {
                // Same byte codes as the speed stream, but each sample byte here covers a whole
                // minute.
                switch (buffer[i])
                {
                    // 年月日が記録されている領域
                    case 0xFE:
                    case 0xFD:

                        // 年月日を展開するには8バイト必要なので、足りなければキャリー
                        if (8 > (bufferLength - i))
                        {
                            // The rest of the buffer from the marker's first byte is kept, and the
                            // next block resumes at that marker.
                            this.revoCarryCount = bufferLength - i;
                            Buffer.BlockCopy(buffer, i, this.revoCarryData, 0, this.revoCarryCount);
                            return ReturnValue.CreateDefault<Void>(ErrorCode.None);
                        }

                        // Same marker layout as the .dtg, except that the half-second byte is
                        // ignored.
                        this.currentYear = CommonLib.ReadBcd(buffer[i + 1]) + 2000; // 2バイト目以降が日時データ
                        this.currentMonth = CommonLib.ReadBcd(buffer[i + 2]);
                        this.currentDay = CommonLib.ReadBcd(buffer[i + 3]);
                        DateTime nextTable = new DateTime();
                        try
                        {
                            nextTable = new DateTime(this.currentYear, this.currentMonth, this.currentDay);
                        }
                        catch (System.ArgumentOutOfRangeException)
                        {
                            // An impossible date falls back to 1900-01-01, which discards the
                            // marker's data unless a slot holds that date.
                            Log.TraceLog.Write("日時データが日時として表せられないため、後続の処理をスキップする日時データを設定", TraceEventType.Critical);
                            this.currentYear = 1900;
                            this.currentMonth = 01;
                            this.currentDay = 01;
                            nextTable = new DateTime(this.currentYear, this.currentMonth, this.currentDay);
                        }
                        this.revoCurrentDataIndex = 0;

                        int backDayIndex = 0;
                        while (backDayIndex < MaxRecordDays)
                        {
                            if (this.revoDayTable[backDayIndex].Date == nextTable)
                            {
                                // 新しく書き込むDayTableと、
                                // 現在記録されているテーブルのIndex+1が違ったら、新しい日付のデータが書き込まれていたらしいので、
                                // カレントデータを先頭からにする
                                // 先頭よりも昔(Index-1)からまた書き出される場合は、一度ダミーのデータを書いたのだから、
                                // Indexは現在開いてるのが一致して先頭にカレントを持ってくる
                                if ((this.revoCurrentDataIndex + 1) < backDayIndex)
                                {
                                    this.revoCurrentDataIndex = 0;
                                }
                                this.revoCurrentDayIndex = backDayIndex;
                                break;
                            }
                            else if (backDayIndex == 9)
                            {
                                //ここに来るまで一度も同じ日付のDayTableが見つからなかった場合、このデータは捨てる必要がある
                                this.revoCurrentDayIndex = -1;
                                // Skips the rest of the marker; engine samples are then discarded
                                // until a later marker matches a slot.
                                i += 7;             //7バイトデータ読み飛ばし
                                break;
                            }
                            backDayIndex++;
                        }
                        if (this.revoCurrentDayIndex < 0)
                        {
                            break;
                        }

                        this.revoDayTable[this.revoCurrentDayIndex] = nextTable;

                        this.currentHour = CommonLib.ReadBcd(buffer[i + 4]);
                        this.currentMinute = CommonLib.ReadBcd(buffer[i + 5]);
                        // Engine samples are placed on whole minutes, e.g. 08:15 gives (8 × 60 +
                        // 15) × 120 = 59400.
                        this.currentHalfSec = 0;

                        this.revoCurrentDataIndex = calcIndex(this.currentHour, this.currentMinute, this.currentHalfSec);

                        i += 7;             // 7バイトデータ読み進め
                        break;
                    // データ圧縮部
                    case 0xFC:
                        // A 0xFC byte is only logged and consumes one byte; no run is expanded for
                        // engine data.
                        Log.TraceLog.Write("レボタコデータ展開中に圧縮データを読み込み", TraceEventType.Critical);
                        break;
                    // 制御コード
                    case 0xFF:
                        break;
                    // エンジン回転数データ
                    default:
                        // 年月日の記録が出てくる前にデータが来ていたら、ダミーだと判定して破棄する
                        if (this.revoCurrentDayIndex < 0)
                        {
                            break;
                        }

                        // Each engine byte fills 120 consecutive half-seconds, e.g. a byte at
                        // 08:15 fills indices 59400 to 59519 and the next byte continues at 59520.
                        byte engineRevolution = buffer[i];

                        // 1データを0.5秒刻みで120回分コピーする
                        for (int j = 0; j < 120; j++)
                        {
                            // その日の終了データを突破してしまったら次の日にする
                            if (HalfSecCountPerDay <= this.revoCurrentDataIndex)
                            {
                                // 記録可能な日数を超える場合は、次の年月日の記録が出てくるまでデータを破棄する
                                if (MaxRecordDays <= this.revoCurrentDayIndex + 1)
                                {
                                    // Running past the last day slot stops the copy and discards
                                    // samples until a date marker matches a slot.
                                    this.revoCurrentDayIndex = -1;
                                    break;
                                }

                                this.revoCurrentDayIndex++;

                                // The next date comes from the year, month and day fields last set
                                // by a marker or by the previous rollover.
                                DateTime year_month_day = new DateTime(this.currentYear, this.currentMonth, this.currentDay);
                                DateTime next_year_month_day = year_month_day.AddDays(1);
                                this.currentYear = next_year_month_day.Year;
                                this.currentMonth = next_year_month_day.Month;
                                this.currentDay = next_year_month_day.Day;

                                this.revoDayTable[this.revoCurrentDayIndex] = next_year_month_day;

                                this.revoCurrentDataIndex = 0;
                            }
                            // 展開しないとわかり得ないので、ここで時刻チェックを行って、
                            // 範囲外のデータだったら捨てる
                            bool isLaterThanStartDay = startDayIndex < this.revoCurrentDayIndex;
                            bool isStartDay = (this.revoCurrentDayIndex == startDayIndex) && (startTimeIndex <= this.revoCurrentDataIndex);

                            bool isBeforeEndDay = this.revoCurrentDayIndex < endDayIndex;
                            bool isEndDay = (this.revoCurrentDayIndex == endDayIndex) && (this.revoCurrentDataIndex <= endTimeIndex);

                            if ((isLaterThanStartDay || isStartDay) && (isBeforeEndDay || isEndDay))
                            {
                                int timeIndex = (this.revoCurrentDayIndex * HalfSecCountPerDay) + this.revoCurrentDataIndex;
                                // Stored as the raw byte × 20, e.g. 40 becomes 800.
                                measurementInfo.DataList[timeIndex].Engine = (ushort)(engineRevolution * 20);
                            }
                            // Advances for dropped samples too, keeping later minutes aligned.
                            this.revoCurrentDataIndex++;
                        }

                        break;
                }
            }

            return ReturnValue.CreateDefault<Void>(ErrorCode.None);
        }
    }
}
