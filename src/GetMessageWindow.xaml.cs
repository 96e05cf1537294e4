/*
 * Hidden, zero-size WPF window whose native handle receives window messages sent to a running
 * instance. When loaded, it hooks MessageProc into its HwndSource. SetMessageWindowHandle stores
 * the handle through CFileMapWrapper unless a map already exists, and closing the window calls
 * CFileMapWrapper.Release. A WM_COPYDATA message hands its lpData to
 * SingleInstanceManager.SetCommandLine, and WM_USER_ACTIVATE hands it an empty string.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using OnimushaUICommon;
using ImporterWrapper;

namespace Importer
{

    /// <summary>
    /// Windowsのメッセージを受け取るためのWindow
    /// </summary>
    public class GetMessageWindow : Window
    {
        // Window関する定義
        private const Int32 WM_COPYDATA = 0x004A;
        /// <summary>
        /// WM_USER (0x0400) plus one, a private message number. It is internal so other code in the
        /// assembly can use the same value.
        /// </summary>
        internal const Int32 WM_USER_ACTIVATE = 0x0401;

        /// <summary>
        /// initialize
        /// </summary>
        public GetMessageWindow()
        {
            WindowStyle = WindowStyle.None;
            Visibility = Visibility.Hidden;
            this.Height = 0;
            this.Width = 0;
            // int.MinValue puts the window's left edge far outside any screen even if the window
            // becomes visible.
            Left = -2147483648;
            
            Loaded += new RoutedEventHandler(this.GetMessageWindow_Loaded);
        }

        /// <summary>
        /// Window loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetMessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            HwndSource hwndSource = HwndSource.FromHwnd(helper.Handle);
            // No message reaches MessageProc until this hook is added.
            hwndSource.AddHook(new HwndSourceHook(MessageProc));
        }

        /// <summary>
        /// ハンドル情報をメモリーマップに渡す
        /// </summary>
        public void SetMessageWindowHandle()
        {
            // helper.Handle is zero until the native window exists, so a call made before that
            // would store zero.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // 二重起動する場合
            if (CFileMapWrapper.IsFileMapExist())
            {
                return;
            }
            // メモリーマップのクリエイト
            CFileMapWrapper.SetFileMapContent((int)helper.Handle);
        }

        /// <summary>
        /// windowclose時呼ばれます
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            CFileMapWrapper.Release();
            base.OnClosing(e);
        }

        /// <summary>
        /// windowsからの通知を取得する
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr MessageProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_COPYDATA:
                    // For WM_COPYDATA, lParam points to a COPYDATASTRUCT that is valid only during
                    // the message. PtrToStructure copies it into a managed value before the data
                    // is used.
                    WindowManager.COPYDATASTRUCT copyData = new WindowManager.COPYDATASTRUCT();
                    copyData = (WindowManager.COPYDATASTRUCT)(Marshal.PtrToStructure(lParam,
                        typeof(WindowManager.COPYDATASTRUCT)));
                    SingleInstanceManager.GetSingleInstanceManager().SetCommandLine(copyData.lpData);
                    // Only WM_COPYDATA is marked handled. WM_USER_ACTIVATE still goes on to
                    // default processing, and both cases return zero.
                    handled = true;
                    break;
                case WM_USER_ACTIVATE:
                    SingleInstanceManager.GetSingleInstanceManager().SetCommandLine(string.Empty);
                    break;
            }
            return IntPtr.Zero;
        }

    }

}
