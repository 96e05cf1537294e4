/*
 * Loads localized message texts and file-size unit labels once into public static string fields,
 * so dialog and import code can read them by field name instead of looking up resource keys
 * itself. Each field's initializer passes a resource key to one shared StringLoader, which is
 * taken from the WPF application's resource dictionary entry "StringLoaderKey" through an
 * ObjectDataProvider's Data property. All of these lookups run in the type initializer the first
 * time any member of the class is touched, so a WPF Application holding that resource must already
 * exist by then. Because each lookup happens just once, a later change in what the loader returns
 * does not reach these fields unless code assigns them again. The class declares no methods; it
 * only holds text.
 */
using System.Text;
using System.Windows.Controls;

namespace Importer
{
    /// <summary>
    /// アプリケーションMessageBoxを管理するstaticクラスです
    /// </summary>
    internal class MessageBoxManager
    {
        /// <summary>
        /// C# runs static field initializers in textual order, so this field must stay above every
        /// field that calls GetString. If it were moved lower, those initializers would see null
        /// and throw, the type initializer would fail, and every later access to any member of the
        /// class would raise TypeInitializationException. The same failure happens here if
        /// Application.Current is null, or if the "StringLoaderKey" entry is missing or is not an
        /// ObjectDataProvider, since the as cast then yields null and reading Data throws
        /// NullReferenceException. If Data holds some other type, the cast throws
        /// InvalidCastException. If Data is still null, stringLoader stays null and the first
        /// GetString call below throws.
        /// </summary>
        private static StringLoader stringLoader
            = (StringLoader)(System.Windows.Application.Current.Resources["StringLoaderKey"]
              as System.Windows.Data.ObjectDataProvider).Data;

