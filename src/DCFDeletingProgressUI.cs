/*
 * Shows a progress window while imported contents are removed, and closes it when the removal
 * reports its end. SetImporter must hand over the importer before the window loads. The Loaded
 * handler then resolves the string loader, registers this window as an observer and starts the
 * removal. Importer notifications come in through the OnNotifyStatus overloads. File-removal
 * progress updates the counters and progress bar, and the close notification detaches the
 * observers and closes the window. Until that happens, the deny flag makes OnClosing cancel every
 * other close attempt.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using ImporterWrapper;
using System.Windows.Data;
using System.Windows.Threading;

namespace Importer
{
    /******************************************
     * コンテンツ削除中プログレスバー画面
     * ****************************************/
    public partial class DCFDeletingProgressUI : System.Windows.Window, ImporterWrapper.IDCFCallback
    {
        #region 定数定義
        #region メッセージ

        /// <summary>
        /// メッセージタイトル
        /// </summary>
        private const string MES_TITLE = "IMP_IM-MES5_RES_1";

        private const string MES_FINISH = "IMP_MES_IMPORT_FINISH";

        #endregion

        #endregion

        #region メンバー変数

        /// <summary>
        /// Resolved in the Loaded handler before the observers are attached, so status updates
        /// raised by the removal find it set.
        /// </summary>
        private StringLoader stringLoader;

        /// <summary>   
        /// C-IDCFImporterWrapperクラスのインスタンス
        /// </summary>
        private CIDCFImporterWrapper importer;

        /// <summary>
        /// 画面を閉じられるかどうか
        /// </summary>
        private Boolean m_canClose = true;

        /// <summary>
        /// コンテンツ削除中プログレスバー呈示メッセージのデリゲート
        /// </summary>
        /// <param name="progress"></param>
        private delegate void DelUpdateStatus(ProgressInfo progress);

        /// <summary>
        /// コンテンツ削除中プログレスバー画面終了
        /// </summary>
        /// <param name="error"></param>
        private delegate void DelUpdateStatusClose(ERRORTYPE error);

        /// <summary>
        /// 画面を閉じることを拒否するかどうか
        /// </summary>
        private bool deny = true;
        #endregion

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DCFDeletingProgressUI()
        { 
            this.InitializeComponent();
        }
        /// <summary>
        /// Order matters: the strings are resolved first, then both observers are attached before
        /// RemoveImportedContents starts, so notifications raised during removal reach this window.
        /// If SetImporter was not called first, no removal starts and no close notification will
        /// ever arrive.
        /// </summary>
        private void DCFDeletingProgressUI_Loaded(object sender, RoutedEventArgs e)
        {
            ObjectDataProvider odp = Application.Current.Resources["StringLoaderKey"] as ObjectDataProvider;
            stringLoader = odp.Data as StringLoader;

            #region 削除処理
            if (importer != null)
            {
                importer.CopyAttatchObserver(this);
                importer.AttachPowerObserver(this);
                importer.RemoveImportedContents();
            }
            #endregion

        }

        /// <summary>
        /// Accepts only the first importer given and returns true; any later call returns false and
        /// keeps the existing importer.
        /// </summary>
        public Boolean SetImporter(CIDCFImporterWrapper importer)
        {
            if (this.importer == null)
            {
                this.importer = importer;
                return true;
            }

            return false;
        }

        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="error"></param>
        private void UpdateStatusClose(ERRORTYPE error)
        {
            // Runs the body only on the window's dispatcher thread; a call from any other thread
            // is re-posted at SystemIdle priority with the same error value.
            if (this.Dispatcher.CheckAccess())
            {
                switch (error)
                {
                    // On ER_REMOVED_END a modal warning is shown first, and the window closes only
                    // after the user dismisses it.
                    case ERRORTYPE.ER_REMOVED_END:
                        // Cleared for the duration of the modal box and set again afterwards, so
                        // the close check below proceeds once the box returns.
                        this.m_canClose = false;
                        Util.WriteExceptionInfo("MES-33");
                        OnimushaUICommon.MessageBox.Show(stringLoader.GetString("IMP_MES_CANNOT_DELETE_ORIGINAL_CONTENTS"), stringLoader.GetString("IMP-ENT-02_RES_3_1"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        this.m_canClose = true;
                        break;
                    // Any other error value closes the window straight away without a message.
                    default:
                        break;
                }

                if (this.m_canClose)
                {
                    // Observers are detached before closing so no further notifications reach this
                    // window, and deny is cleared so OnClosing lets this close through.
                    importer.CopyDetatchObserver(this);
                    importer.DetachPowerObserver(this);
                    this.deny = false;
                    this.Close();
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new DelUpdateStatusClose(UpdateStatusClose), error);
            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Resets the wait handle on every close attempt, including the ones cancelled below.
            Util.ReSetOmakaseWaithandle();
            // While deny is still true, every close not started by UpdateStatusClose is cancelled.
            if (deny)
            {
                e.Cancel = true;
            }
            else
            {
                base.OnClosing(e);
            }
        }


        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="error"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, ERRORTYPE error)
        {
            // Only the close-progress notification is acted on; every other type is ignored.
            switch (type)
            {
                case UPDATEINFOTYPE.UD_CLOSE_PROGRESS:
                    this.UpdateStatusClose(error);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="progressInfo"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInfo progressInfo)
        {
            switch (type)
            {
                // Only the file-removal progress notification is acted on; every other type is
                // ignored.
                case UPDATEINFOTYPE.UD_FILE_REMOVE:
                    this.UpdateStatus(progressInfo);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fileName"></param>
        /// <param name="error"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, string fileName, ERRORTYPE error)
        {
        }
        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="percentage"></param>
        /// <param name="error"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, ProgressInTime percentage, ERRORTYPE error)
        {
        }
        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fileInfo"></param>
        /// <param name="error"></param>
        public void OnNotifyStatus(UPDATEINFOTYPE type, CopyFileInfo fileInfo, ERRORTYPE error)
        {
        }

        /// <summary>
        /// This and the other empty overloads satisfy the callback interface; this window ignores
        /// those notification kinds.
        /// </summary>
        public void OnNotifyStatus(stopProgram status)
        {
        }
        /// <summary>
        /// コンテンツ削除中プログレスバー表示メッセージ更新
        /// </summary>
        /// <param name="progress">Progress Info</param>
        private void UpdateStatus(ProgressInfo progress)
        {
            // Same marshalling as UpdateStatusClose: an off-thread call is re-posted to the
            // dispatcher with the same progress object.
            if (this.Dispatcher.CheckAccess())
            {
                this.txtFrameNum.Text = string.Format(stringLoader.GetString("IMP_DCF-03_RES_4"), progress.passedCounts, progress.totalCounts); ;

                // Above 60 the value is split into minutes and leftover seconds, e.g. 125 gives
                // 125 / 60 and 125 % 60, that is 2 and 5 for an integral count. A value of exactly
                // 60 still uses the seconds-only format.
                if (progress.remainedTime > 60)
                {
                    this.txtRemainedTime.Text = string.Format(stringLoader.GetString("IMP_DCF-03_RES_6_1"), (progress.remainedTime / 60), (progress.remainedTime % 60));
                }
                else
                {
                    this.txtRemainedTime.Text = string.Format(stringLoader.GetString("IMP_DCF-03_RES_6_2"), progress.remainedTime.ToString());
                }
                // The bar takes the reported percentage directly, so its range must match the
                // scale of that value.
                this.pbarDeletingProgress.Value = progress.percentage;

            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new DelUpdateStatus(UpdateStatus), progress);
            }
        }        
        #endregion

    }
}
