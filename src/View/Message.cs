/*
 * Shows message boxes whose icon and text come from a static dictionary keyed by four-character
 * message codes. CreateMessageDictionary must fill the dictionary before lookups, and Log must
 * already be initialized, because every method here logs its start and end to the trace log. Each
 * Show or ShowFormat call resolves the caller's location and fetches the entry through getMessage,
 * which turns <CRLF> markers into line breaks and falls back to the system error text for a bad or
 * unknown code. ShowFormat also formats the text with the supplied strings; both then append a
 * newline and return the button the user pressed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BackupDataConverter.Analyze;
using System.Linq.Expressions;

namespace BackupDataConverter.View
{
    public static class Message
    {
        //メッセージコードの桁数
        public const int CodeDigitNumber = 4;

        #region SystemErr
        /// <summary>
        /// The fallback text used by getMessage. It is not read from the dictionary, so it carries
        /// real \r\n breaks instead of &lt;CRLF&gt; markers, and it has no format placeholders.
        /// </summary>
        public const string SystemErrMessage = "システムエラーが発生しましたので、ソフトを終了します。\r\n" +
             "再起動後も同じメッセージが出る場合には、お手数ですがサポート先へご連絡をお願いします。\r\n";

        #endregion 

        /// <summary>
        /// メッセージコード定義
        /// </summary>
        #region SuccessMessageCode
        public const string Code0001 = "0001"; //データ取り込み完了
        public const string Code0002 = "0002"; //データ取り込みインストールエラー

        #endregion

        public const string Code9999 = "9999"; // システムエラー
        /// <summary>
        /// Empty until CreateMessageDictionary runs; before that, every lookup falls back to
        /// SystemErrMessage.
        /// </summary>
        private static Dictionary<string, Tuple<MessageBoxIcon, string>> messageDictionary = new Dictionary<string, Tuple<MessageBoxIcon, string>>();

        /// <summary>
        /// Uses indexer assignment, so calling it again overwrites the entries instead of throwing
        /// on duplicate keys.
        /// </summary>
        public static void CreateMessageDictionary()
        {
            try
            {
                Log.MethodStart();

                //以下にメッセージディクショナリを追加する
                messageDictionary[Code0001] = Tuple.Create(MessageBoxIcon.Information, "データ取り込み処理が完了しました。<CRLF><CRLF>成功：{0}件<CRLF>失敗：{1}件");
                messageDictionary[Code0002] = Tuple.Create(MessageBoxIcon.Error, "デジタコ利用者ソフト17のインストール構成に不備があります。<CRLF>デジタコ利用者ソフト17をアンインストールしてから、デジタコ利用者ソフト17を再度インストールしてください。");
                messageDictionary[Code9999] = Tuple.Create(MessageBoxIcon.Error, "システムエラーが発生したため、本ソフトを終了します。<CRLF>本ソフトを再起動しても同じメッセージが出る場合には、<CRLF>お手数ですがサポート先へご連絡をお願いします。");
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// メッセージ辞書からメッセージを読込み、出力(String配列を渡さないパターン)
        /// </summary>
        /// <param name="msgID">メッセージID</param>
        /// <param name="dispID">画面ID</param>
        /// <param name="buttonType">メッセージボタン情報</param>
        /// <param name="skipFrames">スキップフレーム数</param>
        /// <returns>表示ボタンの種類</returns>
        public static DialogResult Show(string msgID, Constants.DisplayID dispID, MessageBoxButtons buttonType, int skipFrames = 1)
        {
            // skipFrames is incremented before the lookup, and the class ID and line number it
            // returns are passed to the explicit overload.
            var sourceLocation = CommonLib.GetSourceLocation(skipFrames + 1);
            return Show(msgID, dispID, sourceLocation.ClassID, sourceLocation.FileLineNumber, buttonType);
        }
        /// <summary>
        /// メッセージ辞書からメッセージを読込み、出力(String配列を渡さないパターン)
        /// </summary>
        /// <param name="msgID">メッセージID</param>
        /// <param name="dispID">画面ID</param>
        /// <param name="classID">クラスID</param>
        /// <param name="lineNumber">ファイル行番号</param>
        /// <param name="buttonType">メッセージボタン情報</param>
        /// <returns>表示ボタンの種類</returns>
        public static DialogResult Show(string msgID, Constants.DisplayID dispID, Constants.ClassID classID, int lineNumber, MessageBoxButtons buttonType)
        {
            try
            {
                // The screen ID, class ID and line number only reach the trace log; the message
                // box itself uses just the code and the button type.
                Log.MethodStart(msgID, dispID, classID, lineNumber, buttonType);
                var messageTuple = getMessage(msgID);

                MessageBoxIcon msgIcon = messageTuple.Item1;
                string messageStr = messageTuple.Item2;

                // Every shown text ends with one extra newline after its own content.
                messageStr = messageStr + Environment.NewLine;
                return MessageBox.Show(messageStr, Constants.Strings.DefaultMessageTitle, buttonType, msgIcon);
            }
            finally
            {
                Log.MethodEnd();
            }
        }
        public static DialogResult ShowFormat(string msgID, Constants.DisplayID dispID, MessageBoxButtons buttonType, string[] insertStr, int skipFrames = 1)
        {
            // Resolves the caller's location the same way as Show before passing the insert
            // strings on.
            var sourceLocation = CommonLib.GetSourceLocation(skipFrames + 1);
            return ShowFormat(msgID, dispID, sourceLocation.ClassID, sourceLocation.FileLineNumber, buttonType, insertStr);
        }
        /// <summary>
        /// メッセージ辞書からメッセージを読込み、出力(String配列を渡すパターン)
        /// </summary>
        /// <param name="msgID">メッセージID</param>
        /// <param name="dispID">画面ID</param>
        /// <param name="classID">クラスID</param>
        /// <param name="lineNumber">ファイル行番号</param>
        /// <param name="buttonType">メッセージボタン情報</param>
        /// <param name="insertStr">整形文字列</param>
        /// <returns>表示ボタンの種類</returns>
        public static DialogResult ShowFormat(string msgID, Constants.DisplayID dispID, Constants.ClassID classID, int lineNumber, MessageBoxButtons buttonType, string[] insertStr)
        {
            try
            {
                Log.MethodStart(msgID, dispID, classID, lineNumber, buttonType, insertStr);
                var messageTuple = getMessage(msgID);

                MessageBoxIcon msgIcon = messageTuple.Item1;
                string messageStr = messageTuple.Item2;
                // insertStr fills the {0}, {1} placeholders in order; for Code0001, the strings 3
                // and 1 fill the success and failure counts. Too few strings for the placeholders
                // throw a FormatException, which still passes through the finally block below, and
                // the fallback text has no placeholders, so it comes out unchanged.
                messageStr = string.Format(messageStr, insertStr);

                messageStr = messageStr + Environment.NewLine;
                return MessageBox.Show(messageStr, Constants.Strings.DefaultMessageTitle, buttonType, msgIcon);
            }
            finally
            {
                Log.MethodEnd();
            }
        }

        /// <summary>
        /// メッセージIDより対応するメッセージを取得
        /// </summary>
        /// <param name="msgID">メッセージID</param>
        /// <returns>アイコン、メッセージのタプル</returns>
        private static Tuple<MessageBoxIcon, string> getMessage(string msgID)
        {
            try
            {
                // A null msgID is logged as null here and then throws a NullReferenceException at
                // the length check.
                Log.MethodStart(msgID);
                string result = string.Empty;

                Log.TraceLog.Write(string.Format("メッセージID：({0})を取得", msgID), 1);

                // The length is checked before the dictionary, so a three-character ID such as 001
                // is rejected without a lookup; both failures return the error icon with
                // SystemErrMessage.
                if (msgID.Length != CodeDigitNumber)
                {
                    //メッセージ文字列設定エラー
                    Log.TraceLog.Write(string.Format("メッセージIDの桁数が異常値だったため、アプリ終了。メッセージID：({0})", msgID), 1);
                    return Tuple.Create(MessageBoxIcon.Error, SystemErrMessage);
                }

                if (!messageDictionary.ContainsKey(msgID))
                {
                    Log.TraceLog.Write(string.Format("メッセージ辞書内の文字列取得に失敗したため、アプリ終了。メッセージID：({0})", msgID), 1);
                    return Tuple.Create(MessageBoxIcon.Error, SystemErrMessage);
                }

                result = messageDictionary[msgID].Item2;
                // The replacement works on a copy for each lookup, so the stored entry keeps its
                // <CRLF> markers.
                result = result.Replace("<CRLF>", Environment.NewLine);

                return Tuple.Create(messageDictionary[msgID].Item1, result);
            }
            finally
            {
                // Runs on every path, including the early fallbacks and thrown exceptions, so each
                // start entry in the trace log gets a matching end entry.
                Log.MethodEnd();
            }
        }
    }
}