        /// <summary>メッセージボックスタイトル文字列　インポート/その他/本体デフォルト名</summary>
        public static string MES_TITLE = stringLoader.GetString("IMP_IM-MES5_RES_1");
        /// <summary>インポート終了メッセージ</summary>
        public static string IMP_MES_IMPORT_FINISH = stringLoader.GetString("IMP_MES_IMPORT_FINISH");
        /// <summary>キャプチャ終了メッセージ</summary>
        public static string IMP_MES_CAPTURE_FINISH = stringLoader.GetString("IMP_MES_CAPTURE_FINISH");
        /// <summary>インポート中止メッセージ</summary>
        public static string IMP_MES_IMPORT_CANCEL = stringLoader.GetString("IMP_MES_IMPORT_CANCEL");
        /// <summary>　メディア削除確認メッセージ</summary>
        public static string IMP_MES_CERTIFY_TO_DELETE_FROM_MEDIA = stringLoader.GetString("IMP_MES_CERTIFY_TO_DELETE_FROM_MEDIA");
        /// <summary>　別コンテナに変更するか確認メッセージ</summary>
        public static string IMP_MES_CERTIFY_TO_MOVE_ANOTHER_CONTENA = stringLoader.GetString("IMP_MES_CERTIFY_TO_MOVE_ANOTHER_CONTENA");
        /// <summary>フルディスクが足りないメッセージ（インポート時）</summary>
        public static string IMP_MES_FULLDISK_IMPORTING = stringLoader.GetString("IMP_MES_FULLDISK_IMPORTING");
        /// <summary>フルディスク</summary>
        public static string IMP_MES_FULLDISK = stringLoader.GetString("IMP_MES_FULLDISK");
        /// <summary>キャンセルできない場合</summary>
        public static string IMP_MES_CANNOT_WRITE = stringLoader.GetString("IMP_MES_CANNOT_WRITE");
        /// <summary>　転送先を作成できない場合</summary>
        public static string IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER = stringLoader.GetString("IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER");
        /// <summary>使用できない文字が含まれる場合</summary>
        public static string IMP_MES_CANNOT_USE_CHARACTER = stringLoader.GetString("IMP_MES_CANNOT_USE_CHARACTER");
        /// <summary>フォルダ登録で名前を忘れた場合</summary>
        public static string IMP_MES_INPUT_FOLDER_NAME = stringLoader.GetString("IMP_MES_INPUT_FOLDER_NAME");
        /// <summary>存在しないフォルダの場合</summary>
        public static string IMP_MES_NOT_EXIST_FOLDER = stringLoader.GetString("IMP_MES_NOT_EXIST_FOLDER");
        /// <summary>作成パスが存在しない場合</summary>
        public static string IMP_MES_CANNOT_CREATE_FOLDER = stringLoader.GetString("IMP_MES_CANNOT_CREATE_FOLDER");
        /// <summary>インポート出来ない場合</summary>
        public static string IMP_MES_CANNOT_IMPORT = stringLoader.GetString("IMP_MES_CANNOT_IMPORT");
        /// <summary>インポート中にエラーが起きた場合</summary>
        public static string IMP_MES_IMPORTING_ERROR = stringLoader.GetString("IMP_MES_IMPORTING_ERROR");
        /// <summary>メディアの不明エラー</summary>
        public static string IMP_MES_UNKNOWN_ERROR = stringLoader.GetString("IMP_MES_UNKNOWN_ERROR");
        ///  <summary>8.02長いファイル名になったので、オリジナルを拡張したインポーター独自のファイル名エラー</summary>
        public static string IMP_MES_TOO_LONG_FILE_NAME = stringLoader.GetString("IMP_MES_TOO_LONG_FILE_NAME");
        /// <summary>VAIOでは使えない場合</summary>
        public static string IMP_MES_NOT_VAIO = stringLoader.GetString("IMP_MES_NOT_VAIO");
        /// <summary>キャンセルできなくてなんとも出来ない場合</summary>
        public static string IMP_MES_CANNOT_LAUNCH = stringLoader.GetString("IMP_MES_CANNOT_LAUNCH");
        /// <summary>本体変更をされて、キャンセルできない場合</summary>
        public static string IMP_MES_CANNOT_LAUNCH_ANOTHER_USER = stringLoader.GetString("IMP_MES_CANNOT_LAUNCH_ANOTHER_USER");
        /// <summary>キャンセルできなくてキャプチャ中にキャンセルしたら</summary>
        public static string IMP_MES_CANNOT_QUIT_DURING_CAPTURING = stringLoader.GetString("IMP_MES_CANNOT_QUIT_DURING_CAPTURING");
        /// <summary>インポートしたオリジナルが消せない場合</summary>
        public static string IMP_MES_CANNOT_DELETE_ORIGINAL_CONTENTS = stringLoader.GetString("IMP_MES_CANNOT_DELETE_ORIGINAL_CONTENTS");
        /// <summary>テープにコンテンツがなかったら</summary>
        public static string IMP_MES_NO_CONTENTS_TO_IMPORT = stringLoader.GetString("IMP_MES_NO_CONTENTS_TO_IMPORT");
        /// <summary>カードが抜かれたら</summary>
        public static string IMP_MES_MEMORY_CARD_REMOVED = stringLoader.GetString("IMP_MES_MEMORY_CARD_REMOVED");
        /// <summary>DISCが抜かれたら</summary>
        public static string IMP_MES_DISC_REMOVED = stringLoader.GetString("IMP_MES_DISC_REMOVED");
        /// <summary>HDDカメラ：カメラがケーブルに刺さっていない場合</summary>
        public static string IMP_MES_HDD_CAMERA_REMOVED = stringLoader.GetString("IMP_MES_HDD_CAMERA_REMOVED");
        /// <summary>iLinkビデオカメラをインポートする際にカメラが状態不備判定を受け、
        /// インポートを継続できなかった場合に表示する
        /// </summary>
        public static string IMP_MES_CANNOT_IMPORT_BY_ILINK_CAMERA_STATE =
                stringLoader.GetString("IMP_MES_CANNOT_IMPORT_BY_ILINK_CAMERA_STATE");
        /// <summary>カメラから時間情報（取り込み中に変化する時間情報）を取得できなかった</summary>
        public static string IMP_MES_ILINK_INVALID_IMPOTING_TIME =
                stringLoader.GetString("IMP_MES_ILINK_INVALID_IMPOTING_TIME");
        /// <summary>iLinkビデオカメラをインポートする際にケーブルが外された場合</summary>
        public static string IMP_MES_ILINK_CAMERA_REMOVED =
                stringLoader.GetString("IMP_MES_ILINK_CAMERA_REMOVED");
        /// <summary>取り込み中に複製ガードを検知した場合に表示する</summary>
        public static string IMP_MES_ILINK_COPY_PROTECT_DETECTED =
                stringLoader.GetString("IMP_MES_ILINK_COPY_PROTECT_DETECTED");
        /// <summary>iLinkビデオカメラをインポートした後で、カメラから収録年月日
        /// を読み取れず、フォルダ名ごとコンテンツを登録できなかった場合に表示する
        /// </summary>
        public static string IMP_MES_RECORDING_DATE_RETURN =
                stringLoader.GetString("IMP_MES_RECORDING_DATE_RETURN");
        /// <summary>BUG12685
        /// 取り込みフォルダを作成する前に、映像モードの変化を確認した場合に表示する
        /// </summary>
        public static string IMP_MES_VIDEO_STANDARD_CHANGED =
                stringLoader.GetString("IMP_MES_VIDEO_STANDARD_CHANGED");
        /// <summary>映像周波数変化など状態不備判定を受け、インポートを中断した際に表示する</summary>
        /// <remarks>一応、テープから手動で取り込ませるケースがあるので準備（かなり稀な
        /// ケースだと思われてる）</remarks>
        public static string IMP_MES_ILINK_CAMERA_STATE_CHANGED =
                stringLoader.GetString("IMP_MES_ILINK_CAMERA_STATE_CHANGED");
        /// <summary>iLinkビデオカメラをインポートする際にケーブル早戻しを検知した場合</summary>
        public static string IMP_MES_ILINK_FRAME_LOST_DETECTED =
                stringLoader.GetString("IMP_MES_ILINK_FRAME_LOST_DETECTED");
        /// <summary>iLinkビデオカメラをインポートする際にケーブル早戻しを検知した場合</summary>
        public static string IMP_MES_ILINK_SPLIT_DIT =
                stringLoader.GetString("IMP_MES_ILINK_SPLIT_DIT");
        /// <summary>チューナ使用格納済確認メッセージ</summary>
        public static string IMP_MES_TUNER_USED =
                stringLoader.GetString("IMP_MES_TUNER_USED");

