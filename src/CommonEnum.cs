using System.Collections.Generic;

#region 処理の戻り値の列挙体
namespace Importer
{
    /// <summary>
    /// 処理の戻り値
    /// </summary>
    public enum ResultInfo
    {
        /// <summary>
        /// UNKNOW is the catch-all failure; callers should treat any value other than OK as not
        /// applied.
        /// </summary>
        OK,                               ///<処理が正常終了し、結果を反映済み
        EXISTED,                          ///<既に対象の目的のものが存在しています
        UNAUTHORIZEDACCESS,               ///<対象に対しアクセスする権限がありません
        UNKNOW,                           ///<異常が発生しました
        SUCCESS = OK,

    }
}
#endregion

#region オニムシャ列挙体
namespace Importer
{
    /// <summary>
    /// オニムシャの名称
    /// </summary>
    public enum OnimushaType
    {
        IMPORTER,                         ///<ビデオインポーター
        EXPORTER,                         ///<ビデオエクスポーター
        ONIMUSHA                          ///<オニムシャ
    }
}
#endregion

#region 取込元機器列挙体
namespace Importer
{
    /// <summary>
    /// 取込元機器列挙体
    /// </summary>
    public enum OnimushaModule
    {
        /// <summary>
        /// DLNA and Common follow the device modules; Common is 6 by implicit numbering.
        /// </summary>
        Still,                            ///<デジカメ
        Disc,                             ///<ディスク
        HDD,                              ///<HDDカムコーダー
        iLINK,                            ///<i.LINK
        Analog,                           ///<アナログ
        DLNA,
        Common
    }
}
#endregion

#region インポーター終了状態列挙体
namespace Importer
{
    /// <summary>
    /// インポーター終了状態列挙体
    /// </summary>
    public enum ClosingStatus
    {
        /// <summary>
        /// Distinguishes how the importer ended, so cleanup can differ between a user cancel, a
        /// window close and a system shutdown.
        /// </summary>
        ButtonCancel,                     ///<キャンセルボタンを押して終了した場合
        WindowClose,                      ///<ウィンドウの「閉じる」ボタンを押して
                                          ///<終了した場合
        PowerClose,                       ///<終了をシャットダウンイベントで終了した場合
    }
}
#endregion

#region 子要素の選択状態列挙体
namespace Importer
{
    /// <summary>
    /// 子要素の選択状態列挙体
    /// </summary>
    public enum ChildSelection
    {
        /// <summary>
        /// Some means at least one child is selected but not all.
        /// </summary>
        All,                              ///<子要素がすべて選択状態
        Some,                             ///<子要素の少なくとも1つが選択状態
        None,                             ///<子要素がすべて選択解除状態
    }
}
#endregion

#region デジカメのファイルを削除するのウィンドウの戻り値列挙体
namespace Importer
{
    /// <summary>
    /// デジカメのファイルを削除するのウィンドウの戻り値列挙体
    /// </summary>
    public enum IsDelWinReturnValue
    {
        OK,                              ///<OKで閉じた場合
        Cancel,                          ///<キャンセルで閉じた場合
    }
}
#endregion

namespace Importer
{
    /// <summary>
    /// A struct, so assigning it copies the fields, though the list and parser fields still point
    /// to the same objects.
    /// </summary>
    public struct DiscImportInitInfo
    {
        /// <summary>
        /// 保存先パス
        /// </summary>
        public string destPath;
        /// <summary>
        /// 保存先リール名
        /// </summary>
        public string destName;
        /// <summary>
        /// 取込元ディスク名
        /// </summary>
        public string driveName;
        /// <summary>
        /// ストーリーにない画像・テキストも取り込むか？
        /// </summary>
        public bool importAllPictures;
        /// <summary>
        /// 取込済みの写真はスキップするか？
        /// </summary>
        public bool dontImportTwice;
        /// <summary>
        /// 取込対象ファイル
        /// </summary>
        public System.Collections.ArrayList importList;
        /// <summary>
        ///ストーリー取込リスト 
        /// </summary>
        public System.Collections.ArrayList importTitle;
        /// <summary>
        /// 全ての画像のリスト
        /// </summary>
        public BDJDataCollection.ImageList totalImageList;
        /// <summary>
        /// BDJXMLパーサ
        /// </summary>
        public BDJDataCollection.BDJXmlParser bdjparser;
        /// <summary>
        /// 全ての動画・静止画・テキストのリスト
        /// </summary>
        public List<BDJDataCollection.Content> contentList;
        /// <summary>
        /// BDJDataの有無
        /// </summary>
        public bool isBDJDisc;
    }

    /// <summary>
    /// hasZeroFile and iVideosSize describe the selected items and are not checked against
    /// importList.
    /// </summary>
    public struct DLNAImportInitInfo
    {
        /// <summary>
        /// 保存先パス
        /// </summary>
        public string destPath;

        /// <summary>
        /// 保存先リール名
        /// </summary>
        public string destName;

        /// <summary>
        /// zeroファイルを含みか？
        /// </summary>
        public bool hasZeroFile;

        /// <summary>
        /// 動画サイズ
        /// </summary>
        public ulong iVideosSize;

        /// <summary>
        /// 取込対象ファイル
        /// </summary>
        public System.Collections.ArrayList importList;

        /// <summary>
        /// 静止画イメージファイル
        /// </summary>
        public System.Collections.ArrayList imagePathList;

        /// <summary>
        /// 静止画イメージファイル
        /// </summary>
        public System.Collections.ArrayList imageNameList;

        /// <summary>
        /// DLNASDKから送る対象者ID
        /// </summary>
        public string selectedServerID;
    }
}
namespace Importer
{
    /// <summary>
    /// DLNAのエラー列挙体
    /// </summary>
    public enum DLNAErrorType
    {
        /// <summary>
        /// Values run 0 to 5, then Error_NoDestination jumps to 9; values 6 to 8 are not defined,
        /// so keep the explicit 9 when adding members.
        /// </summary>
        serverStatusClosed,                 ///<サーバーを起動する必要があります
        serverStatusDisConnect,             ///<サーバーが接続していません
        serverStatusProtected,              ///<読み込みのみ対応しています。write権限を確認してください
        GetListError,                       ///<ファイルの取得失敗
        CopyError,                             ///<コンテンツの取得に失敗しました
        FileLenError,                       ///<ファイルがありません
        Error_NoDestination = 9,            ///<保存先が設定できないため取込を行えません
    }
}

namespace Importer
{
    /// <summary>
    /// サーバータイプ
    /// </summary>
    public enum ServerType
    {
        /// <summary>
        /// Other is the fallback for any server not matching the first two types.
        /// </summary>
        VAiS,
        VMiS,
        Other
    }
}
