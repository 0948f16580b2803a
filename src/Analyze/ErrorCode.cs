/*
 * Error codes with explicit values from 0 to 26, so an integer code received elsewhere maps to a
 * named member by a plain cast.
 */
namespace BackupDataConverter.Analyze
{
    //inspectDigiTacho(void)で設定されるエラーコードと合致している必要があるので、ソースを確認しながら
    //updateを行っていくこと。
    public enum ErrorCode
    {
        /// <summary>
        /// None is zero, which is also the value of an ErrorCode field that was never assigned.
        /// </summary>
        None = 0,                           //0:エラー無し
        WriteFailure = 1,                   //1:書込みエラー
        ReadFailure = 2,                    //2:読込みエラー
        EraseFailure = 3,                   //3:消去エラー
        DeleteFailure = 4,                  //4:削除エラー
        CreateFailure = 5,                  //5:ファイル作成エラー
        RenameFailure = 6,                  //6:ファイル名変更エラー
        ReadEnd = 7,                        //7:データ無しエラー
        CardClearFailure = 8,               //8:データ全消去異常
        OverLimit = 9,                      //9:上限オーバーエラー
        Overlap = 10,                       //10:重複エラー
        NotFoundData = 11,                  //11:データが見つからない
        ExistData = 12,                     //12:データが存在する
        ExistsFile = 13,                    //13:ファイルが存在する
        Argument = 14,                      //14:引数エラー
        ExpandFailure = 15,                 //15:圧縮解凍エラー
        SdCardNoCard = 16,                  //16:ＳＤカード未挿入
        SdCardCapacityShortage1G = 17,      //17:ＳＤカード容量不足エラー(１G)
        SdCardCapacityShortage = 18,        //18:ＳＤカード容量不足エラー
        BootSignature = 19,                 //19:ブートシグニチャチェックエラー
        SdCardNoFomart = 20,                //20:ＳＤカード未初期化
        SdCardSizeFailure = 21,             //21:ＳＤカード容量異常エラー
        NotMatching = 22,                   //22:個別設定件数不一致
        OnlyNonMimamori = 23,               //23:見守り不可車
        UnAuthenticated = 24,               //24:アクセス権限がない
        AuthenticateFailure = 25,           //25:認証エラー
        AccessFailure = 26,                 //26:書込みアクセスエラー（ログファイル操作時）
        /// <summary>
        /// Casting an integer that has no listed member gives an unnamed value, not Unknown, so
        /// Unknown is only seen where it is assigned explicitly.
        /// </summary>
        Unknown = int.MaxValue,             //不明エラー
    };
}