        /// <summary>
        /// チューナ取り込み中にCanCaptureのfalseを検知した場合
        /// チューナーのみ未対応
        /// </summary>
        public static string IMP_MES_TUNER_LOST =
                stringLoader.GetString("IMP_MES_TUNER_LOST");

        /// <summary>3888 アナログ取り込み中に時間不備を検知した場合</summary>
        public static string IMP_MES_ANALOG_INVALID_IMPOTING_TIME =
                stringLoader.GetString("IMP_MES_ANALOG_INVALID_IMPOTING_TIME");
        /// <summary>4447 ネットワーク設定帰還</summary>
        public static string IMP_MES_LOST_RESERVED =
                stringLoader.GetString("IMP_MES_LOST_RESERVED");
        /// <summary>アナログケーブルをインポートする際に複製ガードを検知した場合</summary>
        public static string IMP_MES_ANALOG_COPY_PROTECT_DETECTED =
                stringLoader.GetString("IMP_MES_ANALOG_COPY_PROTECT_DETECTED");
        /// <summary>インポートしたコンテンツがサーバーから削除されてた場合</summary>
        public static string IMP_MES_CONTENT_REMOVED_FROM_SERVER =
                stringLoader.GetString("IMP_MES_CONTENT_REMOVED_FROM_SERVER");
        /// <summary>ネットワーク取り込みでネットワーク設定を失ってしまう</summary>
        public static string IMP_MES_SERVER_LOST_SETTING =
                stringLoader.GetString("IMP_MES_SERVER_LOST_SETTING");
        /// <summary>3949 サーバー側共有メモリ確保失敗</summary>
        public static string IMP_MES_SERVER_LOST_IMPORTING =
                stringLoader.GetString("IMP_MES_SERVER_LOST_IMPORTING");
        /// <summary>3950 コンテンツダウンロード失敗</summary>
        public static string IMP_MES_CANNOT_DOWNLOAD =
                            stringLoader.GetString("IMP_MES_CANNOT_DOWNLOAD");

        /// <summary>3875 netstate未取得</summary>
        public static string IMP_MES_CANNOT_CONNECT_SERVER =
                            stringLoader.GetString("IMP_MES_CANNOT_CONNECT_SERVER");

