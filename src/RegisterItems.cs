/*
 * Declares the internal enums that name the settings of each import source (disc, DLNA, analog,
 * i.LINK and DCF). It also declares the kind of a selected tree-view item, a three-way selection
 * status and the playback state of the edit area. No member has an explicit value, so each is
 * numbered from zero in declaration order, and the same name can carry different numbers in
 * different enums.
 */
namespace Importer
{
    #region 取込開始パラメータ列挙体
    /// <summary>
    /// 取込開始パラメータ列挙体
    /// </summary>
    enum DiskRegisterItem
    {
        /// <summary>
        /// DestinationFolder is 1 here, 2 in DLNARegisterItem and 3 in AnalogRegisterItems and
        /// IlinkRegisterItem, so values must not be cast from one of these enums to another.
        /// </summary>
        SourceDrive,                      ///<ディスク元
        DestinationFolder,                ///<取込先
        CreateFolder,                     ///<日付フォルダを作成する
        ImportAllPictures,                ///<ストーリーにない画像・テキストも取り込む
        DontImportTwice,                  ///<取込済みの写真はスキップする
        RemoveImportedContents,           ///<取込済みのディスクのファイル管理用ファイルを削除する
        LeaveContentsWhenCancel,          ///<キャンセル時は転送済みファイルを残す
        Volume,                           ///<スピーカーの音量
        Muting,                           ///<ミュートするかどうか
        ReservedDiskSize,                 ///<予約ディスクサイズ
    }
    #endregion

    #region 取込開始パラメータ列挙体
    /// <summary>
    /// 取込開始パラメータ列挙体
    /// </summary>
    enum DLNARegisterItem
    {
        /// <summary>
        /// ReservedDiskSize comes first here and so is 0, against 9 in DiskRegisterItem and
        /// DCFRegisterItem.
        /// </summary>
        ReservedDiskSize,                 ///<予約ディスクサイズ
        CreateFolder,                     ///<日付フォルダを作成する
        DestinationFolder,                ///<取込先
        LeaveContentsWhenCancel,          ///<キャンセル時は転送済みファイルを残す
    }
    #endregion

    #region 取込開始パラメータ列挙体
    /// <summary>
    /// 取込開始パラメータ列挙体
    /// </summary>
    enum AnalogRegisterItems
    {
        /// <summary>
        /// Inserting or reordering members shifts every later value; ReservedDiskSize is 8 only
        /// because eight members precede it.
        /// </summary>
        Input,                            ///<入力ソース
        SetCapturingTime,                 ///<キャプチャ時間を設定する
        CapturingTime,                    ///<キャプチャ時間
        DestinationFolder,                ///<取込先
        CreateFolder,                     ///<日付フォルダを作成する
        EncodingQuality,                  ///<録画品質
        Volume,                           ///<スピーカーの音量
        Muting,                           ///<ミュートするかどうか
        ReservedDiskSize,                 ///<予約ディスクサイズ
    }
    #endregion

    #region i.LINK取込開始パラメータ列挙体
    /// <summary>
    /// i.LINK取込開始パラメータ列挙体
    /// </summary>
    enum IlinkRegisterItem
    {
        HowToCapture,                     ///<キャプチャする方法
        CaptureFromHead,                  ///<動画やイベントのはじめからキャプチャする
        CapturingTime,                    ///<キャプチャ時間
        DestinationFolder,                ///<取込先
        CreateFolder,                     ///<日付フォルダを作成する
        Volume,                           ///<スピーカーの音量
        Muting,                           ///<ミュートするかどうか
        ReservedDiskSize,                 ///<予約ディスクサイズ
    }
    #endregion

    #region ツリービュー選択項目種別列挙体
    /// <summary>
    /// ツリービュー選択項目種別列挙体
    /// </summary>
    enum SelectedTreeViewItemsType
    {
        FrameCollectoin,
        SureFolder_Photo,
        SureFolder_Video,
        UserCreatedFolder_Photo,
        UserCreatedFolder_Video
    }
    #endregion

    #region 選択状態列挙体
    /// <summary>
    /// 選択状態列挙体
    /// </summary>
    enum SelectedItemsStatus
    {
        /// <summary>
        /// NONE is 1 here, while ChildSelection.None is 2, so the two enums cannot be swapped by
        /// value.
        /// </summary>
        ALL,
        NONE,
        PART
    }
    #endregion

    #region DCFレジストリアイテム列挙体
    /// <summary>
    /// DCFレジストリアイテム列挙体
    /// </summary>
    enum DCFRegisterItem
    {
        SourceDrive,                      ///<元となるメディア
        DestinationFolder,                ///<保存先
        CreateFolder,                     ///<日付のフォルダを作成する
        DontImportTwice,                  ///<取込済みの写真はスキップする
        RemoveImportedContents,           ///<取込済みのデジカメ上のファイルを削除する
        ImportAutomatically,              ///<デジカメ接続時に自動で取り込む
        /// <summary>
        /// The two auto members (6 and 7) sit between the manual ones, which puts
        /// LeaveContentsWhenCancel at 8 and ReservedDiskSize at 9.
        /// </summary>
        DestinationFolderForAuto,         ///<保存先
        CreateFolderForAuto,              ///<日付のフォルダを作成する
        LeaveContentsWhenCancel,          ///<キャンセル時は転送済みファイルを残す
        ReservedDiskSize,                 ///<予約ディスクサイズ
    }
    #endregion

    #region プレイステータス列挙体
    /// <summary>
    /// プレイステータス列挙体
    /// </summary>
    enum PlayStatus
    {
        /// <summary>
        /// PLAY is 0, so a default PlayStatus value reads as PLAY.
        /// </summary>
        PLAY,                              ///<編集エリアが再生中であることを表します
        PAUSE,                             ///<編集エリアが一時停止中であることを表します
        STOP,                              ///<編集エリアが停止中であることを表します
    }
    #endregion
}
