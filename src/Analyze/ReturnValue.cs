/*
 * Pairs an ErrorCode with a value and a trail of source locations. CommonLib.GetSourceLocation
 * captures one location when the result is created, and another is appended each time the result
 * is wrapped into a different error code or type. The static helpers and the WrapDefault overloads
 * pass a larger skipFrames than the defaults because they add a call layer of their own.
 */
using System;

namespace BackupDataConverter.Analyze
{
    public class ReturnValue
    {
        public static ReturnValue<T> Create<T>(ErrorCode errorCode, T value)
        {
            // Passes 2 instead of the constructor's default 1, so GetSourceLocation receives 3 and
            // also steps over this helper's frame.
            return new ReturnValue<T>(errorCode, value, 2);
        }

        public static ReturnValue<T> CreateDefault<T>(ErrorCode errorCode)
        {
            return new ReturnValue<T>(errorCode, default (T), 2);
        }
    }

    /// <summary>
    /// The only constructor is private, so no instance can be made elsewhere and a Void-typed value
    /// can only be null.
    /// </summary>
    public class Void
    {
        private Void()
        {
        }
    }

    /// <summary>
    /// ソースコードの行単位の情報
    /// </summary>
    public class SourceLocation
    {
        public Constants.ClassID ClassID { set; get; }
        // ファイルの何行目か
        public int FileLineNumber { set; get; }
    }

    /// <summary>
    /// 共通の返り値。デフォルトでは呼び出しを追跡する機能が付いている。
    /// </summary>
    /// <typeparam name="T">返り値の型</typeparam>
    public class ReturnValue<T>
    {
        // エラーコード
        public ErrorCode ReturnCode { set; get; }
        // 返り値
        public T Value { set; get; }
        private SourceLocation[] ReturnHistory { set; get; }

        public ReturnValue(ErrorCode errorCode, T value, int skipFrames = 1)
        {
            ReturnCode = errorCode;
            Value = value;
            var history = CommonLib.GetSourceLocation(skipFrames + 1);
            // The history starts with exactly one entry, which OriginReturnLocation reads back as
            // index 0.
            ReturnHistory = new[] {history};
        }

        private ReturnValue()
        {
        }

        /// <summary>
        /// 返り値が発生した場所。
        /// 呼び出し元などを返す場合があるため全部欲しい場合は ReturnHistory が必要。
        /// </summary>
        public SourceLocation OriginReturnLocation
        {
            get
            {
                return ReturnHistory[0];
            }
        }

        /// <summary>
        /// 別のエラーコードでラップする
        /// </summary>
        /// <typeparam name="U">ラップ後の型</typeparam>
        public ReturnValue<U> Wrap<U>(ErrorCode errorCode, U value, int skipFrames = 1)
        {
            var history = CommonLib.GetSourceLocation(skipFrames + 1);
            // A new array one element longer is built instead of changing the existing one, so
            // each wrapped result keeps its own history. The origin stays first and the newest
            // location goes last; a value wrapped twice holds three entries.
            var newHistory = new SourceLocation[ReturnHistory.Length + 1];
            Array.Copy(ReturnHistory, newHistory, ReturnHistory.Length);
            newHistory[newHistory.Length - 1] = history;

            // Uses the private parameterless constructor, so the copied history is assigned
            // directly and no extra location is captured.
            return new ReturnValue<U>
            {
                ReturnCode = errorCode,
                Value = value,
                ReturnHistory = newHistory
            };
        }

        public ReturnValue<U> WrapDefault<U>(ErrorCode errorCode, int skipFrames = 2)
        {
            return Wrap(errorCode, default (U), skipFrames);
        }

        public ReturnValue<U> WrapDefault<U>(int skipFrames = 2)
        {
            // Keeps the current ReturnCode and resets Value to default(U), changing only the
            // carried type.
            return Wrap(ReturnCode, default (U), skipFrames);
        }
    }
}