        /// <summary>4360 ゲストユーザー(VAIO limited User)起動に失敗（ICE対応実験中</summary>
        public static string IMP_MES_GUEST_CANNOT_LAUNCH =
                            stringLoader.GetString("IMP_MES_GUEST_CANNOT_LAUNCH");

        /// <summary>BUG11399 ファイルのバイトサイズ</summary>
        public static string EXP_GENERAL_FILE_SIZE_KB =
                            stringLoader.GetString("EXP_GENERAL_FILE_SIZE_KB");
        /// <summary>BUG11399 ファイルのメガバイトサイズ</summary>
        public static string EXP_GENERAL_FILE_SIZE_MB =
                            stringLoader.GetString("EXP_GENERAL_FILE_SIZE_MB");
        /// <summary>BUG11399 ファイルのギガバイトサイズ</summary>
        public static string EXP_GENERAL_FILE_SIZE_GB =
                            stringLoader.GetString("EXP_GENERAL_FILE_SIZE_GB");
        /// <summary>BUG11399 ファイルのテラバイトサイズ</summary>
        public static string EXP_GENERAL_FILE_SIZE_TB =
                            stringLoader.GetString("EXP_GENERAL_FILE_SIZE_TB");
        /// <summary>BUG12109 HDD解析</summary>
        public static string IMP_MES_CANNOT_DEAL_DEVICE =
                            stringLoader.GetString("IMP_MES_CANNOT_DEAL_DEVICE");
        /// <summary>CR62 IMPモーダル指定で出すはずのモーダル画面が出なかった</summary>
        public static string IMP_MES_CANNOT_LAUNCH_MODAL_MODE =
                            stringLoader.GetString("IMP_MES_CANNOT_LAUNCH_MODAL_MODE");
        /// <summary>「インポート画面」が既に起動していて、起動できない
        /// （VOの条件付きコマンドを無効化すると、システム例外が起きると思われる）</summary>
        public static string OMK_CANNOT_LAUNCH_ALREADY_IMP_LAUNCHING =
                            stringLoader.GetString("OMK_CANNOT_LAUNCH_ALREADY_IMP_LAUNCHING");
        /// <summary>「インポート画面」他の起動を禁止しているアプリが立ち上がっている時</summary>
        public static string IMP_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING =
                            stringLoader.GetString("IMP_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING");
        /// <summary>「エクスポート画面」が既に起動していて、起動できない
        /// （VOの条件付きコマンドを無効化すると、システム例外が起きると思われる）</summary>
        public static string OMK_CANNOT_LAUNCH_ALREADY_EXP_LAUNCHING =
                            stringLoader.GetString("OMK_CANNOT_LAUNCH_ALREADY_EXP_LAUNCHING");
        /// <summary>「ディスク作成画面」が起動中') </summary>
        public static string OMK_CANNOT_LAUNCH_ALREADY_DISC_AUTHOR_LAUNCHING =
                            stringLoader.GetString("OMK_CANNOT_LAUNCH_ALREADY_DISC_AUTHOR_LAUNCHING");
        /// <summary>Exporterを他アプリケーションが使用していて、起動できない</summary>
        public static string OMK_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING =
                            stringLoader.GetString("OMK_MES_CANNOT_LAUNCH_ANOTHER_PROGRAM_USING");
        /// <summary>CR97 MicroMVから本体操作履歴ファイルをインポートしようとしたら、出すべきMBが出ず、
        /// 引数もおかしかった
        /// </summary>
        public static string IMP_MES_MICROMV_DONT_REGIST_PMB =
                            stringLoader.GetString("IMP_MES_MICROMV_DONT_REGIST_PMB");
        /// <summary>
        /// Holds the text returned for the key "OMK_CANNOT_PLAY_DEVICE", fetched in the same way as
        /// the fields above, and it is the last initializer to run in declaration order. Like every
        /// field here it is public, static and not readonly, so any code may overwrite it at
        /// runtime; dialogs that read it afterwards show the new value rather than the loaded text.
        /// </summary>
        public static string OMK_CANNOT_PLAY_DEVICE =
                            stringLoader.GetString("OMK_CANNOT_PLAY_DEVICE");
    }
}
