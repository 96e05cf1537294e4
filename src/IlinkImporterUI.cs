/*
 * Runs a WPF window that previews video from a device through CILinkImporterWrapper and captures
 * it into a chosen folder, with transport buttons, capture-mode radio buttons, a destination
 * folder list and a volume control. On load, settings are read from RegisterEditor and may be
 * overridden by ImportXmlParser; the saved destination is checked on a background thread; then, on
 * the UI thread, the folder list is filled, the settings are applied to the controls and the
 * device is initialized. The wrapper and the preview host call back through ILinkCallbackRef and
 * IVolumeCallback, and most callbacks are handed to the window's Dispatcher before they touch
 * controls. DeviceStateChanged filters raw codes and updates flags, and
 * cllNotifyDeviceStateChanged then switches the control layouts through the *State helpers. Many
 * bool fields shared by button handlers and callbacks track tape, device and capture state, and
 * closing is refused while a capture runs.
 */
using System;
using System.Threading;
using ImporterWrapper;
using ExporterWrapper;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;

using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Data;

using System.Text.RegularExpressions;

using OnimushaUICommon;
using Importer.Localized;

using System.Windows.Resources;
using FolderSelector;

namespace Importer
{
    public partial class IlinkImporterUI : Window, ILinkCallbackRef, IVolumeCallback
    {

        #region property

        private const string IMP_MES_ILINK_CAMERA_STATE_CHANGED = "IMP_MES_ILINK_CAMERA_STATE_CHANGED";

        /// <summary>
        /// Resource keys passed to stringLoader.GetString. The speaker button's tooltip switches
        /// between these two keys each time m_Muting changes, whether the change comes from the
        /// button, the slider or the host's volume control.
        /// </summary>
        private const string BUTTON_SOUND_TOOLTIP = "IMP_IC-01_TOOLTIP_32_1";

        private const string BUTTON_MUTING_TOOLTIP = "IMP_IC-01_TOOLTIP_32_2";

        /// <summary>
        /// btnStartCapture.Content and its tooltip switch between the START and STOP keys:
        /// StartCapturing sets the stop text, and StopCapturing and the state helpers put the start
        /// text back.
        /// </summary>
        private const string START_CAPTURE_CONTENT = "IMP_IC-01_RES_14_1";

        private const string START_CAPTURE_TOOPTIP = "IMP_IC-01_TOOLTIP_14_1";

        /// <summary>
        /// Tooltip key for the button while a capture is running.
        /// </summary>
        private const string STOP_CAPTURE_CONTENT = "IMP_IC-01_RES_14_2";

        private const string STOP_CAPUURE_TOOPTIP = "IMP_IC-01_TOOLTIP_14_2";

        /// <summary>
        /// Text of the final entry in the destination list. That entry has an empty path, and
        /// selecting it opens the folder picker instead of choosing a destination.
        /// </summary>
        private const string OTHER_SELECT_TEXT = "IMP_DCF-01_RES_23";

        /// <summary>
        /// Format string with one placeholder that receives the free-space text of the selected
        /// drive. It is filled on each destination change and after a capture ends.
        /// </summary>
        private const string DISK_FREE_SPACE = "IMP_IC-01_RES_18";

        private const string PLAY_INFO_TEXT = "IMP_IC-01_RES_34";

        #region message and resource id

        /// <summary>
        /// Topic id and help name passed to Help.ShowHelp. btnHelp_Click looks up the help path
        /// with HelpLoader, and the command handler looks for HELP_NAME plus ".htm" in the
        /// application folder.
        /// </summary>
        private const string HELP_ID = "0130";

        private const string HELP_NAME = "VCImporter";

        private const string MSG_TITTLE = "IMP_IM-MES5_RES_1";

        /// <summary>
        /// Messages shown in txtNonePlayerWindow while the preview is hidden: _1 when
        /// initialization fails or the device is off, _2 when there is no tape, _3 for the
        /// HDV_18M_* modes, _4 after pause, step or slowest forward, and _5 while the tape is
        /// cleaning.
        /// </summary>
        private const string IMP_IC_01_RES_36_1 = "IMP_IC-01_RES_36-1";
        private const string IMP_IC_01_RES_36_2 = "IMP_IC-01_RES_36-2";
        private const string IMP_IC_01_RES_36_3 = "IMP_IC-01_RES_36-3";
        private const string IMP_IC_01_RES_36_4 = "IMP_IC-01_RES_36-4";
        private const string IMP_IC_01_RES_36_5 = "IMP_IC-01_RES_36-5";

        #endregion

        #region const public define property

        /// <summary>
        /// Limit on path length. Without a new folder the destination itself must be shorter than
        /// 236 characters; with one, the destination plus a backslash plus the folder name must be
        /// shorter.
        /// </summary>
        private const uint MAXPATH = 236;    //"folderName\fileName.mp4" file name must 9 characters

        //for "folder.  " and "folder.  \ file.mp4" issue for PMB on vista
        private const string strBlankPoint = ". ";

        #endregion

        #region const public define property
        /// <summary>
        /// Applied in the constructor right after InitializeComponent, so these values override any
        /// size set in markup.
        /// </summary>
        private const int WIDTH = 714;
        private const int HEIGHT = 545;

        /// <summary>
        /// Capture time in minutes for batch capture. The text box handlers, the stepper buttons
        /// and StartCapturing all enforce 1 to 720 inclusive.
        /// </summary>
        private const int MIN_CAPTURE_TIME = 1;
        private const int MAX_CAPTURE_TIME = 720;

        /// <summary>
        /// Volume range for the slider and for clamping values that come from the host's volume
        /// control. 0 is also the preview volume sent to the wrapper while muted.
        /// </summary>
        private const int MIN_VOLUME_VALUE = 0;
        private const int MAX_VOLUME_VALUE = 100;

        /// <summary>
        /// Applied to the slider in LoadInitInfo: arrow keys move it by 1 and page keys by 10.
        /// </summary>
        private const int SLIDER_SMALL_CHANGE = 1;
        private const int SLIDER_LARGE_CHANGE = 10;

        /// <summary>
        /// Pixel width that GetMovieName fits a name into before it cuts the name and adds "...".
        /// </summary>
        private const int MOVIENAMEWIDTH = 270;

        /// <summary>
        /// Codes that the wrapper passes to DeviceStateChanged. They share one int space with the
        /// videoDeviceState* values, the error codes and the power codes, so every value in that
        /// space must stay distinct for the two switch statements to work.
        /// </summary>
        private const int DEVICE_STATE_ON = 257;
        private const int DEVICE_STATE_OFF = 258;
        private const int CAPTURE_FAILED = 259;
        private const int CAPTURE_SUCCESSED = 260;
        /// <summary>
        /// Compared with the result of GetVideoDeviceCapabilities, not with state codes. MMV_MODE
        /// selects MMVState and sets isMMV, HDV_MODE sets isHDV, and any other value is treated as
        /// plain DV.
        /// </summary>
        private const int MMV_MODE = 0x42;
        private const int HDV_MODE = 0x32;

        /// <summary>
        /// Capture error codes. DeviceStateChanged forwards most of them to the UI unchanged;
        /// ERROR_DEVICE_CHANGED is forwarded only while a capture started from the button is
        /// running, and ERROR_DEVICE_REMOVED only sets isDeviceRemove.
        /// </summary>
        private const int ERROR_COPY_PROTECTED = 261;
        private const int ERROR_DEVICE_CHANGED = 262;
        private const int ERROR_DEVICE_REMOVED = 263;
        private const int ERROR_DISK_FULL = 264;
        private const int ERROR_OLDDATE = 265;
        private const int ERROR_UNKNOWN = 272;
        private const int ERROR_STREAM_STOPPED	= 273;
        private const int ERROR_USER_ABORTED	= 274;
        private const int ERROR_VIDEO_STREAM_STOPPED    = 275;
        private const int ERROR_STREAM_NOT_STARTED	    = 276;
        private const int ERROR_FRAME_TOO_MANY_DROPPED  = 277;
        private const int ERROR_FILE_EXIST              = 278;
        private const int ERROR_FRAME_TOO_MANY_DROPPED_DASHVR = 279;
        private const int ERROR_NTSC_AND_PAL_MIXED      = 280;

        /// <summary>
        /// DeviceStateChanged drops this code without forwarding it.
        /// </summary>
        private const int ERROR_TAPE_END                = 281;

        /// <summary>
        /// VTR and CAMERA set isCamera and pick a control layout. CAMMODE_UNKNOWN reaches no
        /// handling branch in either switch.
        /// </summary>
        private const int CAMMODE_VTR           = 288;
        private const int CAMMODE_CAMERA        = 289;
        private const int CAMMODE_UNKNOWN       = 290;
        /// <summary>
        /// TAPE_EXSIT and TAPE_NOT_EXSIT/TAPE_CLEANING set isTapeExist true or false, and
        /// isTapeExist decides whether a later CAMMODE_VTR code is acted on at all.
        /// </summary>
        private const int TAPE_EXSIT            = 291;
        private const int TAPE_NOT_EXSIT        = 292;
        private const int TAPE_UNKNOWN          = 293;
        private const int TAPE_CLEANING         = 294;

        /// <summary>
        /// Power codes. In cllNotifyDeviceStateChanged, PLAY stops playback, CAPTURE stops a
        /// capture, CURRENT closes the window, and PROGRAM stops a capture and then closes it.
        /// </summary>
        private const int POWER_PLAY            = 0x201;
        private const int POWER_CAPTURE         = 0x202;
        private const int POWER_CURRENT = 0x203;
        private const int POWER_PROGRAM = 0x204;
        
        /// <summary>
        /// Both codes are ignored in both switches.
        /// </summary>
        private const int NORMAL_SIZE = 0x205;
        private const int WIDE_SIZE = 0x206;

        /// <summary>
        /// These update preview visibility unless hdvMode is one of the HDV_18M_* modes, in which
        /// case the preview stays hidden.
        /// </summary>
        private const int STREAM_START = 0x207;
        private const int STREAM_STOP = 0x208;

        /// <summary>
        /// When no capture is running, cllNotifyDeviceStateChanged reruns InitiLink for this code,
        /// which rebuilds the preview host and the volume settings.
        /// </summary>
        private const int COPUTER_RESUME = 521;
        #endregion

        #region error state define property
        /// <summary>
        /// DeviceStateChanged maps both of these codes onto ERROR_UNKNOWN, so they share its
        /// message and stop handling.
        /// </summary>
        const int ERROR_FOLDER_READ_ONLY = 0x400;
        const int ERROR_DESTINATION_LOST = 0x401;

        #endregion

        #region const define

        //IEEE 1394 Device States
        const int videoDeviceStateError = 0;
        /// <summary>
        /// Transport states reported as raw ints by DeviceStateChanged. Pause, slowest forward and
        /// step forward are forwarded only when isHDV is set; the other listed states are always
        /// forwarded.
        /// </summary>
        const int videoDeviceStatePlay = 1;
        const int videoDeviceStatePause = 2;
        const int videoDeviceStateStop = 3;
        const int videoDeviceStateRecord = 4;
        const int videoDeviceStateRecordPause = 5;
        const int videoDeviceStateFastReverse = 6;
        const int videoDeviceStateFastForward = 7;
        const int videoDeviceStatePlayFastestForward = 8;
        const int videoDeviceStatePlaySlowestForward = 9;
        const int videoDeviceStatePlayFastestReverse = 10;
        const int videoDeviceStatePlaySlowestReverse = 11;
        const int videoDeviceStateStepForward = 12;
        const int videoDeviceStateStepReverse = 13;
        const int videoDeviceStatePlayForward = 14;
        const int videoDeviceStatePlayReverse = 15;
        const int videoDeviceStatePlayFastForward = 16;
        const int videoDeviceStatePlayFastReverse = 17;
        #endregion

        #endregion
        
        #region private field

        /// <summary>
        /// Ticks once a second. callNotifyTimeFinish counts the ticks, but the timer is started
        /// only for batch capture in camera mode; other batch captures give the minutes to
        /// StartBatchCapturing instead.
        /// </summary>
        private System.Timers.Timer captureTimer;
        /// <summary>
        /// Ticks every 100 ms once InitiLink succeeds, refreshing the timecode text through
        /// callNotifyTimeCodeView. OnClosing stops it.
        /// </summary>
        private System.Timers.Timer timeCodeTimer;
        /// <summary>
        /// Taken from the application resource "StringLoaderKey" in the Loaded handler. It must be
        /// set before NotTapeState or any other helper that calls GetString runs.
        /// </summary>
        private StringLoader stringLoader;
        /// <summary>
        /// When the window is started by ImporterStarupOperator.PMB, a destination whose
        /// FolderLevel is below 3 forces the new-folder checkbox on and refuses to let it be
        /// cleared.
        /// </summary>
        private const int PMB_FOLDER_MIN_LEBEL = 3;
        /// <summary>
        /// Capture mode as an int of HOWTO_CAPTURE. It is read in InitPrivateVariable, applied to
        /// the radio buttons in LoadInitInfo and read back from them in SaveLastSetInfo.
        /// </summary>
        private int m_HowToCapture;
        private int m_IsCaptureFromHead;
        /// <summary>
        /// Minutes loaded at startup, 60 when nothing is stored. TextChanged restores the box to
        /// this value on invalid input; it changes again only in SaveLastSetInfo.
        /// </summary>
        private int m_CapturingTime = 60;
        /// <summary>
        /// Compared with WHETHER.MUTING and NOTMUTING. While muted, the preview volume sent to the
        /// wrapper is 0 but the slider keeps its value, so unmuting can send the slider value
        /// again.
        /// </summary>
        private int m_Muting;
        private int m_Volume;
        /// <summary>
        /// 1 means create a new folder under the destination; the default applies when neither the
        /// registry nor the parser gives a value.
        /// </summary>
        private int m_IsCreateFolder = 1;
        /// <summary>
        /// Index of the last real destination in the combo box, never the final picker entry. It is
        /// restored when the picker is cancelled and is the fallback selection when the saved path
        /// does not exist.
        /// </summary>
        private int m_ComboBoxCurrentIndex = 1;
        private videoDeviceHdvMode hdvMode;
        /// <summary>
        /// Reserved space in megabytes. StartCapturing refuses when free bytes are at or below
        /// value × 1024 × 1024; the default 512 gives 536,870,912 bytes.
        /// </summary>
        private double m_ReservedDiskSize = 512;
        
        /// <summary>
        /// Hosts the native preview window and its volume control. It is rebuilt on each successful
        /// InitiLink, and its pVolumeControl is used only when isInitSuccess is true.
        /// </summary>
        private CPreviewHwndHost host;
        /// <summary>
        /// Last state read from the wrapper. CAMCORDER_IN_STOP or CAMCORDER_IN_ERROR hides the
        /// preview and any other state shows it.
        /// </summary>
        private videoDeviceState deviceState;

        /// <summary>
        /// Created in the Loaded handler and released in OnClosing by DetachNotify,
        /// UninitializeVideoDevice and Destroy, in that order.
        /// </summary>
        private CILinkImporterWrapper iLinkImporter;

        /// <summary>
        /// Created anew each time the final picker entry is selected and shown as a modal dialog
        /// owned by this window.
        /// </summary>
        private FolderSelectorProxy folderSelector;
        /// <summary>
        /// Items source of the destination combo box. Its last item is always the picker entry with
        /// an empty path; special folders, watched folders and added folders come before it.
        /// </summary>
        private LoadDestinationFolders loadDestinationFolders;

        private int m_ElapsedSeconds;
        /// <summary>
        /// Batch minutes parsed from the text box in StartCapturing. They are passed to
        /// StartBatchCapturing, or multiplied by 60 to get the tick count for the camera timer.
        /// </summary>
        private uint iCapturingTime;
        // video file info variables
        private int splitFileCount = 0;
        /// <summary>
        /// splitFileCount counts onNotifyCreateCaptureFile calls and notifysplitFileCount holds the
        /// last onNotifyFileCount value. Equal counts are one of the two conditions that bring up
        /// the split notice after an auto capture.
        /// </summary>
        private uint notifysplitFileCount = 0;

        /// <summary>
        /// Set by CAMMODE codes. In camera mode the timecode is blank, the transport buttons are
        /// disabled, auto capture is refused, and batch capture runs against captureTimer.
        /// </summary>
        private bool isCamera;
        /// <summary>
        /// Result of InitializeVideoDevice. It guards every access to host.pVolumeControl and the
        /// device stop steps in OnClosing.
        /// </summary>
        private bool isInitSuccess = false;

        // flags
        private bool isMMV;
        /// <summary>
        /// isMMV and isHDV are set together from the capabilities value in CAMMODE_VTR handling.
        /// isMMV disables step and slow reverse, and isHDV enables the HDV-only state codes and the
        /// hidden preview after paused steps.
        /// </summary>
        private bool isHDV;

        /// <summary>
        /// Set when a device change is forwarded during a capture and cleared by the next
        /// CAPTURE_SUCCESSED.
        /// </summary>
        private bool isDeviceChanged = false;
        /// <summary>
        /// True only after a CAPTURE_SUCCESSED while the device is on, and reset to false by
        /// StartCapturing. It suppresses the device-removed message for a capture that already
        /// finished.
        /// </summary>
        private bool isSuccess;
        /// <summary>
        /// False after the last selection failed the PMB folder-level check. LoadInitInfo then
        /// forces the new-folder checkbox on.
        /// </summary>
        private bool isPMBSupportedPath = true;
        /// <summary>
        /// Set by DEVICE_STATE_OFF and ERROR_DEVICE_REMOVED and cleared by DEVICE_STATE_ON and a
        /// capture start. While set, CAPTURE_SUCCESSED is dropped and STREAM_STOP leaves the
        /// preview alone.
        /// </summary>
        private bool isDeviceRemove;
        /// <summary>
        /// Both flags are set at capture start and cleared at every capture end. POWER_CAPTURE
        /// clears the first flag before testing the second, so only isDeviceCaptruringForPower
        /// decides whether it shows the removed-device message.
        /// </summary>
        private bool isDeviceCaptruring = false;
        private bool isDeviceCaptruringForPower = false;
        /// <summary>
        /// DEVICE_STATE_OFF is acted on only while this is true, so repeated off codes give one
        /// notification. POWER_CURRENT clears it as well.
        /// </summary>
        private bool isDeviceStateOn;
        /// <summary>
        /// Set by the pause button and by the HDV pause code, and cleared by play, stop and fast
        /// buttons. With isHDV, a step or slow forward hides the preview and shows the _4 message.
        /// </summary>
        private bool isHDVPause;
        /// <summary>
        /// Set when the device reports an HDV_18M_* mode. After that, each transport state code
        /// that reaches the UI makes the window call Stop on the wrapper.
        /// </summary>
        private bool isHDVAutoMode;
        /// <summary>
        /// Tracks TAPE_EXSIT versus TAPE_NOT_EXSIT/TAPE_CLEANING, and gates CAMMODE_VTR,
        /// STREAM_START and the camera-mode preview.
        /// </summary>
        private bool isTapeExist;
        /// <summary>
        /// isPlay lets a pause enable stepping; isStop makes the slow buttons ignore clicks.
        /// </summary>
        private bool isPlay = false;
        private bool isStop;
        /// <summary>
        /// Set by ERROR_OLDDATE so that the next CAPTURE_SUCCESSED is dropped once instead of
        /// showing a completion message.
        /// </summary>
        private bool isOldDate = false;
        /// <summary>
        /// Set when the device stops during a capture and cleared by a play state. In a
        /// device-change with hand capture, it ends the handling before any message.
        /// </summary>
        private bool isStopState = false;
        /// <summary>
        /// The step buttons ignore clicks unless a pause after play set this. MMV devices, play,
        /// stop, fast and slow actions all clear it.
        /// </summary>
        private bool isStepEnable = false;
        /// <summary>
        /// Set by the slowest-forward state so that the next STREAM_STOP outside a capture is
        /// consumed once without hiding the preview.
        /// </summary>
        private bool isSlowestForward;
        /// <summary>
        /// Records whether the running capture started in camera mode. A device-change notice
        /// during such a capture is consumed once without a message.
        /// </summary>
        private bool isCameraImport;

        /// <summary>
        /// True while LoadInitInfo sets the slider, so sliderVolumeSize_ValueChanged neither
        /// unmutes nor sends the loaded value to the wrapper.
        /// </summary>
        private bool isInitSlider;

        // 分割检测
        private bool isFrameDropped = false;
        /// <summary>
        /// Set and counted by onNotifyCaptureSplit, and reset at each capture start. More than one
        /// split is one of the two conditions for the split notice.
        /// </summary>
        private bool isFileCaptureSplit;
        private int captureSplitCount = 0;

        /// <summary>
        /// Path read from the registry or the parser. LoadDestinationFolder matches it against the
        /// list ignoring case and surrounding blanks, and SaveLastSetInfo replaces it with the
        /// current selection.
        /// </summary>
        private string strDestinationFolder;
        /// <summary>
        /// OnStateChanged disables this window while the importer is shown normally, and enables
        /// and minimizes it when the importer is minimized.
        /// </summary>
        private nint parentWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Set by a Shift key down and cleared by a Shift key up in the capture time box; while
        /// set, digit keys are blocked so shifted symbols cannot be typed.
        /// </summary>
        private bool isShift;

        /// <summary>
        /// True from a successful StartCapturing until StopCapturing, StopCapturingState or
        /// NotTapeState. It turns the start button into a stop button and makes OnClosing refuse to
        /// close.
        /// </summary>
        private bool isClickedBtnStartImporter;
        /// <summary>
        /// Set when a capture starts under ImporterStarupOperator.PMB. While it is true, the state
        /// helpers leave the destination and new-folder controls as they are instead of enabling
        /// them.
        /// </summary>
        private bool isPMBbtnStartImporter;
        /// <summary>
        /// Assigned from GetCamcorderMode on each start or stop click.
        /// </summary>
        private camcorderMode capturingMode;

        /// <summary>
        /// Routed commands bound in markup. Their handlers move focus to the new-folder box or open
        /// help.
        /// </summary>
        public static RoutedCommand txtGreateNewFolderGetFocusCommand = new RoutedCommand("txtGreateNewFolder", typeof(IlinkImporterUI));
        public static RoutedCommand btnHelpGetFocusCommand = new RoutedCommand("btnHelp", typeof(IlinkImporterUI));
        /// <summary>
        /// Exposed through IsAutoPlay and DeviceDisk for the code that creates the window.
        /// </summary>
        private bool isAutoPlay;
        private string deviceDisk;

        #endregion
        
        #region public property

        public bool IsAutoPlay
        {
            get { return isAutoPlay; }
            set { isAutoPlay = value; }
        }

        public string DeviceDisk
        {
            get { return deviceDisk; }
            set { deviceDisk = value; }
        }

        /// <summary>
        /// Handle of the owner window, which the creator must set for OnStateChanged to enable,
        /// disable or minimize it.
        /// </summary>
        public nint ParentWindowHandle
        {
            get { return parentWindowHandle; }
            set { parentWindowHandle = value; }
        }
        #endregion

        /// <summary>
        /// Cuts a name to about MOVIENAMEWIDTH pixels and adds "...". Names of fewer than 3
        /// characters are returned unchanged. The search starts at the middle, at the prefix of
        /// Length/2 + 1 characters, and moves down if that prefix is too wide or up if it fits,
        /// measuring each prefix with GetCharWidth.
        /// </summary>
        private string GetMovieName(string str)
        {
            if (str.Length < 3) {
                return str;
            }
            int w_Width = 0;
            // For a 10-character name this measures the first 6 characters. If they exceed 270
            // pixels, prefixes of 5, 4 and so on are tried; otherwise prefixes of 7 to 10 are
            // tried.
            w_Width = GetCharWidth(str.Substring(0, str.Length / 2 + 1));
            if (w_Width > MOVIENAMEWIDTH)
            {              
                // Returns the longest prefix shorter than 270 pixels plus "...". If even one
                // character is too wide, the loop ends and the full name is returned.
                for (int i = str.Length / 2; i > 0; i--) {
                    int w_tempWidth = GetCharWidth(str.Substring(0, i));
                    if (w_tempWidth < MOVIENAMEWIDTH) {
                        return str.Substring(0, i) + "...";
                    }
                }
            }
            else
            {              
                if (w_Width < MOVIENAMEWIDTH) {
                    // Returns the prefix just before the first one wider than 270 pixels, plus
                    // "...". If every prefix fits, the whole name is returned without dots.
                    for (int i = str.Length / 2 + 2; i <= str.Length; i++) {
                        int w_tempWidth = GetCharWidth(str.Substring(0, i));
                        if (w_tempWidth > MOVIENAMEWIDTH) {
                            return str.Substring(0, i - 1) + "...";
                        }
                    }
                        return str;
                }
                else {
                    return str;
                }
            }            
            return str;
        }

        /// <summary>
        /// Measures text in pixels with GDI+, using the combo box's font family and its size
        /// truncated to an int, so 12.5 becomes 12. A throwaway WinForms control supplies the
        /// Graphics object, and each call creates and disposes all three objects.
        /// </summary>
        private int GetCharWidth(string text)
        {
            using (System.Windows.Forms.Control w_Control = new System.Windows.Forms.Control())
            using (System.Drawing.Graphics w_Graphics = w_Control.CreateGraphics())
            using (System.Drawing.Font w_Font = new System.Drawing.Font(this.cboDestinationFolder.FontFamily.Source, (float)(int)this.cboDestinationFolder.FontSize))
            {
                // MeasureString returns a float width, and the cast drops the fraction.
                return (int)w_Graphics.MeasureString(text, w_Font).Width;
            }
        }
        #region public function
        /// <summary>
        /// Window size is fixed in code; everything else is set up in the Loaded handler.
        /// </summary>
        public IlinkImporterUI()
        {
            this.InitializeComponent();
            this.Width = WIDTH;
            this.Height = HEIGHT;
        }
        #endregion

        #region Window event garrison functions

        /// <summary>
        /// Sets up timers, strings and the wrapper, then disables the destination and volume
        /// controls until LoadDestinationFolder enables them. Device initialization waits until the
        /// folder list is loaded, through CheckPath, LoadDestinationFolder and ContinueLoaded.
        /// </summary>
        private void IlinkImporterUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Both timers are created before any device callback can stop or start them; the
            // elapsed handlers hand their work to the dispatcher because System.Timers.Timer
            // raises Elapsed on a thread-pool thread.
            captureTimer = new System.Timers.Timer();
            captureTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            captureTimer.Interval = 1000; // elapses every second

            timeCodeTimer = new System.Timers.Timer();
            timeCodeTimer.Elapsed += new ElapsedEventHandler(OnTimeCodeEvent);
            timeCodeTimer.Interval = 100;

            // Must come before NotTapeState below, which reads button text through stringLoader.
            this.stringLoader = (StringLoader)(Application.Current.Resources["StringLoaderKey"] as ObjectDataProvider).Data;
            this.iLinkImporter = new CILinkImporterWrapper();
            // From here on the wrapper can call DeviceStateChanged and the other callback methods
            // on this window; OnClosing detaches it first.
            this.iLinkImporter.AttachNotify(this);

            // Fills the setting fields, including strDestinationFolder, which
            // LoadDestinationFolder later needs.
            this.InitPrivateVariable();
            this.NotTapeState();
            this.cboDestinationFolder.IsEnabled = false;
            this.chkIsGreateNewFolder.IsEnabled = false;
            this.btnTrumpet.IsEnabled = false;
            this.sliderVolumeSize.IsEnabled = false;
            // Returns at once; the folder list and the device setup arrive later through the
            // dispatcher.
            this.CheckPath();
        }

        /// <summary>
        /// Second half of loading, always run from the finally block of LoadDestinationFolder. It
        /// applies the settings to the controls before InitiLink, so on the first run isInitSuccess
        /// is still false and LoadInitInfo skips the host volume calls.
        /// </summary>
        private bool ContinueLoaded()
        {
            LoadInitInfo();
            InitiLink();

            // Runs after the combo selection has already filled txtNewFolderName through
            // BuildFolderName, so a folder name from the parser replaces that default.
            if (ImportXmlParser.Parser != null && !string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName))
            {
                this.txtNewFolderName.Text = ImportXmlParser.Parser.FolderName;
            }

            return true;
        }

        private delegate bool delegateLoadDestinationFolder();

        /// <summary>
        /// Runs on the background thread. The result of PathExists is discarded; the call only has
        /// to return before LoadDestinationFolder is queued at Send priority. If it throws, nothing
        /// is queued, so the controls stay disabled and ContinueLoaded does not run.
        /// </summary>
        private void CheckPathThread()
        {
            try
            {
                DiskInfoManager.PathExists(this.strDestinationFolder);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new delegateLoadDestinationFolder(LoadDestinationFolder));
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Starts CheckPathThread as a background thread so the path check does not block the UI
        /// thread and does not keep the process alive on exit.
        /// </summary>
        private void CheckPath()
        {
            try
            {
                Thread thread = new Thread(new ThreadStart(CheckPathThread));
                thread.IsBackground = true;
                thread.Priority = ThreadPriority.Normal;
                thread.Start();
            }
            catch
            {
            }
        }

        private void IlinkImporterUI_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closing is refused while a capture started from the button is running. Otherwise it
        /// stops the timecode timer and the device, reports completion to Util when the parser has
        /// no error type, detaches callbacks, releases the wrapper, saves settings and shuts the
        /// application down. Any exception ends the sequence silently.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // e.Cancel keeps the window open, so the user has to stop the capture first; the
                // message box is modal to this window.
                if (this.isClickedBtnStartImporter)
                {
                    this.Activate();
                    Util.WriteExceptionInfo("MES-61");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_QUIT_DURING_CAPTURING, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    e.Cancel = true;
                    return;  
                }                                
                if (this.isInitSuccess)
                {
                    this.timeCodeTimer.Stop();
                    this.iLinkImporter.Stop();

                    if (isClickedBtnStartImporter)
                    {
                        this.iLinkImporter.StopCapturing();
                    }

                    // FinishImporter is called only when a parser exists and its ErrorType is
                    // empty.
                    if (ImportXmlParser.Parser != null && String.IsNullOrEmpty(ImportXmlParser.Parser.ErrorType))
                    {
                        Util.FinishImporter();
                    }
                }
                // Detaching first means no further callback reaches the window while the device is
                // being uninitialized; the UI thread then waits one second before
                // UninitializeVideoDevice and Destroy.
                this.iLinkImporter.DetachNotify();
                Thread.Sleep(1000);
                this.iLinkImporter.UninitializeVideoDevice();
                this.iLinkImporter.Destroy();
                // Settings are saved after the wrapper is destroyed, from the current control
                // values.
                SaveLastSetInfo();
                Application.Current.Shutdown();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the controls back into the setting fields and writes them to the registry. All
        /// parsing happens before the first Write, so a missing selection or a non-numeric capture
        /// time skips every write. If no radio button is checked, m_HowToCapture keeps its earlier
        /// value.
        /// </summary>
        private void SaveLastSetInfo()
        {
            try
            {
                // Only one radio button can be checked, so at most one of the three assignments
                // takes effect.
                if (rdoIsAutoCapture.IsChecked == true && rdoIsAutoCapture.IsChecked != null)
                {
                    this.m_HowToCapture = (int)HOWTO_CAPTURE.AUTO_CAPTURE;
                }
                if (rdoIsSetBatchTime.IsChecked == true && rdoIsSetBatchTime.IsChecked != null)
                {
                    this.m_HowToCapture = (int)HOWTO_CAPTURE.SET_CAPTURING_TIME;
                }
                if (rdoIsHandCapture.IsChecked == true && rdoIsHandCapture.IsChecked != null)
                {
                    this.m_HowToCapture = (int)HOWTO_CAPTURE.HAND_CAPTURE;
                }
                if (chkIsRewindTape.IsChecked == true && chkIsRewindTape.IsChecked != null)
                {
                    this.m_IsCaptureFromHead = 1;
                }
                else
                {
                    this.m_IsCaptureFromHead = 0;
                }
                if (chkIsGreateNewFolder.IsChecked == true && chkIsGreateNewFolder.IsChecked != null)
                {
                    this.m_IsCreateFolder = 1;
                }
                else {
                    this.m_IsCreateFolder = 0;
                }
                // The picker entry has an empty path, so that entry could be saved if it were the
                // selection; the selection handler normally moves away from it.
                this.strDestinationFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                this.m_Volume = (int)sliderVolumeSize.Value;
                // The text box is kept numeric by TextChanged, but the empty string is possible
                // only briefly inside that handler.
                this.m_CapturingTime = int.Parse(this.txtSetCapturingTime.Text);

                // Capture options are stored under the iLINK module, while Muting and Volume below
                // are stored under Common.
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.HowToCapture.ToString(), this.m_HowToCapture);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.CaptureFromHead.ToString(), this.m_IsCaptureFromHead);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.CapturingTime.ToString(), this.m_CapturingTime);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.CreateFolder.ToString(), this.m_IsCreateFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.DestinationFolder.ToString(), this.strDestinationFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, IlinkRegisterItem.Muting.ToString(), this.m_Muting);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, IlinkRegisterItem.Volume.ToString(), this.m_Volume);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Initializes the device and, on success, builds the preview host over borderPlayerWindow
        /// at its current position and size. The border must already be laid out, since ActualWidth
        /// and ActualHeight set the host size. It is called on load, DEVICE_STATE_ON and
        /// COPUTER_RESUME, and each call replaces the border's child with a new host.
        /// </summary>
        private bool InitiLink()
        {
            try
            {
                // On failure the preview area shows the _1 message and all transport and capture
                // controls stay disabled.
                this.isInitSuccess = this.iLinkImporter.InitializeVideoDevice();

                if (!this.isInitSuccess)
                {                    
                    this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_1);
                    this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                    this.borderPlayerWindow.Visibility = Visibility.Hidden;
                    this.NotTapeState();
                    return false;
                }
                // The timecode timer starts only after a successful initialization, so OnClosing
                // stops it only when isInitSuccess is true.
                this.gridNonePlayerWindow.Visibility = Visibility.Hidden;
                this.borderPlayerWindow.Visibility = Visibility.Visible;
                this.timeCodeTimer.Start();

                int w_Height = (int)this.borderPlayerWindow.ActualHeight;
                int w_Width = (int)this.borderPlayerWindow.ActualWidth;
                // Position of the border relative to the window's parent element, passed to the
                // host constructor as its origin.
                Point point = this.borderPlayerWindow.TranslatePoint(new Point(), (UIElement)this.Parent);

                this.host = new CPreviewHwndHost((int)point.X, (int)point.Y, w_Width, w_Height);
                this.borderPlayerWindow.Child = this.host;
                this.host.SetManagedClass(this.iLinkImporter);
                this.host.SetWindowToHandler();
                this.host.SetIlinkFlag(true);
                // The host reports volume and mute changes back through OnNotifyVolumeChange and
                // OnNotifyVolumeStatus.
                this.host.SetVolumnCallback(this);

                uint volumn = 0;

                // Muted sends 0 to the wrapper; otherwise the slider value, 0 to 100, is sent as a
                // uint.
                if (this.m_Muting == (int)WHETHER.MUTING)
                {
                    this.iLinkImporter.SetPreviewVolume(MIN_VOLUME_VALUE);
                }
                else
                {
                    volumn = (uint)this.sliderVolumeSize.Value;
                    this.iLinkImporter.SetPreviewVolume(volumn);
                }                          

                // The preview is shown for any state except stop or error.
                this.deviceState = this.iLinkImporter.GetDeviceState();
                if (this.deviceState == videoDeviceState.CAMCORDER_IN_STOP
                    || this.deviceState == videoDeviceState.CAMCORDER_IN_ERROR)
                {
                    this.StopState();
                }
                else
                {
                    this.PlayState();
                }

                // Transport and capture controls stay disabled even with a live preview until a
                // tape or camera mode code arrives and picks a layout.
                this.NotTapeState();                
                this.isDeviceStateOn = true;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the setting fields from the registry and then lets ImportXmlParser override them.
        /// ImportType maps "auto" to "0", "assignmentTime" to "2" and any other non-empty value to
        /// "1". ImportOption becomes the rewind flag for "0" or the minutes for "2". Values that
        /// stay null leave the field defaults; values must be numeric strings, since int.Parse and
        /// double.Parse throw otherwise and nothing here catches them.
        /// </summary>
        private void InitPrivateVariable()
        {
            string how = null;
            string capturingTime = null;
            string fromHead = null;
            string createFolder = null;
            string strfoldname = null;
            string strmuting = null;
            string volumeSize = null;
            string reservedDiskSize = null;

            // A null result means the key is absent.
            how = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.HowToCapture.ToString());
            capturingTime = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.CapturingTime.ToString());
            fromHead = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.CaptureFromHead.ToString());
            createFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.CreateFolder.ToString());
            strfoldname = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.iLINK, IlinkRegisterItem.DestinationFolder.ToString());
            strmuting = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, IlinkRegisterItem.Muting.ToString());
            volumeSize = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, IlinkRegisterItem.Volume.ToString());
            reservedDiskSize = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, IlinkRegisterItem.ReservedDiskSize.ToString());

            // Parser values replace registry values only when they are non-empty.
            if (ImportXmlParser.Parser != null)
            {
                ImportXmlParser parser = ImportXmlParser.Parser;

                if (!string.IsNullOrEmpty(parser.DestinationPath))
                {
                    strfoldname = parser.DestinationPath;
                }
                if (!string.IsNullOrEmpty(parser.CreateNewFolder))
                {
                    createFolder = parser.CreateNewFolder;
                }

                if (!string.IsNullOrEmpty(parser.ImportType))
                {
                    if (parser.ImportType == "auto")
                    {
                        how = "0";
                    }
                    else if (parser.ImportType == "assignmentTime")
                    {
                        how = "2";
                    }
                    else
                    {
                        how = "1";
                    }
                    // For ImportType "auto" with option "1", fromHead becomes "1", and
                    // LoadInitInfo compares that value with WHETHER.CAPTUREFROMHEAD.
                    if (!string.IsNullOrEmpty(parser.ImportOption) && how == "0")
                    {
                        fromHead = parser.ImportOption;
                    }
                    if (!string.IsNullOrEmpty(parser.ImportOption) && how == "2")
                    {
                        capturingTime = parser.ImportOption;
                    }
                }
            }

            // With no stored values at all, the fields keep 60 minutes, create-folder 1, reserved
            // 512 MB, and 0 for mode, rewind, muting and volume.
            if (how != null)
            {
                this.m_HowToCapture = int.Parse(how);
            }
            if (capturingTime != null)
            {
                this.m_CapturingTime = int.Parse(capturingTime);
            }
            if (fromHead != null)
            {
                this.m_IsCaptureFromHead = int.Parse(fromHead);
            }
            if (createFolder != null)
            {
                this.m_IsCreateFolder = int.Parse(createFolder);
            }
            if (strfoldname != null)
            {
                this.strDestinationFolder = strfoldname;
            }
            if (strmuting != null)
            {
                this.m_Muting = int.Parse(strmuting);
            }
            if (volumeSize != null)
            {
                this.m_Volume = int.Parse(volumeSize);
            }
            if (reservedDiskSize != null)
            {
                this.m_ReservedDiskSize = double.Parse(reservedDiskSize);
            }
        }

        /// <summary>
        /// Pushes the setting fields into the controls. Any exception returns false with the
        /// controls partly set. The slider's value is assigned before its range is set, all inside
        /// the isInitSlider bracket.
        /// </summary>
        private bool LoadInitInfo()
        {
            try
            {
                // Keeps sliderVolumeSize_ValueChanged from acting on the value set below.
                isInitSlider = true;

                if (this.m_HowToCapture == (int)HOWTO_CAPTURE.AUTO_CAPTURE)
                {
                    this.rdoIsAutoCapture.IsChecked = true;
                }
                else if (this.m_HowToCapture == (int)HOWTO_CAPTURE.HAND_CAPTURE)
                {
                    this.rdoIsHandCapture.IsChecked = true;
                }
                else if (this.m_HowToCapture == (int)HOWTO_CAPTURE.SET_CAPTURING_TIME)
                {
                    this.rdoIsSetBatchTime.IsChecked = true;
                }

                if (this.m_IsCaptureFromHead == (int)WHETHER.CAPTUREFROMHEAD)
                {
                    this.chkIsRewindTape.IsChecked = true;
                }
                else
                {
                    this.chkIsRewindTape.IsChecked = false;
                }
                if (this.m_IsCreateFolder == (int)WHETHER.CREATEFOLDER)
                {
                    this.chkIsGreateNewFolder.IsChecked = true;
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.chkIsGreateNewFolder.IsChecked = false;
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;
                }

                if (m_Muting == (int)WHETHER.MUTING)
                {
                    this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_MUTING_TOOLTIP);
                    this.imageMuting.Visibility = Visibility.Visible;
                    this.imageSpeaker.Visibility = Visibility.Hidden;
                    // Only on a later call, after a successful InitiLink, is there a host to mute.
                    if (this.isInitSuccess)
                    {                         
                        this.host.pVolumeControl.SetMute(true);
                    }
                }
                else
                {
                    this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
                    this.imageMuting.Visibility = Visibility.Hidden;
                    this.imageSpeaker.Visibility = Visibility.Visible;
                    if (this.isInitSuccess)
                    {                        
                        this.host.pVolumeControl.SetMute(false);
                    }
                }
                if (this.isInitSuccess)
                {
                    this.host.pVolumeControl.SetVolume(this.m_Volume);
                }
                // Setting the slider raises ValueChanged, which returns at once because
                // isInitSlider is true.
                this.sliderVolumeSize.Value = this.m_Volume;
                this.txtSetCapturingTime.Text = this.m_CapturingTime.ToString();
                this.btnStartCapture.Content = this.stringLoader.GetString(START_CAPTURE_CONTENT);

                // The range 0 to 100 matches the clamp in callNotifyVolumeChange.
                this.sliderVolumeSize.Minimum = MIN_VOLUME_VALUE;
                this.sliderVolumeSize.Maximum = MAX_VOLUME_VALUE;
                this.sliderVolumeSize.SmallChange = SLIDER_SMALL_CHANGE;
                this.sliderVolumeSize.LargeChange = SLIDER_LARGE_CHANGE;

                // From here on, slider moves unmute and send volume to the wrapper.
                isInitSlider = false;

                //check when PMB start
                if (!isPMBSupportedPath)
                {
                    // The earlier destination selection may have failed the PMB folder-level
                    // check, so the checkbox is forced on here after the saved setting was
                    // applied.
                    this.chkIsGreateNewFolder.IsChecked = true;
                }

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Runs on the UI thread after CheckPathThread. It enables the controls that Loaded
        /// disabled and builds the destination list in this order: picture and video special
        /// folders, watched folders, then the picker entry. It selects the saved path, which fires
        /// the selection handler, and its finally block always runs ContinueLoaded.
        /// </summary>
        private bool LoadDestinationFolder()
        {
            try
            {
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;
                this.btnTrumpet.IsEnabled = true;
                this.sliderVolumeSize.IsEnabled = true;

                // Binding before adding means each Add shows up in the combo box, so Items.Count
                // below equals the list count.
                this.loadDestinationFolders = new LoadDestinationFolders();
                Binding myBinding = new Binding();

                myBinding.Source = this.loadDestinationFolders;
                BindingOperations.SetBinding(this.cboDestinationFolder, ComboBox.ItemsSourceProperty, myBinding);

                // If the special folders cannot be read, the list starts with the watched folders.
                FetchSpecialFolder w_FetchSpeciaFolder = new FetchSpecialFolder();
                if (w_FetchSpeciaFolder.FetchSpecialFolderInfo())
                {
                    this.loadDestinationFolders.Add(new LoadDestinationFolder(w_FetchSpeciaFolder.PICTUREFOLDERNAME, w_FetchSpeciaFolder.PICTUREFOLDERPATH, w_FetchSpeciaFolder.PICTUREICON));
                    this.loadDestinationFolders.Add(new LoadDestinationFolder(w_FetchSpeciaFolder.VIDEOFOLDERNAME, w_FetchSpeciaFolder.VIDEOFOLDERPATH, w_FetchSpeciaFolder.VIDEOICON));
                }

                System.Collections.ArrayList watchedPath = FolderWatcherMananger.GetWatchedFolder();
                foreach (object each in watchedPath)
                {
                    string path = each as string;
                    // Watched folders use the path as both name and display text, and get the icon
                    // of the path.
                    LoadDestinationFolder folder = new LoadDestinationFolder(path, path, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(path, false).ToBitmap()));
                    folder.IsWatched = true;
                    this.loadDestinationFolders.Add(folder);
                }

                // The picker entry must stay last: the selection handler treats the last index as
                // "open the picker".
                this.loadDestinationFolders.Add(new LoadDestinationFolder(this.stringLoader.GetString(OTHER_SELECT_TEXT), "", null));


                // count includes the picker entry, so count - 1 is the position before it.
                int count = this.cboDestinationFolder.Items.Count;
                if (this.strDestinationFolder != null)
                {
                    System.Collections.IEnumerator myEnumerator = loadDestinationFolders.GetEnumerator();
                    int foundIndex = -1;
                    int index = -1;
                    while (myEnumerator.MoveNext()) {
                        index ++;
                        LoadDestinationFolder loadDesFolder = (LoadDestinationFolder)myEnumerator.Current;
                        // The comparison ignores case and surrounding blanks, so "d:\video "
                        // matches "D:\Video".
                        if (this.strDestinationFolder.Trim().ToUpper().Equals(loadDesFolder.Path.Trim().ToUpper())) {
                            foundIndex = index;
                            break;
                        }
                    }
                    // With [Pictures, Videos, Other], count is 3: a saved "D:\X" not in the list
                    // is inserted at 2, giving [Pictures, Videos, D:\X, Other], and is selected
                    // only if it exists on disk.
                    if (foundIndex == -1) {
                        loadDestinationFolders.Insert(count - 1, new LoadDestinationFolder(this.strDestinationFolder, this.strDestinationFolder, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(this.strDestinationFolder, false).ToBitmap())));
                        // A missing saved path stays in the list but is not selected; the previous
                        // index, 1 by default, is selected instead.
                        if (DiskInfoManager.PathExists(this.strDestinationFolder))
                        {
                            this.cboDestinationFolder.SelectedIndex = count - 1;
                            this.m_ComboBoxCurrentIndex = count - 1;
                        }
                        else
                        {
                            this.cboDestinationFolder.SelectedIndex = this.m_ComboBoxCurrentIndex;
                        }
                    }
                    else
                    {
                        this.cboDestinationFolder.SelectedIndex = foundIndex;
                        this.m_ComboBoxCurrentIndex = foundIndex;
                    }
                }
                else
                {
                    this.cboDestinationFolder.SelectedIndex = this.m_ComboBoxCurrentIndex;
                }

                return true;

            }
            catch
            {
                return false;

            }
            finally
            {
                // Device initialization and applying the settings happen here whether or not the
                // folder list loaded.
                ContinueLoaded();
            }

        }
        #endregion


        #region btnFunction garrison function
        /// <summary>
        /// A WinForms TextBox gives Help.ShowHelp a Control to own the help window. Errors are
        /// ignored.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            
            try
            {
                string strPathHelp = OnimushaUICommon.HelpLoader.GetHelpPath(HELP_NAME);
                System.Windows.Forms.HelpNavigator navigator = System.Windows.Forms.HelpNavigator.TopicId;
                System.Windows.Forms.Help.ShowHelp(textBox, strPathHelp, navigator, HELP_ID);
            }
            catch (FileNotFoundException )
            {
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Clears the pause and step flags, shows the preview and switches the wrapper to PLAY_MODE
        /// before calling Play, then reapplies the preview volume because playback starts with the
        /// wrapper's own setting.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.isHDVPause = false;
                this.isPlay = true;
                this.isStop = false;
                this.PlayState();
                iLinkImporter.SetFlags(powerStatus.PLAY_MODE);
                this.isStepEnable = false;
                this.iLinkImporter.Play();
                // Muted sends 0; otherwise the slider value is sent.
                if (this.m_Muting == (int)WHETHER.MUTING)
                {                    
                    this.iLinkImporter.SetPreviewVolume(MIN_VOLUME_VALUE);
                }
                else
                {
                    uint volumn = (uint)this.sliderVolumeSize.Value;
                    this.iLinkImporter.SetPreviewVolume(volumn);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pauses the tape. On MMV devices stepping stays off and both step buttons are disabled;
        /// on other devices stepping is enabled only if the tape was playing.
        /// </summary>
        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.isHDVPause = true;
                this.iLinkImporter.Pause();
                // MMV returns early, so isStepEnable and isStop stay as they were.
                if (this.isMMV)
                {
                    this.isStepEnable = false;
                    this.btnStepForward.IsEnabled = false;
                    this.btnStepReverse.IsEnabled = false;
                    return;
                }
                if (this.isPlay)
                {
                    this.isStepEnable = true;
                    this.isStop = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops the tape, hides the preview and marks the stopped state, which makes the slow
        /// buttons ignore clicks until another action clears isStop.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.isHDVPause = false;
                this.isPlay = false;
                // The wrapper is stopped before the UI changes; an exception from Stop leaves the
                // flags unchanged.
                this.iLinkImporter.Stop();
                this.StopState();
                this.isStop = true;
                this.isStepEnable = false;
            }
            catch { }
        }

        /// <summary>
        /// Fast reverse and fast forward both show the preview, clear the pause and stop flags and
        /// turn stepping off.
        /// </summary>
        private void btnFastReverse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.isHDVPause = false;
                this.PlayState();
                this.isStop = false;
                this.isStepEnable = false;
                this.iLinkImporter.FastReverse();
            }
            catch
            {
            }
        }

        private void btnFastForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.isHDVPause = false;
                this.PlayState();
                this.isStop = false;
                this.isStepEnable = false;
                this.iLinkImporter.FastForward();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored unless a pause after play enabled stepping. On an HDV device that is paused, the
        /// preview is hidden and the _4 message shown; otherwise the preview is shown.
        /// </summary>
        private void btnStepReverse_Click(object sender, RoutedEventArgs e)
        {
            if (!this.isStepEnable)
            {
                return;
            }
            try
            {
                this.isStop = false;
                this.iLinkImporter.StepReverse();
                if (this.isHDV && this.isHDVPause)
                {
                    this.StopState();
                    this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                }
                else
                {
                    this.PlayState();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as the reverse step: the click is ignored without isStepEnable, and HDV pause
        /// keeps the preview hidden.
        /// </summary>
        private void btnStepForward_Click(object sender, RoutedEventArgs e)
        {
            if (!this.isStepEnable)
            {
                return;
            }
            try
            {
                this.isStop = false;
                this.iLinkImporter.StepForward();
                if (this.isHDV && this.isHDVPause)
                {
                    this.StopState();
                    this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                }
                else
                {
                    this.PlayState();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored while stopped. Otherwise stepping is turned off and the preview shown before the
        /// wrapper slows the tape.
        /// </summary>
        private void btnSlowReverse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.isStop)
                {
                    return;
                }
                this.isStepEnable = false;
                this.PlayState();
                this.iLinkImporter.SlowReverse();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored while stopped. Like the step buttons, an HDV device in pause keeps the preview
        /// hidden with the _4 message.
        /// </summary>
        private void btnSlowForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.isStop)
                {
                    return;
                }
                this.isStepEnable = false;
                this.iLinkImporter.SlowForward();
                if (this.isHDV && this.isHDVPause)
                {
                    this.StopState();
                    this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                }
                else
                {
                    this.PlayState();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Toggles mute. Muting sends 0 to the wrapper and keeps the slider value; unmuting sends
        /// the slider value again. The host's volume control mirrors the mute only when the device
        /// initialized.
        /// </summary>
        private void btnTrumpet_Clicked(object sender, RoutedEventArgs e)
        {
            if (this.m_Muting == (int)WHETHER.NOTMUTING)
            {
                this.m_Muting = (int)WHETHER.MUTING;

                this.iLinkImporter.SetPreviewVolume(MIN_VOLUME_VALUE);

                this.imageMuting.Visibility = Visibility.Visible;
                this.imageSpeaker.Visibility = Visibility.Collapsed;
                this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_MUTING_TOOLTIP);
                if (this.isInitSuccess)
                {
                    this.host.pVolumeControl.SetMute(true);
                }

            }
            else
            {
                this.m_Muting = (int)WHETHER.NOTMUTING;
                uint volumn = (uint)this.sliderVolumeSize.Value;
                this.iLinkImporter.SetPreviewVolume(volumn);

                this.imageMuting.Visibility = Visibility.Collapsed;
                this.imageSpeaker.Visibility = Visibility.Visible;
                this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
                if (this.isInitSuccess)
                {
                    this.host.pVolumeControl.SetMute(false);
                }
            }
        }
        #endregion

        #region VolumeSlider garrison function
        private void sliderVolumeSize_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Skips the value set by LoadInitInfo.
            if (this.isInitSlider)
            {
                return;
            }
            // Moving the slider while muted unmutes first, so the new value is heard.
            if (this.m_Muting != (int)WHETHER.NOTMUTING)
            {
                this.m_Muting = (int)WHETHER.NOTMUTING;
                this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
                this.imageMuting.Visibility = Visibility.Hidden;
                this.imageSpeaker.Visibility = Visibility.Visible;
                if (this.isInitSuccess)
                {
                    this.host.pVolumeControl.SetMute(false);
                }
            }
            uint value = 0;
                       
            value = (uint)this.sliderVolumeSize.Value;


            // The slider value goes both to the wrapper's preview and to the host's volume
            // control.
            this.iLinkImporter.SetPreviewVolume(value);
            if (this.isInitSuccess)
            {
                this.host.pVolumeControl.SetVolume((int)value);
            }                
        }
        #endregion

        #region ComboBox garrison function
        /// <summary>
        /// Handles a destination change. Choosing the last entry opens the folder picker; a chosen
        /// path is selected if it is already listed, or else added or written over the previous
        /// added entry. Then the disk gauge, free-space text and default folder name are refreshed,
        /// and under PMB a shallow path forces the new-folder checkbox.
        /// </summary>
        private void cboDestitationFolder_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reset on each selection so only the latest path decides the forced checkbox in
                // LoadInitInfo.
                this.isPMBSupportedPath = true;
                int count = this.cboDestinationFolder.Items.Count;
                // Setting SelectedIndex below raises this handler again for the new index, which
                // takes the second branch and refreshes the disk information.
                if (this.cboDestinationFolder.SelectedIndex == count - 1)
                {
                    this.folderSelector = new FolderSelectorProxy(CanOutputNet.EXPORTER);
                    this.folderSelector.Owner = this;
                    this.folderSelector.ShowDialog();
                    string selectedPath = null;
                    string name = null;
                    if (this.folderSelector.SelectedPath != null)
                    {
                        selectedPath = this.folderSelector.SelectedPath.ToString();
                        name = selectedPath;

                        // Matching ignores case and surrounding blanks, like
                        // LoadDestinationFolder.
                        System.Collections.IEnumerator enumeratorLoadDestinationFolder = loadDestinationFolders.GetEnumerator();
                        int foundIndex = -1;
                        int index = -1;
                        while (enumeratorLoadDestinationFolder.MoveNext())
                        {
                            index ++;
                            LoadDestinationFolder loadDestinationFolder = (LoadDestinationFolder)enumeratorLoadDestinationFolder.Current;
                            if (selectedPath.Trim().ToUpper().Equals(loadDestinationFolder.Path.Trim().ToUpper())) {
                                foundIndex = index;
                                break;
                            }
                        }
                        if (foundIndex == -1)
                        {
                            // With more than 3 entries and an unwatched entry just before the
                            // picker, that entry is overwritten. So [Pictures, Videos, A, Other]
                            // becomes [Pictures, Videos, B, Other] instead of growing. With
                            // [Pictures, Videos, Other], B is inserted before the picker.
                            if(!this.loadDestinationFolders[this.loadDestinationFolders.Count -2].IsWatched 
                               && this.loadDestinationFolders.Count > 3 ) {
                                         LoadDestinationFolder lastNormalFolder = this.loadDestinationFolders[this.loadDestinationFolders.Count -2];
                                         lastNormalFolder.Path = selectedPath;
                                         lastNormalFolder.Name = (name);
                                         lastNormalFolder.Image = ExtractIcons.GetBitmap(ExtractIcons.GetIcon(selectedPath, false).ToBitmap());
                                         lastNormalFolder.IsWatched = this.folderSelector.IsWatched;
                                     }
                            else {  
                                
                                // Inserted at count - 1, just before the picker entry.
                                LoadDestinationFolder newItem = new LoadDestinationFolder(name, selectedPath, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(selectedPath, false).ToBitmap()));
                                newItem.IsWatched = this.folderSelector.IsWatched;
                                   this.loadDestinationFolders.Insert(count - 1, newItem);
                                 }
                                 // In both branches the chosen folder now sits at Count - 2, just
                                 // before the picker.
                                 this.cboDestinationFolder.SelectedIndex = this.loadDestinationFolders.Count -2;
                                 this.m_ComboBoxCurrentIndex = this.loadDestinationFolders.Count - 2;

                          }
                        else
                        {
                            this.cboDestinationFolder.SelectedIndex = foundIndex;
                            // An existing entry takes the picker's watched state.
                            this.loadDestinationFolders[foundIndex].IsWatched = this.folderSelector.IsWatched;
                            this.m_ComboBoxCurrentIndex = foundIndex;
                            }
                    }
                    else
                    {
                        // Cancelling the picker returns to the previous real destination, so the
                        // picker entry never stays selected.
                        this.cboDestinationFolder.SelectedIndex = this.m_ComboBoxCurrentIndex;
                    }
                }
                else if (this.cboDestinationFolder.SelectedIndex != this.cboDestinationFolder.Items.Count - 1)
                {
                    // Remembers a real selection as the fallback for a cancelled picker.
                    this.m_ComboBoxCurrentIndex = this.cboDestinationFolder.SelectedIndex;
                }

                // The picker entry's empty path never reaches this point, since every branch above
                // moves the selection off it first.
                string path = (this.cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;

                string strDiskSpace = DiskInfoGetter.GetDiskAvailableFreeSpaceEx(path);
                double totalByte = DiskInfoGetter.GetDiskTotalByte(path);
                double freeByte = DiskInfoGetter.GetDiskAvailableFreeByte(path);

                // The gauge shows used space: with 500 GB total and 200 GB free, it reads 300 of
                // 500.
                this.pbarDiskSpace.Maximum = totalByte;
                this.pbarDiskSpace.Minimum = 0;
                this.pbarDiskSpace.Value = totalByte - freeByte;
                this.lblDiskSpace.Content = string.Format(this.stringLoader.GetString(DISK_FREE_SPACE), strDiskSpace);
                // The suggested folder name is rebuilt from the new path each time, replacing any
                // typed name.
                this.txtNewFolderName.Text = FolderCreator.BuildFolderName(path);
                //check when PMB start
                if (OnimushaUICommon.ImporterStartupor.ImporterOperator == ImporterStarupOperator.PMB)
                {
                    // A path whose FolderLevel is below 3 forces the new-folder checkbox on and
                    // remembers the failure in isPMBSupportedPath.
                    int folderLevel = OnimushaUICommon.FileOperation.FolderLevel(path);

                    if (folderLevel < PMB_FOLDER_MIN_LEBEL)
                    {
                        this.chkIsGreateNewFolder.IsChecked = true;
                        this.isPMBSupportedPath = false;
                    }
                }


            }
            catch
            {
            }
        }
        #endregion
   
        #region check correct Text4inputTime and key event

        /// <summary>
        /// Filters keys in the capture time box. Editing keys, number-pad digits and NumLock pass;
        /// top-row digits pass unless Shift is held; Shift itself is swallowed and recorded; every
        /// other key is swallowed. Text changed without a key press is checked by TextChanged.
        /// </summary>
        private void txtSetCapturingTime_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                #region BACK, TAB, ENTER, ARROW key config to true
                // Caps Lock is listed as allowed, along with editing and navigation keys.
                case Key.Back:
                case Key.Tab:
                case Key.Enter:
                case Key.Capital:
                case Key.Left:
                case Key.Right:
                case Key.Delete:
                #endregion

                #region 0~9 number pad key config to true
                // Number-pad digits are allowed whether or not Shift is down, because they produce
                // no symbols with Shift.
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                case Key.NumLock:
                #endregion
                    e.Handled = false;
                    return;

                #region 0~9 key config to true
                // With Shift held, top-row digit keys would produce symbols, so they are
                // swallowed.
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                #endregion
                    // Handled stays false when Shift is up, so the digit goes into the box.
                    if (this.isShift)
                    {
                        e.Handled = true;
                    }
                    return;

                #region shift left and right
                // Shift is swallowed but remembered until its key-up.
                case Key.LeftShift:
                case Key.RightShift:
                    e.Handled = true;
                    this.isShift = true;
                    return;
                #endregion

                #region Other
                // Up and Down would otherwise reach the text box; these and all unlisted keys are
                // rejected.
                case Key.Up:
                case Key.Down:
                case Key.Pause:
                case Key.Print:
                case Key.Snapshot:
                case Key.LineFeed:
                case Key.Clear:
                case Key.Scroll:
                case Key.Insert:
                case Key.Help:
                case Key.Select:
                case Key.Execute:
                default:
                    e.Handled = true;
                    return;
                #endregion
            }
        }

        /// <summary>
        /// Either Shift key released ends the shifted state, even if the other is still held.
        /// </summary>
        private void txtSetCapturingTime_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.RightShift || e.Key == Key.LeftShift)
            {
                this.isShift = false;
            }
        }

        /// <summary>
        /// Shows a message when the box is left empty or out of 1 to 720, but keeps the text.
        /// TextChanged normally restores such text first, and non-numeric text would make int.Parse
        /// throw here.
        /// </summary>
        private void txtSetCapturingTime_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtSetCapturingTime.Text))
            {
                this.Activate();
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            else
            {
                int destTime = int.Parse(this.txtSetCapturingTime.Text);
                if (destTime > MAX_CAPTURE_TIME || destTime < MIN_CAPTURE_TIME)
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Validates on each edit. Empty, non-numeric, or out-of-range text shows the message and
        /// restores m_CapturingTime with the text selected. Because it runs on each edit, clearing
        /// the box to retype triggers the message at once. The restored value raises this handler
        /// again and passes.
        /// </summary>
        private void txtSetCapturingTime_TextChanged(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtSetCapturingTime.Text))
            {
                this.Activate();
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Setting Text re-enters this handler with the stored value, which is normally in
                // range.
                this.txtSetCapturingTime.Text = this.m_CapturingTime.ToString();
                this.txtSetCapturingTime.Focus();
                this.txtSetCapturingTime.SelectAll();
                return;
            }
            else
            {
                int destTime = 0;
                // "0" is numeric but below 1, "721" is above 720, and "12a" is not numeric, which
                // leaves destTime at 0; each of these is rejected below.
                bool isNumeric = IsNumeric(this.txtSetCapturingTime.Text);
                if (isNumeric)
                {
                    destTime = int.Parse(this.txtSetCapturingTime.Text);
                }
                // The range test uses destTime 0 for non-numeric text, so both checks lead to the
                // same message and restore.
                if (destTime > MAX_CAPTURE_TIME || destTime < MIN_CAPTURE_TIME || !isNumeric)
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.txtSetCapturingTime.Text = this.m_CapturingTime.ToString();
                    this.txtSetCapturingTime.Focus();
                    this.txtSetCapturingTime.SelectAll();
                }
            }
        }

        /// <summary>
        /// Only the plain digits '0' to '9' are accepted, so a superscript, fraction or other
        /// digit form never reaches int.Parse.
        /// </summary>
        private bool IsNumeric(string number)
        {
            try
            {
                // An empty string passes because the loop never runs; callers test for empty
                // first.
                for (int i = 0; i < number.Length; i++)
                {
                    if (number[i] < '0' || number[i] > '9')
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region captureTimeSetting stepperPanelButton private function

        /// <summary>
        /// Decrements the minutes. At 1 it stops, because 0 is below the minimum. The new text goes
        /// through TextChanged validation, and unparsable text only activates the window.
        /// </summary>
        private void btnImporterTimeSubtract_Click(object sender, RoutedEventArgs e)
        {
            try {
                // The text box holds only digits after TextChanged, so a parse failure is possible
                // only when it is briefly empty.
                int currentTime = int.Parse(this.txtSetCapturingTime.Text) - 1;
                if (currentTime < MIN_CAPTURE_TIME)
                {
                    return;
                }
                this.txtSetCapturingTime.Text = currentTime.ToString();
            }
            catch {
                this.Activate();
            }
        }

        /// <summary>
        /// Increments the minutes and stops at 720; 720 + 1 = 721 returns without changing the
        /// text.
        /// </summary>
        private void btnImporterTimeAdd_Click(object sender, RoutedEventArgs e)
        {
            try {
                int currentTime = int.Parse(this.txtSetCapturingTime.Text) + 1;
                if (currentTime > MAX_CAPTURE_TIME)
                {
                    return;
                }
                this.txtSetCapturingTime.Text = currentTime.ToString();
                
            }
            catch {
                this.Activate();
            }

        }

   		#endregion

        #region CheckBox and RadioButton cctivate function
        /// <summary>
        /// Auto capture disables the minute controls and dims the steppers, and enables the rewind
        /// checkbox, which only auto capture uses.
        /// </summary>
        private void rdoIsAutoCapture_Click(object sender, RoutedEventArgs e)
        {
            this.txtSetCapturingTime.IsEnabled = false;
            this.btnImporterTimeAdd.IsEnabled = false;
            this.btnImporterTimeSubtract.IsEnabled = false;
            this.imgStepperUp.Opacity = 0.3;
            this.imgStepperDown.Opacity = 0.3;
            this.lblMin.IsEnabled = false;
            this._0_720min.IsEnabled = false;
            this.chkIsRewindTape.IsEnabled = true;
        }

        /// <summary>
        /// Batch capture enables the minute controls and disables the rewind checkbox.
        /// </summary>
        private void rdoIsSetBatchTime_Click(object sender, RoutedEventArgs e)
        {
            this.txtSetCapturingTime.IsEnabled = true;
            this.btnImporterTimeAdd.IsEnabled = true;
            this.btnImporterTimeSubtract.IsEnabled = true;
            this.imgStepperUp.Opacity = 1;
            this.imgStepperDown.Opacity = 1;

            this.lblMin.IsEnabled = true;
            this._0_720min.IsEnabled = true;
            this.chkIsRewindTape.IsEnabled = false;
        }
        /// <summary>
        /// Hand capture uses neither the minutes nor the rewind option, so both are disabled.
        /// </summary>
        private void rdoIsHandCapture_Click(object sender, RoutedEventArgs e)
        {
            this.txtSetCapturingTime.IsEnabled = false;
            this.btnImporterTimeAdd.IsEnabled = false;
            this.btnImporterTimeSubtract.IsEnabled = false;
            this.imgStepperUp.Opacity = 0.3;
            this.imgStepperDown.Opacity = 0.3;
            this.lblMin.IsEnabled = false;
            this._0_720min.IsEnabled = false;
            this.chkIsRewindTape.IsEnabled = false;
        }
        /// <summary>
        /// Enables the new-folder name with the checkbox. Under PMB, a destination whose
        /// FolderLevel is below 3 re-checks the box and returns, so it cannot be cleared there.
        /// </summary>
        private void chkIsGreateNewFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OnimushaUICommon.ImporterStartupor.ImporterOperator == ImporterStarupOperator.PMB)
                {
                    string path = (this.cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                    int folderLevel = OnimushaUICommon.FileOperation.FolderLevel(path);
                    if (folderLevel < PMB_FOLDER_MIN_LEBEL)
                    {
                        this.chkIsGreateNewFolder.IsChecked = true;
                        e.Handled = true;
                        return;
                    }
                }
                // IsChecked is a nullable bool; only true enables the name controls.
                if (this.chkIsGreateNewFolder.IsChecked == true && this.chkIsGreateNewFolder.IsChecked != null)
                {
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;

                }
            }
            catch
            {
            }
        }
        #endregion

        #region SetCapturingTimeFinish function
        //Recevied the time finish notify
        private void OnTimedEvent(Object source, EventArgs e)
        {
            // Runs on a thread-pool thread each second while captureTimer runs.
            NotifyTimeFinish();
        }

        /// <summary>
        /// Queues the tick count on the UI thread at Send priority, so m_ElapsedSeconds is changed
        /// only there.
        /// </summary>
        private void NotifyTimeFinish()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new dlgtNotifyTimeFinish(callNotifyTimeFinish));
        }

        private delegate void dlgtNotifyTimeFinish();

        /// <summary>
        /// m_ElapsedSeconds counts one-second timer ticks. The limit is minutes times
        /// 60, so 5 minutes stops on tick 300. It is reset to 0 wherever the timer is stopped.
        /// </summary>
        private void callNotifyTimeFinish()
        {
            m_ElapsedSeconds++;
            if (m_ElapsedSeconds == iCapturingTime * 60)
            {
                this.captureTimer.Stop();
                m_ElapsedSeconds = 0;
                this.StopCapturing();
                this.isDeviceCaptruring = false;
                this.isDeviceCaptruringForPower = false;                
                this.Activate();
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CAPTURE_FINISH, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion

        #region timecode event
        /// <summary>
        /// Runs every 100 ms on a thread-pool thread and only queues the refresh.
        /// </summary>
        private void OnTimeCodeEvent(Object sender, EventArgs e)
        {
            NotifyTimeCodeView();
            return;
        }

        private void NotifyTimeCodeView()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new dlgtNotifyTimeCodeView(callNotifyTimeCodeView));
            return;
        }

        private delegate void dlgtNotifyTimeCodeView();

        /// <summary>
        /// Writes the current timecode into txtShowCapturingTime. Camera mode shows nothing. An
        /// empty timecode shows "--:--:--" for MMV and "--:--:--:--" otherwise. Any exception
        /// clears the text.
        /// </summary>
        private void callNotifyTimeCodeView()
        {
            try
            {
                if (this.isCamera)
                {
                    this.txtShowCapturingTime.Text = "";                    
                    return;
                }

                string timeCode = null;
                // The wrapper fills timeCode by reference; null or empty leads to the placeholder
                // below.
                this.iLinkImporter.GetTimecode(ref timeCode);

                if (string.IsNullOrEmpty(timeCode))
                {
                    if (this.isCamera || this.isMMV)
                    {
                        timeCode = "--:--:--";
                    }
                    else
                    {
                        timeCode = "--:--:--:--";
                    }

                }
                txtShowCapturingTime.Text = timeCode;

            }
            catch
            {
                txtShowCapturingTime.Text = string.Empty;
            }

        }
        #endregion

        #region btnStartImporter button checkClick event
        /// <summary>
        /// One button toggles capture. While capturing, it stops the camera timer, resets the tick
        /// count and stops. Otherwise it starts, but under PMB with an MMV device the user must
        /// confirm first, and No leaves everything as it was.
        /// </summary>
        private void btnStartImporter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.capturingMode = this.iLinkImporter.GetCamcorderMode();
                // The flag is set only at the end of a successful StartCapturing, so a start that
                // failed validation leaves this as a start button.
                if (this.isClickedBtnStartImporter)
                {
                    captureTimer.Stop();
                    m_ElapsedSeconds = 0;
                    this.StopCapturing();
                }
                else
                {
                    uint videoKind = this.iLinkImporter.GetVideoDeviceCapabilities();
                    // The capabilities value is compared with MMV_MODE here only when the window
                    // was started by ImporterStarupOperator.PMB.
                    if (OnimushaUICommon.ImporterStartupor.ImporterOperator == ImporterStarupOperator.PMB && videoKind == MMV_MODE)
                    {
                        this.Activate();
                        MessageBoxResult result = OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_MICROMV_DONT_REGIST_PMB, MessageBoxManager.MES_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResult.Yes)
                        {
                             Util.WriteStartImportInfo();
                            this.StartCapturing();
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                    else
                    {
                              Util.WriteStartImportInfo();
                        this.StartCapturing();
                       
                    }
                }
            }
            catch
            {
            }
        }

        #region  creat new folder 
        /// <summary>
        /// Creates the new folder under the selected destination and reports each failure result
        /// (existing folder, no write access, other error) with a message, selecting the name box
        /// text. It returns true only when FolderCreator reports none of these.
        /// </summary>
        private bool CreateNewFolder()
        {
            string strInfo = "";
            string strCaption = "";
            strCaption = this.stringLoader.GetString(MSG_TITTLE);
            string strPath = (this.cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
            string strFolderName = txtNewFolderName.Text;
            ResultInfo newResultInfo = FolderCreator.CreateFolder(strPath, strFolderName);
            if (newResultInfo == ResultInfo.EXISTED)
            {
                this.Activate();
                strInfo = this.stringLoader.GetString("IMP_MES_CANNOT_CREATE_FOLDER");
                OnimushaUICommon.MessageBox.Show(strInfo, strCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.txtNewFolderName.SelectAll();
                this.txtNewFolderName.Focus();
                return false;
            }
            else if (newResultInfo == ResultInfo.UNAUTHORIZEDACCESS)
            {
                this.Activate();
                strInfo = this.stringLoader.GetString("IMP_MES_CANNOT_WRITE");
                OnimushaUICommon.MessageBox.Show(strInfo, strCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.txtNewFolderName.SelectAll();
                this.txtNewFolderName.Focus();
                return false;
            }
            else if (newResultInfo == ResultInfo.UNKNOW)
            {
                this.Activate();
                strInfo = this.stringLoader.GetString("IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER");
                OnimushaUICommon.MessageBox.Show(strInfo, strCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.txtNewFolderName.SelectAll();
                this.txtNewFolderName.Focus();
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Validates, then starts a capture in the mode of the checked radio button. Batch minutes
        /// are checked before the try block, so unparsable text throws to the click handler. Then
        /// the drive, free space, destination folder, new folder and path length are checked. Any
        /// failed check shows a message and returns without changing state.
        /// </summary>
        private void StartCapturing()
        {
            string destFolder = null;
            uint IEEE1394ErrorCode = 0;
            long freespace = 0;
            // A negative number in the box makes uint.Parse throw before the try block; the click
            // handler's catch swallows it.
            if (this.rdoIsSetBatchTime.IsChecked == true)
            {
                if (string.IsNullOrEmpty(this.txtSetCapturingTime.Text))
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.txtSetCapturingTime.Focus();
                    return;
                }
                // The parsed value is kept in iCapturingTime for StartBatchCapturing or the camera
                // tick count.
                iCapturingTime = uint.Parse(this.txtSetCapturingTime.Text);
                if (iCapturingTime > MAX_CAPTURE_TIME || iCapturingTime < MIN_CAPTURE_TIME)
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.txtSetCapturingTime.Focus();
                    return;
                }
            }
            try
            {
                // The path of the selected list item; the picker entry cannot be selected at this
                // point.
                destFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;

                string newFolderName = this.txtNewFolderName.Text.Trim();
                // Trailing dots and spaces are stripped: "test. . " becomes "test".
                string trimmedFolderName = newFolderName.TrimEnd(strBlankPoint.ToCharArray());
                //"test." extract as "test"
                trimmedFolderName = trimmedFolderName.Trim();
                // A name made only of dots and spaces becomes empty and skips the loop;
                // CreateNewFolder then asks for a name.
                int nameLength = trimmedFolderName.Length;
                if (nameLength > 0)
                {
                    //compatible "test.  "
                    while (trimmedFolderName.Substring(nameLength - 1, 1) == ".")
                    {
                        // Handles dots separated by other white space: "test.\t." becomes
                        // "test.\t", then "test." after Trim, and the loop strips the dot to give
                        // "test".
                        trimmedFolderName=trimmedFolderName.Trim();
                        trimmedFolderName = trimmedFolderName.TrimEnd(strBlankPoint.ToCharArray());
                        nameLength=trimmedFolderName.Length;
                        trimmedFolderName=trimmedFolderName.Trim();
                    }
                }
                // This trimmed name, not the box text, is what gets created and appended to the
                // path.
                trimmedFolderName=trimmedFolderName.Trim();

                //if this path is not exiting
                // A UNC path has no drive for DriveInfo, so there only its existence is checked.
                bool isReady = DiskInfoManager.IsUNCPath(destFolder) ? DiskInfoManager.PathExists(destFolder) : new DriveInfo(destFolder).IsReady;
                // A drive that is not ready, or a UNC path that does not exist, gets the
                // cannot-create message.
                if (false == isReady)
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // A read-only network share is refused before the free-space check.
                if (DiskInfoManager.IsNASReadOnly(destFolder))
                {
                    this.Activate();
                    Util.WriteExceptionInfo("MES-21");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                freespace = 0;
                freespace = (long)DiskInfoGetter.GetDiskAvailableFreeByte(destFolder);
                // With the default 512 MB reserve, 500 MB free is refused and 600 MB free passes.
                if (freespace <= this.m_ReservedDiskSize * 1024 * 1024)
                {
                    this.Activate();
                    Util.WriteExceptionInfo("MES-20");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_FULLDISK, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                //check the destinationfolder
                if (!CheckDestinationFolder(destFolder))
                {

                    // CheckDestinationFolder has already shown its message or created the missing
                    // folder.
                    return;
                }


                // The new folder is created under destFolder before the capture, and destFolder is
                // then replaced by the joined path.
                if (chkIsGreateNewFolder.IsChecked == true && chkIsGreateNewFolder.IsChecked != null)
                {
                    // Focus goes back to the name box for any failure reported inside
                    // CreateNewFolder.
                    if (!CreateNewFolder(destFolder, trimmedFolderName))
                    {
                        this.txtNewFolderName.Focus();
                        return;
                    }
                    // "D:\" + "Trip" gives "D:\Trip", and "D:\Video" gives "D:\Video\Trip".
                    if (destFolder.EndsWith("\\"))
                    {
                        destFolder = destFolder + trimmedFolderName;
                    }
                    else
                    {
                        destFolder = destFolder + "\\" + trimmedFolderName;
                    }
                }
                else
                {
                    // Without a new folder only the destination's own length is limited.
                    if (destFolder.Length >= MAXPATH )
                    {
                        this.Activate();
                        Util.WriteExceptionInfo("MES-30");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        this.txtNewFolderName.Focus();
                        return;
                    }
                }                
                if (destFolder == null)
                {
                    return;
                }
                // Auto capture is refused in camera mode and while the device is recording or
                // record-paused. Otherwise it sets the folder and starts from the current
                // position, or from the head when the rewind box is checked.
                if (rdoIsAutoCapture.IsChecked == true && rdoIsAutoCapture.IsChecked != null)
                {
                    videoDeviceState state = this.iLinkImporter.GetDeviceState();
                    if (this.isCamera || state == videoDeviceState.CAMCORDER_IN_RECORD || state == videoDeviceState.CAMCORDER_IN_RECORD_PAUSE)
                    {
                        this.Activate();
                        Util.WriteExceptionInfo("MES-38");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_IMPORT_BY_ILINK_CAMERA_STATE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // IsEnabled does not change IsChecked, so the rewind box is still read here
                    // even if it is disabled.
                    bool isCaptureFromHead = (bool)this.chkIsRewindTape.IsChecked;
                    // Each branch sets the capturing folder before its start call.
                    this.iLinkImporter.SetCapturingFolder(destFolder);
                    this.iLinkImporter.StartAutoCapturing(isCaptureFromHead);
                }
                else
                {
                    if (this.rdoIsSetBatchTime.IsChecked == true && this.rdoIsSetBatchTime.IsChecked != null)
                    {
                        // In camera mode, batch capture is a plain capture stopped by the
                        // one-second timer after iCapturingTime × 60 ticks; otherwise the minutes
                        // go to StartBatchCapturing.
                        if (this.isCamera)
                        {
                            // The count is reset right after Start; the first tick is at least a
                            // second later.
                            captureTimer.Start();
                            m_ElapsedSeconds = 0;
                            this.iLinkImporter.SetCapturingFolder(destFolder);
                            this.iLinkImporter.StartCapturing();

                        }
                        else
                        {
                            this.iLinkImporter.SetCapturingFolder(destFolder);
                            this.iLinkImporter.StartBatchCapturing(this.iCapturingTime);
                        }

                    }
                    else
                    {
                        // Hand capture runs until the user stops it or the device reports an end.
                        this.iLinkImporter.SetCapturingFolder(destFolder);
                        this.iLinkImporter.StartCapturing();

                    }

                }

                // From here on the capture is running: flags, counters and the UI switch to
                // capture mode.
                this.PlayState();
                this.isDeviceRemove = false;
                this.isDeviceCaptruring = true;
                this.isDeviceCaptruringForPower = true;

                // isSuccess is set again only by a CAPTURE_SUCCESSED with the device on.
                this.isSuccess = false;

                // Frame-drop and split counters start from zero for each capture and are read when
                // it ends.
                this.isFrameDropped = false;
                this.isFileCaptureSplit = false;
                this.splitFileCount = 0;
                this.captureSplitCount = 0;

                // The wrapper is told it is in capture mode, which StopCapturing resets to
                // PLAY_MODE or NOTHING_MODE.
                iLinkImporter.SetFlags(powerStatus.CAPTURE_MODE);

                // Remembers camera mode at the start, for the device-change handling.
                if (this.isCamera)
                {
                    this.isCameraImport = true;
                }
                else
                {
                    this.isCameraImport = false;
                }

                // Once set under PMB, the state helpers leave the destination controls alone.
                if (OnimushaUICommon.ImporterStartupor.ImporterOperator == ImporterStarupOperator.PMB)
                {
                    this.isPMBbtnStartImporter = true;
                }
                // Disables every control except the start/stop button, whose text switches to the
                // stop text below.
                this.StartCapturingState();
                this.imgRec.Visibility = Visibility.Visible;
                this.txtShowCapturingVideoText.Visibility = Visibility.Visible;
                this.txtShowCapturingTime.Visibility = Visibility.Visible;
                this.txtShowCapturingVideoText.Text = this.stringLoader.GetString(PLAY_INFO_TEXT);
                this.btnStartCapture.Content = this.stringLoader.GetString(STOP_CAPTURE_CONTENT);
                // Set last, so a start that throws earlier leaves the button as a start button and
                // closing allowed.
                this.isClickedBtnStartImporter = true;
            }
            
            catch
            {
            }

        }

        /// <summary>
        /// Restores the controls first (camera layout in camera mode), then stops the wrapper's
        /// capture. Hand capture returns the wrapper to PLAY_MODE so the preview goes on; other
        /// modes go to NOTHING_MODE and, outside camera mode, hide the preview.
        /// </summary>
        private void StopCapturing()
        {
            try
            {
                // StopCapturingState re-enables controls for the device type and also clears
                // isClickedBtnStartImporter.
                if (!this.isCamera)
                {
                    this.StopCapturingState();
                }
                else
                {
                    this.CameraState();
                }

                // The wrapper stops after the UI has changed, so a throwing stop still leaves the
                // controls re-enabled.
                this.iLinkImporter.StopCapturing();
                // IsChecked == true is the only value that counts as hand capture.
                if (this.rdoIsHandCapture.IsChecked == true && this.rdoIsHandCapture.IsChecked != null)
                {
                    this.iLinkImporter.SetFlags(powerStatus.PLAY_MODE);
                }
                else
                {
                    this.iLinkImporter.SetFlags(powerStatus.NOTHING_MODE);
                }

                this.imgRec.Visibility = Visibility.Hidden;
                this.txtShowCapturingVideoText.Visibility = Visibility.Hidden;
                this.btnStartCapture.Content = this.stringLoader.GetString(START_CAPTURE_CONTENT);
                this.isClickedBtnStartImporter = false;

                this.isDeviceCaptruring = false;
                this.isDeviceCaptruringForPower = false;
                // Outside camera mode, auto and batch captures end with the preview hidden; hand
                // capture keeps it.
                if (this.rdoIsHandCapture.IsChecked != true && this.rdoIsHandCapture.IsChecked != null && !this.isCamera)
                {
                    this.StopState();
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes sure the destination can take files. An existing folder whose attributes equal
        /// ReadOnly is refused. A missing folder is created only if the user answers Yes, and a
        /// creation failure shows the cannot-create message. Returns true only when every check
        /// passes.
        /// </summary>
        private bool CheckDestinationFolder(string destFolder)
        {
            bool bResult = false;

            try
            {
                // PathExists comes from DiskInfoManager, which also handles the UNC check in
                // StartCapturing.
                if (DiskInfoManager.PathExists(destFolder))
                {
                    DirectoryInfo info = new DirectoryInfo(destFolder);
                    // The whole attribute value is compared with ReadOnly, not tested for the
                    // ReadOnly bit.
                    if (FileAttributes.ReadOnly == info.Attributes)
                    {
                        Activate();                        
                        Util.WriteExceptionInfo("MES-21");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return bResult;
                    }
                }
                else
                {
                    // Answering No returns false, and StartCapturing stops without a further
                    // message.
                    Activate();
                    Util.WriteExceptionInfo("MES-25");
                    MessageBoxResult result = OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_NOT_EXIST_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (result == MessageBoxResult.No)
                    {
                        return bResult;
                    }
                    else
                    {
                        try
                        {
                            // CreateDirectory creates any missing parent folders too; Exists is
                            // checked in case creation did not take effect.
                            DirectoryInfo mydir = Directory.CreateDirectory(destFolder);
                            if (!mydir.Exists)
                            {
                                Activate();                                
                                Util.WriteExceptionInfo("MES-22");
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return bResult;
                            }
                        }
                        catch
                        {
                            Activate();                            
                            Util.WriteExceptionInfo("MES-22");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return bResult;
                        }

                    }
                }
                // Reached only when the folder exists and is not read-only, or was just created.
                bResult = true;
            }
            catch
            {
                return bResult;
            }
            return bResult;
        }
        /// <summary>
        /// Validates and creates newFolder under destFolder. It rejects an empty name, a joined
        /// path of 236 or more characters, and any of \ / : * ? &lt; &gt; | ". Unlike the overload
        /// without parameters, an existing folder is not treated as an error here, so captures go
        /// into it.
        /// </summary>
        private bool CreateNewFolder(string destFolder, string newFolder)
        {
            bool bResult = false;


            // The length check uses this joined string. With "D:\Video" (8 characters), a
            // 226-character name gives 235 and passes, and 227 gives 236 and fails.
            string strFilePath = destFolder.Trim() + "\\" + newFolder;
            try
            {
                // The three conditions are the same test; only the empty name reaches the message.
                if (string.IsNullOrEmpty(newFolder) || newFolder == "" || newFolder.Length <= 0)
                {
                    Activate();
                    Util.WriteExceptionInfo("MES-24");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_INPUT_FOLDER_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return bResult;
                }
                if (strFilePath.Length >= MAXPATH)
                {
                    Activate();
                    Util.WriteExceptionInfo("MES-30");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return bResult;
                }
                // Only these nine characters are rejected; names ending in dots or spaces were
                // already trimmed by StartCapturing.
                if (Regex.IsMatch(newFolder, @"[\\/:\*\?\<\>\|\""]"))
                {
                    Activate();
                    Util.WriteExceptionInfo("MES-23");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_USE_CHARACTER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return bResult;
                }

                // Folder creation itself is delegated to FolderCreator; its EXISTED result falls
                // through to true.
                ResultInfo newResultInfo = FolderCreator.CreateFolder(destFolder,newFolder);
                if (newResultInfo == ResultInfo.UNAUTHORIZEDACCESS)
                {
                    Activate();                    
                    Util.WriteExceptionInfo("MES-21");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return bResult;
                }
                else if (newResultInfo == ResultInfo.UNKNOW)
                {
                    Activate();                    
                    Util.WriteExceptionInfo("MES-22");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return bResult;
                }
                bResult = true;
            }
            catch
            {
                return bResult;
            }
            return bResult;
        }
        

        #region toolTip onCommandEvent (CanExcute)
        /// <summary>
        /// Moves focus to the new-folder name box.
        /// </summary>
        private void txtGreateNewFolderGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            this.txtNewFolderName.Focus();
        }
        /// <summary>
        /// Opens the help topic from HELP_NAME plus ".htm" in the application folder, and does
        /// nothing if that file is absent. A temporary WinForms TextBox serves as the owner control
        /// that ShowHelp requires.
        /// </summary>
        private void btnHelpGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();

            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a separator, so the name is appended directly.
            if (!File.Exists(appPath + HELP_NAME + ".htm"))
            {
                return;
            }
            try
            {
                System.Windows.Forms.HelpNavigator navigator = System.Windows.Forms.HelpNavigator.TopicId;
                System.Windows.Forms.Help.ShowHelp(textBox, appPath + HELP_NAME + ".htm", navigator, HELP_ID);
            }
            catch
            {
            }
        }
        #endregion
         #endregion

        #region Device Event garrison function
        public void ScanTapeComplete(bool IsComplete)
        {
        }
        
        /// <summary>
        /// Called for each capture file that the wrapper closes; the handling is moved to the UI
        /// thread with the info object.
        /// </summary>
        public void onCloseCaptureFileComplete(ImporterWrapper.CopyFileInfo info)
        {
            CloseCaptureFileComplete(info);
        }
        
        private delegate void dlgCloseCaptureFileComplete(ImporterWrapper.CopyFileInfo info);
        private void CloseCaptureFileComplete(ImporterWrapper.CopyFileInfo info)
        {
            // BeginInvoke returns at once, so the wrapper is not held while the file is recorded.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new dlgCloseCaptureFileComplete(callCloseCaptureFileComplete), info);
            return;
        }

        /// <summary>
        /// Records a finished capture file: it rewrites the start-import info, adds the path to the
        /// parser's list, and under PMB builds an ImportFileInfo with an original date and adds it
        /// to the shared ImportArray. Null info or an empty path is ignored, and any exception is
        /// swallowed.
        /// </summary>
        private void callCloseCaptureFileComplete(ImporterWrapper.CopyFileInfo info)
        {
            try
            {
                if (info != null && !String.IsNullOrEmpty(info.filePath))
                {
                    string innerLogFilePath = info.filePath;
                    Util.WriteStartImportInfo();
                    // The parser list receives every closed file, whatever started the importer.
                    if (ImportXmlParser.Parser != null)
                    {
                        ImportXmlParser.Parser.AddItemList(innerLogFilePath);
                    }
                    if (OnimushaUICommon.ImporterStartupor.ImporterOperator == ImporterStarupOperator.PMB)
                    {
                        CMaterialAccessorWrapper wrapper = new CMaterialAccessorWrapper();
                        string strTimeCode = "";
                        // Holds the parsed recording time; if parsing fails it may stay at
                        // DateTime's default.
                        DateTime originalTime = new DateTime();
                        ImportFileInfo importFileInfo = new ImportFileInfo();
                        FileInfo fileInfo = new FileInfo(innerLogFilePath);
                        importFileInfo.Name = fileInfo.FullName;
                        importFileInfo.Tittle = "";
                        importFileInfo.ImportDirPath = fileInfo.DirectoryName;
                        importFileInfo.DateTimeCreated = fileInfo.CreationTime;
                        // Both the created and the modified time are the file's creation time.
                        importFileInfo.DateTimeModified = fileInfo.CreationTime;
                        // Priority for the original time: the wrapper's fileCreateTime, then the
                        // recording time read from the file by CMaterialAccessorWrapper, then the
                        // file's creation time.
                        if (info.fileCreateTime != null)
                        {
                            importFileInfo.DateTimeOriginal = (DateTime)info.fileCreateTime;
                        }
                        else
                        {
                            // An empty result skips parsing and uses the file's creation time.
                            strTimeCode = wrapper.GetRecDataTime(innerLogFilePath);
                            if (!string.IsNullOrEmpty(strTimeCode))
                            {
                                DateTimeConvertor.DateTimeFromString(strTimeCode, ref originalTime);
                                importFileInfo.DateTimeOriginal = originalTime;
                            }
                            else
                            {
                                importFileInfo.DateTimeOriginal = fileInfo.CreationTime;
                            }
                        }
                        //fill up new list.
                        ImportArray importArray = OnimushaUICommon.ImportArray.GetInstance();
                        // GetInstance returns the shared ImportArray, so items accumulate across
                        // files.
                        importArray.AddItemList(importFileInfo);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Entry point for all wrapper state codes. It updates some flags at once on the calling
        /// thread and forwards the remaining codes to cllNotifyDeviceStateChanged through the
        /// dispatcher. It drops repeated off codes, successes after removal or an old-date error,
        /// device changes outside a capture, and non-HDV pause, slowest and step codes.
        /// ERROR_UNKNOWN and the two folder errors are forwarded as ERROR_UNKNOWN.
        /// </summary>
        public void DeviceStateChanged(int devicestate)
        {
            // Formatting and parsing gives back the same int; state is the value that both
            // switches test.
            int state = int.Parse(string.Format("{0:D}", devicestate));
            switch (state)
            {
                case DEVICE_STATE_ON:
                    this.isDeviceStateOn = true;
                    this.isDeviceRemove = false;
                    this.isDeviceCaptruring = false;
                    this.isDeviceCaptruringForPower = false;
                    NotifyDeviceStateChanged(state);
                    break;
                // Only the first off code after an on code is acted on.
                case DEVICE_STATE_OFF:
                    if (!this.isDeviceStateOn)
                    {
                        break;
                    }
                    this.isDeviceStateOn = false;
                    this.isDeviceRemove = true;
                    NotifyDeviceStateChanged(state);
                    break;
                case CAPTURE_FAILED:
                    NotifyDeviceStateChanged(state);
                    break;
                // Success is dropped when the device was removed or is off. Right after an
                // old-date error it is dropped once, since that error already showed its own
                // message.
                case CAPTURE_SUCCESSED:
                    if (this.isDeviceChanged)
                    {
                        this.isDeviceChanged = false;
                    }
                    if (this.isDeviceRemove || !this.isDeviceStateOn)
                    {
                        break;
                    }
                    // isOldDate is consumed here, so only one success is skipped per old-date
                    // error.
                    if (this.isOldDate)
                    {
                        this.isOldDate = false;
                        break;
                    }
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_COPY_PROTECTED:
                    NotifyDeviceStateChanged(state);
                    break;
                // A device change reaches the UI only while a capture started from the button is
                // running.
                case ERROR_DEVICE_CHANGED:
                    if (!this.isClickedBtnStartImporter)
                    {
                        break;
                    }
                    this.isDeviceChanged = true;
                    NotifyDeviceStateChanged(state);
                    break;
                // Removal only sets the flag here; the UI reacts to DEVICE_STATE_OFF instead.
                case ERROR_DEVICE_REMOVED:
                    this.isDeviceRemove = true;
                    break;
                case ERROR_DISK_FULL:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_OLDDATE:
                    this.isOldDate = true;
                    NotifyDeviceStateChanged(state);
                    break;
                // Three codes share one message and one stop path.
                case ERROR_UNKNOWN:
                case ERROR_FOLDER_READ_ONLY:
                case ERROR_DESTINATION_LOST:
                    NotifyDeviceStateChanged(ERROR_UNKNOWN);
                    break;

                case ERROR_STREAM_STOPPED:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_USER_ABORTED:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_VIDEO_STREAM_STOPPED:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_STREAM_NOT_STARTED:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_FRAME_TOO_MANY_DROPPED:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_FRAME_TOO_MANY_DROPPED_DASHVR:
                    NotifyDeviceStateChanged(state);
                    break;
                case ERROR_NTSC_AND_PAL_MIXED:
                    NotifyDeviceStateChanged(state);
                    break;

                // VTR mode is ignored until a tape is reported. Switching from camera to VTR
                // during a capture first queues a device-change notice, so the capture is stopped
                // before the VTR layout is chosen.
                case CAMMODE_VTR:
                    if (!this.isTapeExist)
                    {
                        break;
                    }
                    // Both codes are queued in order, and BeginInvoke at the same priority runs
                    // them in that order.
                    if (this.isCamera && this.isClickedBtnStartImporter)
                    {
                        this.isDeviceChanged = true;
                        NotifyDeviceStateChanged(ERROR_DEVICE_CHANGED);
                    }
                    this.isCamera = false;
                    NotifyDeviceStateChanged(state);
                    break;
                case CAMMODE_CAMERA:
                    this.isCamera = true;
                    NotifyDeviceStateChanged(state);
                    break;
                case TAPE_EXSIT:
                    NotifyDeviceStateChanged(state);
                    break;
                case TAPE_NOT_EXSIT:
                    NotifyDeviceStateChanged(state);
                    break;
                case TAPE_CLEANING:
                    NotifyDeviceStateChanged(state);
                    break;
                case POWER_PLAY:
                    NotifyDeviceStateChanged(state);
                    break;
                case POWER_CAPTURE:
                    NotifyDeviceStateChanged(state);
                    break;
                case POWER_CURRENT:
                    this.isDeviceStateOn = false;
                    NotifyDeviceStateChanged(state);
                    break;
                // Power-program goes to the UI case, which stops a running capture before closing,
                // since OnClosing refuses to close during a capture. OnClosing saves the settings.
                case POWER_PROGRAM:
                    NotifyDeviceStateChanged(state);
                    break;
                                        
                case STREAM_START:   //for creating dit
                    NotifyDeviceStateChanged(state);
                    break;
                case STREAM_STOP:   //for creating dit
                    NotifyDeviceStateChanged(state);
                    break;
                case COPUTER_RESUME:
                    NotifyDeviceStateChanged(state);
                    break;

                // On non-HDV devices the pause code is dropped, so only the pause button updates
                // the pause state.
                case videoDeviceStatePause:
                    if (!this.isHDV)
                    {
                        break;
                    }
                    this.isHDVPause = true;
                    NotifyDeviceStateChanged(state);
                    break;
                case videoDeviceStatePlaySlowestForward:
                    if (!this.isHDV)
                    {
                        break;
                    }
                    NotifyDeviceStateChanged(state);
                    break;
                case videoDeviceStateStepForward:
                    if (!this.isHDV)
                    {
                        break;
                    }
                    NotifyDeviceStateChanged(state);
                    break;
                // These transport states are forwarded whatever the device type.
                case videoDeviceStatePlay:
                case videoDeviceStateStop:
                case videoDeviceStateRecord:
                case videoDeviceStateRecordPause:
                case videoDeviceStateFastReverse:
                case videoDeviceStateFastForward:
                case videoDeviceStatePlayFastestForward:
                case videoDeviceStatePlayFastestReverse:
                case videoDeviceStatePlaySlowestReverse:
                case videoDeviceStateStepReverse:
                case videoDeviceStatePlayForward:
                case videoDeviceStatePlayReverse:
                case videoDeviceStatePlayFastForward:
                case videoDeviceStatePlayFastReverse:
                    NotifyDeviceStateChanged(state);
                    break;

                // Tape end, file exists and the two size codes are not forwarded.
                case ERROR_TAPE_END:
                    break;
                case ERROR_FILE_EXIST:
                    break;
                case NORMAL_SIZE:
                case WIDE_SIZE:
                    break;

                default:
                    break;
            }
        }

        private delegate void dgDeviceStateChanged(int stateCode);
        /// <summary>
        /// Queues the code at Send priority and returns. The flags set in DeviceStateChanged are
        /// already updated when the UI handler runs.
        /// </summary>
        private void NotifyDeviceStateChanged(int stateCode)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new dgDeviceStateChanged(cllNotifyDeviceStateChanged), stateCode);
            return;
        }

        /// <summary>
        /// Runs on the UI thread for each forwarded code and switches controls, flags and the
        /// wrapper. It shows the end-of-capture messages and reruns InitiLink on power-on and
        /// resume. Any exception is swallowed.
        /// </summary>
        private void cllNotifyDeviceStateChanged(int stateCode)
        {
            try
            {                
                String destPath = null;
                string destFreeSpace = null;
                double totalByte = 0;
                double freeByte = 0;
                uint cameraProduct = 0;                

                switch (stateCode)
                {
                    // Power-on rebuilds the preview host. InitiLink already sets volume and
                    // preview state; this branch repeats those and shows the timecode.
                    case DEVICE_STATE_ON:
                        this.isInitSuccess = this.InitiLink();
                        if (!this.isInitSuccess)
                        {
                            this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_1);
                            this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                            this.borderPlayerWindow.Visibility = Visibility.Hidden;
                            return;
                        }
                        // Muted sends 0, otherwise the slider value.
                        uint volumn = 0;
                        if (this.m_Muting == (int)WHETHER.MUTING)
                        {                            
                            this.iLinkImporter.SetPreviewVolume(MIN_VOLUME_VALUE);
                        }
                        else
                        {
                            volumn = (uint)this.sliderVolumeSize.Value;
                            this.iLinkImporter.SetPreviewVolume(volumn);
                        }                        
                        deviceState = this.iLinkImporter.GetDeviceState();                        
                        if (deviceState == videoDeviceState.CAMCORDER_IN_STOP
                            || deviceState == videoDeviceState.CAMCORDER_IN_ERROR)
                        {
                            this.StopState();
                        }
                        else
                        {
                            this.PlayState();
                        }
                        this.txtShowCapturingTime.Visibility = Visibility.Visible;                                                            
                        break;

                    // Power-off or removal stops the camera timer and the device and hides the
                    // preview. The removed-device message appears only when a capture was running,
                    // the device is off, and no success arrived first.
                    case DEVICE_STATE_OFF:
                    case ERROR_DEVICE_REMOVED:
                        this.captureTimer.Stop();
                        m_ElapsedSeconds = 0;
                        this.iLinkImporter.Stop();
                        this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_1);
                        this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                        this.borderPlayerWindow.Visibility = Visibility.Hidden;
                        this.txtShowCapturingTime.Visibility = Visibility.Hidden;
                        // A capture that already ended with CAPTURE_SUCCESSED set isSuccess, which
                        // suppresses this message.
                        if (this.isDeviceCaptruring)
                        {
                            if (!this.isDeviceStateOn)
                            {
                                if (!this.isSuccess)
                                {
                                    this.Activate();
                                    this.isSuccess = false;                                    
                                    Util.WriteExceptionInfo("MES-40");
                                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_CAMERA_REMOVED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                        }
                        this.NotTapeState();
                        this.isDeviceCaptruring = false;                        
                        this.isDeviceCaptruringForPower = false;

                        break;

                    // Normal end of a capture. Controls are restored, and while the device is on,
                    // the completion message is shown. For auto captures that made more than one
                    // file, frame-drop and split notices follow. Then the disk gauge and suggested
                    // folder name are refreshed.
                    case CAPTURE_SUCCESSED:
                        if (!this.isCamera)
                        {
                            this.StopCapturingState();
                            this.StopState();
                        }
                        else
                        {
                            this.CameraState();
                        }
                        if (this.isDeviceStateOn)
                        {
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            this.isSuccess = true;
                            this.Activate();
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CAPTURE_FINISH, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            // IsChecked.Value is read directly, so auto mode with 3 files and any
                            // dropped frame shows the frame-loss notice.
                            if (rdoIsAutoCapture.IsChecked.Value && this.splitFileCount > 1)
                            {
                                if (this.isFrameDropped)
                                {
                                    this.Activate();
                                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_FRAME_LOST_DETECTED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                // Split notice: more than one split, or a single split when the
                                // wrapper's file count equals the files created. For example, 3
                                // files with FileCount 3 shows it, and FileCount 2 does not.
                                if (this.isFileCaptureSplit)
                                {
                                    if (captureSplitCount > 1)
                                    {
                                        this.Activate();
                                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_SPLIT_DIT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                    else if (this.notifysplitFileCount == this.splitFileCount)
                                    {
                                        this.Activate();
                                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_SPLIT_DIT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                }
                            }
                        }

                        // Free space changed during the capture, so the gauge and default folder
                        // name are rebuilt.
                        destPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                        destFreeSpace = DiskInfoGetter.GetDiskAvailableFreeSpace(destPath);
                        totalByte = DiskInfoGetter.GetDiskTotalByte(destPath);
                        freeByte = DiskInfoGetter.GetDiskAvailableFreeByte(destPath);
                        this.pbarDiskSpace.Maximum = totalByte;
                        this.pbarDiskSpace.Minimum = 0;
                        this.pbarDiskSpace.Value = totalByte - freeByte;
                        this.lblDiskSpace.Content = string.Format(this.stringLoader.GetString(DISK_FREE_SPACE), destFreeSpace);
                        this.txtNewFolderName.Text = FolderCreator.BuildFolderName(destPath);
                        break;

                    // Copy protection stops capture state and shows its message; the preview is
                    // left as it was.
                    case ERROR_COPY_PROTECTED:
                        this.isDeviceCaptruring = false;
                        this.isDeviceCaptruringForPower = false;
                        this.StopCapturingState();
                        this.Activate();
                        Util.WriteExceptionInfo("MES-41");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_COPY_PROTECT_DETECTED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;

                    // Device change during a capture. It stops the timer and restores controls,
                    // keeping the preview for hand capture. Hand capture after a stop, or a
                    // capture started in camera mode, ends without a message. Otherwise, after one
                    // second, the device state picks the message.
                    case ERROR_DEVICE_CHANGED:
                        this.captureTimer.Stop();
                        m_ElapsedSeconds = 0;
                        this.StopCapturingState();
                        if (this.rdoIsHandCapture.IsChecked == true)
                        {
                            this.PlayState();
                        }
                        else
                        {
                            this.StopState();
                        }
                        // isStopState means the tape was stopped during this capture.
                        if (this.isStopState)
                        {
                            if (this.rdoIsHandCapture.IsChecked == true && !this.isCameraImport)
                            {
                                return;
                            }
                        }
                        // A capture started in camera mode consumes the flag and ends silently.
                        if (this.isCameraImport)
                        {
                            this.isCameraImport = false;
                            return;
                        }
                        this.Activate();
                        // The UI thread sleeps for one second before reading the device state.
                        Thread.Sleep(1000);
                        // Play shows nothing, record or record-pause shows the video-standard
                        // message, and any other state shows the camera-state message.
                        videoDeviceState state = this.iLinkImporter.GetDeviceState();
                        switch (state)
                        {
                            case videoDeviceState.CAMCORDER_IN_PLAY:
                                break;
                            case videoDeviceState.CAMCORDER_IN_RECORD:
                            case videoDeviceState.CAMCORDER_IN_RECORD_PAUSE:
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_VIDEO_STANDARD_CHANGED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                break;
                            default:
                                Util.WriteExceptionInfo("MES-44");
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_CAMERA_STATE_CHANGED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                break;
                        }                        
                        this.isDeviceCaptruring = false;
                        this.isDeviceCaptruringForPower = false;
                        if (this.isCamera)
                        {
                            this.CameraState();
                        }
                        break;

                    // Disk full stops the timer. Outside camera mode it also stops the device and
                    // hides the preview, then shows the disk-full message.
                    case ERROR_DISK_FULL:
                        this.captureTimer.Stop();
                        m_ElapsedSeconds = 0;
                        this.isDeviceCaptruring = false;
                        this.isDeviceCaptruringForPower = false;
                        // Camera mode keeps the device running and only resets the camera layout.
                        if (!this.isCamera)
                        {
                            this.iLinkImporter.Stop();
                            this.StopCapturingState();
                            this.StopState();
                        }
                        else
                        {
                            this.CameraState();
                        }
                        this.Activate();                        
                        Util.WriteExceptionInfo("MES-19");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_FULLDISK_IMPORTING, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;

                    // Old-date stops capture state and hides the preview; DeviceStateChanged has
                    // already set isOldDate so the success that follows is skipped.
                    case ERROR_OLDDATE:
                        this.StopCapturingState();
                        this.StopState();
                        this.isDeviceCaptruring = false;
                        this.isDeviceCaptruringForPower = false;
                        this.Activate();                        
                        Util.WriteExceptionInfo("MES-42");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_RECORDING_DATE_RETURN, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;

                    // Also handles ERROR_FOLDER_READ_ONLY and ERROR_DESTINATION_LOST, which
                    // DeviceStateChanged forwards under this code.
                    case ERROR_UNKNOWN:
                        this.captureTimer.Stop();
                        m_ElapsedSeconds = 0;
                        this.isDeviceCaptruring = false;
                        this.isDeviceCaptruringForPower = false;
                        if (!this.isCamera)
                        {
                            this.iLinkImporter.Stop();
                            this.StopCapturingState();
                            this.StopState();
                        }
                        else
                        {
                            this.CameraState();
                        }
                        this.Activate();
                        Util.WriteExceptionInfo("MES-28");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;

                    // No tape: transport and capture controls are disabled and the _2 message is
                    // shown.
                    case TAPE_NOT_EXSIT:
                            this.isTapeExist = false;
                            this.isDeviceCaptruring = false;                            
                            this.isDeviceCaptruringForPower = false;
                            this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_2);
                            this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                            this.borderPlayerWindow.Visibility = Visibility.Hidden;
                            this.NotTapeState();
                            break;

                        // Cleaning tape is handled like a missing tape, with the _5 message.
                        case TAPE_CLEANING:
                            this.isTapeExist = false;
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_5);
                            this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                            this.borderPlayerWindow.Visibility = Visibility.Hidden;
                            this.NotTapeState();                            
                            break;

                        // Tape inserted. Camera mode gets the camera layout and a visible preview.
                        // Otherwise the layout follows isMMV, an HDV_18M_* mode leaves the preview
                        // hidden and sets isHDVAutoMode, and the device state picks preview or
                        // message.
                        case TAPE_EXSIT:
                            this.isTapeExist = true;
                            if (this.isCamera)
                            {
                                this.CameraState();
                                this.PlayState();
                            }
                            else
                            {
                                // isMMV is the value from the latest CAMMODE_VTR handling.
                                if (this.isMMV)
                                {
                                    this.MMVState();
                                }
                                else
                                {
                                    this.DVorHDVState();
                                    this.hdvMode = this.iLinkImporter.GetHdvMode();
                                    // For HDV_18M_* modes the controls stay disabled and every
                                    // later transport state makes the window stop the device.
                                    if (this.hdvMode == videoDeviceHdvMode.HDV_18M_PROGRESIVE ||
                                        this.hdvMode == videoDeviceHdvMode.HDV_18M_INTERLACE
                                        )
                                    {
                                        this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_3);
                                        this.NotTapeState();
                                        this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                                        this.borderPlayerWindow.Visibility = Visibility.Hidden;
                                        this.isHDVAutoMode = true;
                                        return;
                                    }
                                }
                                // Stop or error hides the preview; any other state shows it.
                                deviceState = this.iLinkImporter.GetDeviceState();
                                if (deviceState == videoDeviceState.CAMCORDER_IN_STOP
                            || deviceState == videoDeviceState.CAMCORDER_IN_ERROR)
                                {
                                    this.StopState();
                                }
                                else
                                {
                                    this.PlayState();
                                }
                                this.txtShowCapturingTime.Visibility = Visibility.Visible;                                
                            }
                            break;

                        // VTR mode: the capabilities value picks MMV, HDV or plain DV and sets
                        // isMMV and isHDV to match. HDV_18M_* modes then disable everything, as in
                        // TAPE_EXSIT.
                        case CAMMODE_VTR:
                            this.isCamera = false;

                            // Only MMV_MODE and HDV_MODE are recognized; any other value is
                            // treated as DV.
                            cameraProduct = iLinkImporter.GetVideoDeviceCapabilities();
                            if (cameraProduct == MMV_MODE)
                            {
                                this.MMVState();
                                this.isMMV = true;
                                this.isHDV = false;
                            }
                            else if (cameraProduct == HDV_MODE)
                            {
                                this.DVorHDVState();
                                this.isHDV = true;
                                this.isMMV = false;
                            }
                            else
                            {
                                this.DVorHDVState();
                                this.isMMV = false;
                                this.isHDV = false;
                            }
                            // hdvMode is also what STREAM_START and STREAM_STOP check.
                            this.hdvMode = this.iLinkImporter.GetHdvMode();
                            if (this.hdvMode == videoDeviceHdvMode.HDV_18M_PROGRESIVE ||
                                this.hdvMode == videoDeviceHdvMode.HDV_18M_INTERLACE
                                )
                            {
                                this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_3);
                                this.NotTapeState();
                                this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                                this.borderPlayerWindow.Visibility = Visibility.Hidden;
                                this.isHDVAutoMode = true;
                                return;
                            }
                            deviceState = this.iLinkImporter.GetDeviceState();
                            if (deviceState == videoDeviceState.CAMCORDER_IN_STOP
                        || deviceState == videoDeviceState.CAMCORDER_IN_ERROR)
                            {
                                this.StopState();
                            }
                            else
                            {
                                this.PlayState();
                            }
                            this.txtShowCapturingTime.Visibility = Visibility.Visible;
                            break;

                        // Camera mode selects hand capture and shows the preview only if a tape is
                        // in.
                        case CAMMODE_CAMERA:
                            this.isCamera = true;

                            this.CameraState();
                            if (this.isTapeExist)
                            {
                                this.PlayState();
                            }
                            break;

                        // Stream stop during a capture keeps the preview for hand capture, hides
                        // it otherwise, and shows the camera-state message.
                        case ERROR_STREAM_STOPPED:
                            this.StopCapturingState();
                            if (this.rdoIsHandCapture.IsChecked == true)
                            {
                                this.PlayState();
                            }
                            else
                            {
                                this.StopState();
                            }
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            Activate();
                            Util.WriteExceptionInfo("MES-44");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_CAMERA_STATE_CHANGED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            break;

                        // User abort outside camera mode. A batch capture started from the button
                        // reports completion, since the batch time ran out. The capture controls
                        // are restored and the preview hidden in every non-camera case.
                        case ERROR_USER_ABORTED:
                            if (!this.isCamera)
                            {
                                // Both conditions are needed: only batch mode with a running
                                // capture counts as a finished capture here.
                                if ((this.rdoIsSetBatchTime.IsChecked == true && this.rdoIsSetBatchTime.IsChecked != null) && (this.isClickedBtnStartImporter))
                                {
                                    this.isDeviceCaptruring = false;
                                    this.isDeviceCaptruringForPower = false;
                                    this.Activate();
                                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CAPTURE_FINISH, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    if (rdoIsAutoCapture.IsChecked.Value && this.splitFileCount > 1)
                                    {
                                        if (this.isFrameDropped)
                                        {
                                            this.Activate();
                                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_FRAME_LOST_DETECTED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        }
                                        if (this.isFileCaptureSplit)
                                        {
                                            if (captureSplitCount > 1)
                                            {
                                                this.Activate();
                                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_SPLIT_DIT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            }
                                            else if (this.notifysplitFileCount == this.splitFileCount) {
                                                this.Activate();
                                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_SPLIT_DIT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            }
                                        }
                                    }
                                }

                                this.StopCapturingState();
                                this.StopState();
                            }
                            break;

                        // End of the video stream: treated as a finished capture with the
                        // completion message, optional auto-capture notices and a disk refresh,
                        // like CAPTURE_SUCCESSED but without testing isDeviceStateOn.
                        case ERROR_VIDEO_STREAM_STOPPED:
                        case ERROR_TAPE_END:
                            this.StopCapturingState();
                            this.StopState();
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            this.Activate();
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CAPTURE_FINISH, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            if (rdoIsAutoCapture.IsChecked.Value && this.splitFileCount > 1)
                            {
                                if (this.isFrameDropped)
                                {
                                    this.Activate();
                                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_FRAME_LOST_DETECTED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                if (this.isFileCaptureSplit)
                                {
                                    if (captureSplitCount > 1)
                                    {
                                        this.Activate();
                                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_SPLIT_DIT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                    else if (this.notifysplitFileCount == this.splitFileCount)
                                    {
                                        this.Activate();
                                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_SPLIT_DIT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                }
                            }

                            destPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                            destFreeSpace = DiskInfoGetter.GetDiskAvailableFreeSpace(destPath);
                            totalByte = DiskInfoGetter.GetDiskTotalByte(destPath);
                            freeByte = DiskInfoGetter.GetDiskAvailableFreeByte(destPath);
                            this.pbarDiskSpace.Maximum = totalByte;
                            this.pbarDiskSpace.Minimum = 0;
                            this.pbarDiskSpace.Value = totalByte - freeByte;
                            this.lblDiskSpace.Content = string.Format(this.stringLoader.GetString(DISK_FREE_SPACE), destFreeSpace);
                            this.txtNewFolderName.Text = FolderCreator.BuildFolderName(destPath);
                            break;

                        // Power-play stops the device and hides the preview.
                        case POWER_PLAY:
                            this.iLinkImporter.Stop();
                            this.StopState();
                            break;

                        // Power-capture stops the wrapper's capture and restores the layout for
                        // the device type.
                        case POWER_CAPTURE:
                            this.isDeviceCaptruring = false;
                            this.iLinkImporter.StopCapturing();
                            this.StopCapturingState();
                            if (this.isCamera)
                            {
                                this.CameraState();
                            }
                            else
                            {
                                this.StopState();
                            }
                            // isDeviceCaptruring was cleared above, so only this flag can still
                            // show that a capture was running; the message then appears once.
                            if (this.isDeviceCaptruringForPower)
                            {
                                this.Activate();
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_CAMERA_REMOVED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                this.isDeviceCaptruringForPower = false;
                            }
                            break;

                        // Closing goes through OnClosing, which refuses while a capture started
                        // from the button is running.
                        case POWER_CURRENT:
                            this.Close();
                            break;

                        // Stopping first clears isClickedBtnStartImporter so that OnClosing allows
                        // the close.
                        case POWER_PROGRAM:
                            this.StopCapturing();
                            this.Close();
                            break;

                        // Stream not started ends capture state silently.
                        case ERROR_STREAM_NOT_STARTED:
                            this.StopCapturingState();
                            this.StopState();
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            break;

                        // Too many dropped frames ends the capture with the importing-error
                        // message.
                        case ERROR_FRAME_TOO_MANY_DROPPED:
                            this.StopCapturingState();
                            this.StopState();
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            this.Activate();
                            Util.WriteExceptionInfo("MES-59");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            break;

                        // The DASHVR variant ends the capture and activates the window without a
                        // message.
                        case ERROR_FRAME_TOO_MANY_DROPPED_DASHVR:
                            this.StopCapturingState();
                            this.StopState();
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            this.Activate();
                            break;

                        // A mix of video standards ends the capture with the video-standard
                        // message.
                        case ERROR_NTSC_AND_PAL_MIXED:
                            this.StopCapturingState();
                            this.StopState();
                            this.isDeviceCaptruring = false;
                            this.isDeviceCaptruringForPower = false;
                            this.Activate();
                            Util.WriteExceptionInfo("MES-43");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_VIDEO_STANDARD_CHANGED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            break;

                        // In HDV_18M_* modes the stream start is ignored; otherwise a present tape
                        // shows the preview.
                        case STREAM_START:
                            if (this.hdvMode == videoDeviceHdvMode.HDV_18M_PROGRESIVE ||
                                this.hdvMode == videoDeviceHdvMode.HDV_18M_INTERLACE
                                )
                            {
                                return;
                            }
                            if (this.isTapeExist)
                            {
                                this.PlayState();
                            }
                            break;

                        // Stream stop hides the preview during a capture. Outside one, in VTR
                        // mode, the stop that follows a slowest-forward is skipped once; otherwise
                        // the preview hides unless the device was removed, and HDV pause adds the
                        // _4 message.
                        case STREAM_STOP:
                            if (this.hdvMode == videoDeviceHdvMode.HDV_18M_PROGRESIVE ||
                                this.hdvMode == videoDeviceHdvMode.HDV_18M_INTERLACE
                            )
                            {
                                return;
                            }
                            // During a capture only the preview is hidden; the capture controls
                            // stay as they are.
                            if (this.isClickedBtnStartImporter)
                            {
                                this.StopState();
                            }
                            else
                            {
                                // This local variable shadows the capturingMode field, which is
                                // not changed here.
                                camcorderMode capturingMode = iLinkImporter.GetCamcorderMode();
                                if (capturingMode == camcorderMode.CAMCORDER_IN_VTR && !this.isCamera)
                                {
                                    // Consumes the flag set by the slowest-forward state.
                                    if (this.isSlowestForward)
                                    {
                                        this.isSlowestForward = false;
                                        return;
                                    }
                                    if (!this.isDeviceRemove)
                                    {
                                        this.StopState();
                                    }
                                    // A device reporting HDV_MODE here sets isHDV even if no VTR
                                    // code set it.
                                    cameraProduct = iLinkImporter.GetVideoDeviceCapabilities();
                                    if (cameraProduct == HDV_MODE)
                                    {
                                        this.isHDV = true;
                                    }
                                    if (this.isHDV && this.isHDVPause)
                                    {
                                        this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                                    }
                                }
                                
                            }                            
                            break;

                        // Device stopped: playback flags are cleared. Outside a capture the
                        // wrapper returns to NOTHING_MODE; during one, isStopState records the
                        // stop for device-change handling. The timecode is refreshed at once
                        // outside camera mode.
                        case videoDeviceStateStop: //eRTS9000_MEDIA_STATE_STOP
                            this.isPlay = false;
                            this.isStop = true;
                            this.isStepEnable = false;
                            // The two tests cover the two cases of the same flag: the mode reset
                            // outside a capture and the stop flag during one.
                            if (!this.isClickedBtnStartImporter)
                            {
                                this.iLinkImporter.SetFlags(powerStatus.NOTHING_MODE);
                            }
                            if (this.isClickedBtnStartImporter)
                            {
                                isStopState = true;
                            }
                            // Shows the final timecode at once instead of waiting for the next 100
                            // ms tick.
                            string timeCode = "";
                            this.iLinkImporter.GetTimecode(ref timeCode);
                            if (!string.IsNullOrEmpty(timeCode) && !this.isCamera)
                            {
                                txtShowCapturingTime.Text = timeCode;
                            }
                            break;

                        // Play state: in HDV_18M_* modes the device is stopped; otherwise the stop
                        // flag is cleared, the preview shown and focus moved to the play button.
                        case videoDeviceStatePlay: //eRTS9000_MEDIA_STATE_PLAY
                            this.isPlay = true;
                            this.isStop = false;
                            this.isStepEnable = false;
                            // Every transport case below applies the same rule: in HDV auto mode
                            // any movement is answered with Stop.
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            else
                            {
                                this.isStopState = false;
                                this.PlayState();
                                btnPlay.Focus();
                            }
                            break;

                        // Pause state enables stepping and, outside HDV auto mode, hides the
                        // preview with the _4 message and focuses the pause button.
                        case videoDeviceStatePause: //eRTS9000_MEDIA_STATE_PAUSE
                            this.isStepEnable = true;
                            this.isStop = false;
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            else
                            {
                                this.StopState();
                                this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                                btnPause.Focus();
                            }                            
                            break;

                        // Slowest forward sets isSlowestForward so the STREAM_STOP that follows
                        // does not hide the preview a second time.
                        case videoDeviceStatePlaySlowestForward: //eRTS9000_MEDIA_STATE_SLOW_FORWARD_NORMAL
                            this.isSlowestForward = true;
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            else
                            {
                                this.StopState();
                                this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                            }
                            break;

                        // For this and the remaining transport states only HDV auto mode acts, by
                        // stopping the device.
                        case videoDeviceStatePlaySlowestReverse: //eRTS9000_MEDIA_STATE_SLOW_REVERSE_NORMAL
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        // Step forward hides the preview with the _4 message outside HDV auto
                        // mode.
                        case videoDeviceStateStepForward: //eRTS9000_MEDIA_STATE_STEP_FORWARD
                            this.isStop = false;
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            else
                            {
                                this.StopState();
                                this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_4);
                            }
                            break;

                        case videoDeviceStateStepReverse: //eRTS9000_MEDIA_STATE_STEP_REVERSE
                            this.isStop = false;
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStateFastForward:
                            this.isStop = false;
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;
                        case videoDeviceStateFastReverse: //eRTS9000_MEDIA_STATE_FAST_REVERSE
                            this.isStop = false;
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStateRecord: //eRTS9000_MEDIA_STATE_RECORD
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStateRecordPause: //eRTS9000_MEDIA_STATE_RECORD_PAUSE
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStatePlayReverse: //SOF_MEDIA_AVI_REVERSE_NORMAL
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStatePlayForward: //SOF_MEDIA_AVI_FOWARD_NORMAL
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStatePlayFastForward: //SOF_MEDIA_AVI_FAST_FOWARD
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStatePlayFastReverse: //SOF_MEDIA_AVI_FAST_REVERSE
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStatePlayFastestForward: //SOF_MEDIA_AVI_FAST_FOWARD_NORMAL
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        case videoDeviceStatePlayFastestReverse: //SOF_MEDIA_AVI_FAST_REVERSE_NORMAL
                            if (this.isHDVAutoMode)
                            {
                                this.iLinkImporter.Stop();
                            }
                            break;

                        //for suspend and resume
                        case COPUTER_RESUME:
                            // Resume reruns device initialization only when no capture was
                            // running, with the same volume and preview steps as DEVICE_STATE_ON;
                            // the window is activated in every case.
                            if (!this.isClickedBtnStartImporter)
                            {
                                this.isInitSuccess = this.InitiLink();
                                if (!this.isInitSuccess)
                                {
                                    this.txtNonePlayerWindow.Text = this.stringLoader.GetString(IMP_IC_01_RES_36_1);
                                    this.gridNonePlayerWindow.Visibility = Visibility.Visible;
                                    this.borderPlayerWindow.Visibility = Visibility.Hidden;
                                    return;
                                }
                                uint volumnResume = 0;
                                if (this.m_Muting == (int)WHETHER.MUTING)
                                {
                                    this.iLinkImporter.SetPreviewVolume(MIN_VOLUME_VALUE);
                                }
                                else
                                {
                                    volumnResume = (uint)this.sliderVolumeSize.Value;
                                    this.iLinkImporter.SetPreviewVolume(volumnResume);
                                }
                                deviceState = this.iLinkImporter.GetDeviceState();
                                if (deviceState == videoDeviceState.CAMCORDER_IN_STOP
                                    || deviceState == videoDeviceState.CAMCORDER_IN_ERROR)
                                {
                                    this.StopState();
                                }
                                else
                                {
                                    this.PlayState();
                                }
                                this.txtShowCapturingTime.Visibility = Visibility.Visible;
                            }
                            // Activated whether or not initialization ran.
                            Activate();
                            break;

                        // These codes reach the UI but have no handling.
                        case CAPTURE_FAILED:
                            break;
                        case ERROR_FILE_EXIST:
                            break;
                        case CAMMODE_UNKNOWN:
                            break;
                        case TAPE_UNKNOWN:
                            break;
                        case NORMAL_SIZE:
                            break;
                        case WIDE_SIZE:
                            break;
                    }
            }
            catch
            {
            }
        }

        public void PlaySiteChanged(string playsite)
        {
        }

        /// <summary>
        /// Called by the wrapper without going through the dispatcher; it only sets fields that are
        /// read later on the UI thread at the end of a capture.
        /// </summary>
        public void onNotifyCaptureSplit()
        {
            this.isFileCaptureSplit = true;
            this.captureSplitCount++;
        }

        private delegate void UpdateCapturingTime(string playsite);
        /// <summary>
        /// Uses Invoke, so the calling thread waits until the UI has shown the text.
        /// </summary>
        private void ShowCapturingTime(string playsite)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new UpdateCapturingTime(cllShowCapturingTime), playsite);
        }

        /// <summary>
        /// Shows the given position text, with the same placeholders as callNotifyTimeCodeView when
        /// it is empty.
        /// </summary>
        private void cllShowCapturingTime(string playsite)
        {
            string timecode = null;
            timecode = playsite;
            if (string.IsNullOrEmpty(timecode))
            {
                if (this.isCamera || this.isMMV)
                {
                    timecode = "--:--:--";
                }
                else
                {
                    timecode = "--:--:--:--";
                }
            }
            this.txtShowCapturingTime.Text = timecode;
        }

        private delegate void UpdatePowerProgram();
        /// <summary>
        /// Queues a save and close on the UI thread.
        /// </summary>
        private void IlinkUpdatePowerProgram()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new UpdatePowerProgram(cllIlinkUpdatePowerProgram));
        }

        /// <summary>
        /// Settings are saved here and again in OnClosing. Close still goes through OnClosing,
        /// which refuses while a capture started from the button is running.
        /// </summary>
        private void cllIlinkUpdatePowerProgram()
        {
            SaveLastSetInfo();
            this.Close();
        }
        #endregion

        #region created file event
        /// <summary>
        /// The count itself is not kept; any call marks the current capture as having dropped
        /// frames.
        /// </summary>
        public void onNotifyDroppedFrames(UInt32 DroppedFrames)
        {
            this.isFrameDropped = true;
        }

        /// <summary>
        /// Keeps only the last count reported, which is compared with splitFileCount at the end of
        /// a capture.
        /// </summary>
        public void onNotifyFileCount(UInt32 FileCount)
        {
            notifysplitFileCount = FileCount;
        }

        /// <summary>
        /// Counts files created in the current capture; the name is not used.
        /// </summary>
        public void onNotifyCreateCaptureFile(string fileName)
        {
            splitFileCount++;
        }

        public void onNotifyCaptureStartTime()
        {

        }
        #endregion

        #region  about desktop icon
        /// <summary>
        /// Takes the My Pictures path and replaces its last part with "Videos":
        /// "C:\Users\name\Pictures" becomes "C:\Users\name\Videos". It assumes both folders have
        /// the same parent.
        /// </summary>
        private string GetVideosPath()
        {
            //  获得win7系统视频（Videos）的路径
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            int lastIndex = strPath.LastIndexOf("\\");
            int itotal = strPath.Length;
            // A path without a backslash gives lastIndex -1, and Substring then throws.
            string path = strPath.Substring(0, lastIndex) + "\\Videos";
            return path;
        }

        /// <summary>
        /// Returns the My Pictures folder as given by the environment.
        /// </summary>
        private string GetPicturesPath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        }
        #endregion

        #region private function (usercontrol state)
        /// <summary>
        /// Layout while capturing: every transport, mode, time and destination control is disabled,
        /// and the start/stop button is left as it is.
        /// </summary>
        private void StartCapturingState()
        {
            this.btnPlay.IsEnabled = false;
            this.btnPause.IsEnabled = false;
            this.btnStop.IsEnabled = false;
            this.btnFastReverse.IsEnabled = false;
            this.btnFastForward.IsEnabled = false;
            this.btnSlowReverse.IsEnabled = false;
            this.btnSlowForward.IsEnabled = false;
            this.btnStepReverse.IsEnabled = false;
            this.btnStepForward.IsEnabled = false;

            this.rdoIsAutoCapture.IsEnabled = false;
            this.rdoIsSetBatchTime.IsEnabled = false;
            this.rdoIsHandCapture.IsEnabled = false;
            this.chkIsRewindTape.IsEnabled = false;
            this.txtSetCapturingTime.IsEnabled = false;
            this.btnImporterTimeAdd.IsEnabled = false;
            this.btnImporterTimeSubtract.IsEnabled = false;
            this.imgStepperUp.Opacity = 0.3;
            this.imgStepperDown.Opacity = 0.3;
            this.lblMin.IsEnabled = false;
            this._0_720min.IsEnabled = false;


            this.lblDestinationFolder.IsEnabled = false;
            this.cboDestinationFolder.IsEnabled = false;
            this.pbarDiskSpace.IsEnabled = false;
            this.lblDiskSpace.IsEnabled = false;
            this.chkIsGreateNewFolder.IsEnabled = false;
            this.lblNewFolderName.IsEnabled = false;
            this.txtNewFolderName.IsEnabled = false;


        }
        /// <summary>
        /// Layout after a capture. Transport buttons are enabled for the device type, with slow
        /// reverse and step off for MMV. Mode, time and rewind controls follow the checked radio
        /// button. Destination controls return unless the capture was started under PMB. Also
        /// clears isClickedBtnStartImporter.
        /// </summary>
        private void StopCapturingState()
        {
            // MMV leaves stepping as it was; the other branch also turns stepping off.
            if (this.isMMV)
            {
                this.btnPlay.IsEnabled = true;
                this.btnPause.IsEnabled = true;
                this.btnStop.IsEnabled = true;
                this.btnFastReverse.IsEnabled = true;
                this.btnFastForward.IsEnabled = true;
                this.btnSlowReverse.IsEnabled = false;
                this.btnSlowForward.IsEnabled = true;
                this.btnStepReverse.IsEnabled = false;
                this.btnStepForward.IsEnabled = false;
            }
            else
            {
                this.btnPlay.IsEnabled = true;
                this.btnPause.IsEnabled = true;
                this.btnStop.IsEnabled = true;
                this.btnFastReverse.IsEnabled = true;
                this.btnFastForward.IsEnabled = true;
                this.btnSlowReverse.IsEnabled = true;
                this.btnSlowForward.IsEnabled = true;
                this.btnStepReverse.IsEnabled = true;
                this.btnStepForward.IsEnabled = true;
                this.isStepEnable = false;
            }
            // Mode controls return regardless of device type.
            this.rdoIsAutoCapture.IsEnabled = true;
            this.rdoIsSetBatchTime.IsEnabled = true;
            this.rdoIsHandCapture.IsEnabled = true;
            if (this.rdoIsAutoCapture.IsChecked == true && this.rdoIsAutoCapture.IsChecked != null)
            {
                this.chkIsRewindTape.IsEnabled = true;
            }
            else
            {
                this.chkIsRewindTape.IsEnabled = false;
            }
            if (this.rdoIsSetBatchTime.IsChecked == true && this.rdoIsSetBatchTime.IsChecked != null)
            {
                this.txtSetCapturingTime.IsEnabled = true;
                this.btnImporterTimeAdd.IsEnabled = true;
                this.btnImporterTimeSubtract.IsEnabled = true;
                this.imgStepperUp.Opacity = 1;
                this.imgStepperDown.Opacity = 1;
                this.lblMin.IsEnabled = true;
                this._0_720min.IsEnabled = true;
            }
            else
            {
                this.txtSetCapturingTime.IsEnabled = false;
                this.btnImporterTimeAdd.IsEnabled = false;
                this.btnImporterTimeSubtract.IsEnabled = false;
                this.imgStepperUp.Opacity = 0.3;
                this.imgStepperDown.Opacity = 0.3;
                this.lblMin.IsEnabled = false;
                this._0_720min.IsEnabled = false;
            }
            // After a PMB-started capture the destination controls stay disabled.
            if (!this.isPMBbtnStartImporter)
            {
                this.lblDestinationFolder.IsEnabled = true;
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;
                if (this.chkIsGreateNewFolder.IsChecked == true && this.chkIsGreateNewFolder.IsChecked != null)
                {
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;

                }
            }
            this.pbarDiskSpace.IsEnabled = true;
            this.lblDiskSpace.IsEnabled = true;
            this.imgRec.Visibility = Visibility.Hidden;
            this.txtShowCapturingVideoText.Visibility = Visibility.Hidden;
            this.btnStartCapture.Content = this.stringLoader.GetString(START_CAPTURE_CONTENT);
            // Clearing this flag lets the window close and makes the button start a capture again.
            this.isClickedBtnStartImporter = false;
        }
        /// <summary>
        /// Camera layout: transport buttons, auto capture and rewind are disabled, batch and hand
        /// capture enabled, and hand capture checked. The minute box is enabled while the stepper
        /// images stay dimmed, and the timecode is blanked. Unlike StopCapturingState, it does not
        /// clear isClickedBtnStartImporter.
        /// </summary>
        private void CameraState()
        {

            this.btnPlay.IsEnabled = false;
            this.btnPause.IsEnabled = false;
            this.btnStop.IsEnabled = false;
            this.btnFastReverse.IsEnabled = false;
            this.btnFastForward.IsEnabled = false;
            this.btnSlowReverse.IsEnabled = false;
            this.btnSlowForward.IsEnabled = false;
            this.btnStepReverse.IsEnabled = false;
            this.btnStepForward.IsEnabled = false;

            // Auto capture is refused for cameras in StartCapturing as well, so the button is
            // disabled here.
            this.rdoIsAutoCapture.IsEnabled = false;
            this.chkIsRewindTape.IsEnabled = false;
            this.rdoIsSetBatchTime.IsEnabled = true;
            this.rdoIsHandCapture.IsEnabled = true;
            // The minute box is enabled here regardless of the checked radio button.
            this.txtSetCapturingTime.IsEnabled = true;
            this.btnImporterTimeAdd.IsEnabled = true;
            this.btnImporterTimeSubtract.IsEnabled = true;
            this.imgStepperUp.Opacity = 0.3;
            this.imgStepperDown.Opacity = 0.3;
            this.lblMin.IsEnabled = true;
            this._0_720min.IsEnabled = true;
            this.btnStartCapture.IsEnabled = true;
            // The same PMB rule as in the other state helpers.
            if (!this.isPMBbtnStartImporter)
            {
                this.lblDestinationFolder.IsEnabled = true;
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;
                if (this.chkIsGreateNewFolder.IsChecked == true && this.chkIsGreateNewFolder.IsChecked != null)
                {
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;

                }
            }
            this.pbarDiskSpace.IsEnabled = true;
            this.lblDiskSpace.IsEnabled = true;
            this.imgRec.Visibility = Visibility.Hidden;
            this.txtShowCapturingVideoText.Visibility = Visibility.Hidden;
            this.btnStartCapture.Content = this.stringLoader.GetString(START_CAPTURE_CONTENT);
            // Checking the radio button in code does not raise its Click handler, so the minute
            // controls keep the settings made above.
            this.rdoIsHandCapture.IsChecked = true;
            this.txtShowCapturingTime.Text = "";
        }
        /// <summary>
        /// Layout with no usable tape or device: every transport, mode and time control and the
        /// start button are disabled. Destination controls stay usable unless a PMB-started capture
        /// locked them.
        /// </summary>
        private void NotTapeState()
        {
            this.btnPlay.IsEnabled = false;
            this.btnPause.IsEnabled = false;
            this.btnStop.IsEnabled = false;
            this.btnFastReverse.IsEnabled = false;
            this.btnFastForward.IsEnabled = false;
            this.btnSlowReverse.IsEnabled = false;
            this.btnSlowForward.IsEnabled = false;
            this.btnStepReverse.IsEnabled = false;
            this.btnStepForward.IsEnabled = false;

            this.rdoIsAutoCapture.IsEnabled = false;
            this.rdoIsSetBatchTime.IsEnabled = false;
            this.rdoIsHandCapture.IsEnabled = false;
            this.chkIsRewindTape.IsEnabled = false;
            this.txtSetCapturingTime.IsEnabled = false;
            this.btnImporterTimeAdd.IsEnabled = false;
            this.btnImporterTimeSubtract.IsEnabled = false;
            this.imgStepperUp.Opacity = 0.3;
            this.imgStepperDown.Opacity = 0.3;
            this.lblMin.IsEnabled = false;
            this._0_720min.IsEnabled = false;
            // The start button is the one control disabled here that the other layouts enable, so
            // no capture can start without a tape or camera code.
            this.btnStartCapture.IsEnabled = false;
            if (!this.isPMBbtnStartImporter)
            {
                this.lblDestinationFolder.IsEnabled = true;
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;
                if (this.chkIsGreateNewFolder.IsChecked == true && this.chkIsGreateNewFolder.IsChecked != null)
                {
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;

                }
            }
            this.pbarDiskSpace.IsEnabled = true;
            this.lblDiskSpace.IsEnabled = true;
            this.imgRec.Visibility = Visibility.Hidden;
            this.txtShowCapturingVideoText.Visibility = Visibility.Hidden;
            this.btnStartCapture.Content = this.stringLoader.GetString(START_CAPTURE_CONTENT);
            // Clearing this lets the window close after a device loss during a capture.
            this.isClickedBtnStartImporter = false;
        }
        /// <summary>
        /// Tape layout for MMV devices: slow reverse and both step buttons are disabled, everything
        /// else in transport is enabled, and the mode and time controls follow the checked radio
        /// button.
        /// </summary>
        private void MMVState()
        {
            this.btnPlay.IsEnabled = true;
            this.btnPause.IsEnabled = true;
            this.btnStop.IsEnabled = true;
            this.btnFastReverse.IsEnabled = true;
            this.btnFastForward.IsEnabled = true;
            // Slow reverse and stepping are unavailable on MMV; btnPause_Click also keeps stepping
            // off for them.
            this.btnSlowReverse.IsEnabled = false;
            this.btnSlowForward.IsEnabled = true;
            this.btnStepReverse.IsEnabled = false;
            this.btnStepForward.IsEnabled = false;

            this.rdoIsAutoCapture.IsEnabled = true;
            this.rdoIsSetBatchTime.IsEnabled = true;
            this.rdoIsHandCapture.IsEnabled = true;
            if (this.rdoIsAutoCapture.IsChecked == true && this.rdoIsAutoCapture.IsChecked != null)
            {
                this.chkIsRewindTape.IsEnabled = true;
            }
            else
            {
                this.chkIsRewindTape.IsEnabled = false;
            }
            if (this.rdoIsSetBatchTime.IsChecked == true && this.rdoIsSetBatchTime.IsChecked != null)
            {
                this.txtSetCapturingTime.IsEnabled = true;
                this.btnImporterTimeAdd.IsEnabled = true;
                this.btnImporterTimeSubtract.IsEnabled = true;
                this.imgStepperUp.Opacity = 1;
                this.imgStepperDown.Opacity = 1;
                this.lblMin.IsEnabled = true;
                this._0_720min.IsEnabled = true;
            }
            else
            {
                this.txtSetCapturingTime.IsEnabled = false;
                this.btnImporterTimeAdd.IsEnabled = false;
                this.btnImporterTimeSubtract.IsEnabled = false;
                this.imgStepperUp.Opacity = 0.3;
                this.imgStepperDown.Opacity = 0.3;
                this.lblMin.IsEnabled = false;
                this._0_720min.IsEnabled = false;
            }
            if (!this.isPMBbtnStartImporter)
            {
                this.lblDestinationFolder.IsEnabled = true;
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;
                if (this.chkIsGreateNewFolder.IsChecked == true && this.chkIsGreateNewFolder.IsChecked != null)
                {
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;

                }
            }
            this.pbarDiskSpace.IsEnabled = true;
            this.lblDiskSpace.IsEnabled = true;
            this.btnStartCapture.IsEnabled = true;
        }
        /// <summary>
        /// Tape layout for DV and HDV devices: all transport buttons are enabled, and stepping
        /// waits for a pause after play.
        /// </summary>
        private void DVorHDVState()
        {
            this.btnPlay.IsEnabled = true;
            this.btnPause.IsEnabled = true;
            this.btnStop.IsEnabled = true;
            this.btnFastReverse.IsEnabled = true;
            this.btnFastForward.IsEnabled = true;
            this.btnSlowReverse.IsEnabled = true;
            this.btnSlowForward.IsEnabled = true;
            this.btnStepForward.IsEnabled = true;
            this.btnStepReverse.IsEnabled = true;
            // The step buttons are enabled but ignore clicks until btnPause_Click sets this flag.
            this.isStepEnable = false;
            this.rdoIsAutoCapture.IsEnabled = true;
            this.rdoIsSetBatchTime.IsEnabled = true;
            this.rdoIsHandCapture.IsEnabled = true;
            if (this.rdoIsAutoCapture.IsChecked == true && this.rdoIsAutoCapture.IsChecked != null)
            {
                this.chkIsRewindTape.IsEnabled = true;
            }
            else
            {
                this.chkIsRewindTape.IsEnabled = false;
            }
            if (this.rdoIsSetBatchTime.IsChecked == true && this.rdoIsSetBatchTime.IsChecked != null)
            {
                this.txtSetCapturingTime.IsEnabled = true;
                this.btnImporterTimeAdd.IsEnabled = true;
                this.btnImporterTimeSubtract.IsEnabled = true;
                this.imgStepperUp.Opacity = 1;
                this.imgStepperDown.Opacity = 1;
                this.lblMin.IsEnabled = true;
                this._0_720min.IsEnabled = true;
            }
            else
            {
                this.txtSetCapturingTime.IsEnabled = false;
                this.btnImporterTimeAdd.IsEnabled = false;
                this.btnImporterTimeSubtract.IsEnabled = false;
                this.imgStepperUp.Opacity = 0.3;
                this.imgStepperDown.Opacity = 0.3;
                this.lblMin.IsEnabled = false;
                this._0_720min.IsEnabled = false;
            }
            if (!this.isPMBbtnStartImporter)
            {
                this.lblDestinationFolder.IsEnabled = true;
                this.cboDestinationFolder.IsEnabled = true;
                this.chkIsGreateNewFolder.IsEnabled = true;
                if (this.chkIsGreateNewFolder.IsChecked == true && this.chkIsGreateNewFolder.IsChecked != null)
                {
                    this.lblNewFolderName.IsEnabled = true;
                    this.txtNewFolderName.IsEnabled = true;
                }
                else
                {
                    this.lblNewFolderName.IsEnabled = false;
                    this.txtNewFolderName.IsEnabled = false;

                }
            }
            this.pbarDiskSpace.IsEnabled = true;
            this.lblDiskSpace.IsEnabled = true;
            this.btnStartCapture.IsEnabled = true;
        }
        /// <summary>
        /// Shows the preview and hides the message grid; the message text is cleared as well.
        /// </summary>
        private void PlayState()
        {
            this.txtNonePlayerWindow.Text = "";
            this.borderPlayerWindow.Visibility = Visibility.Visible;
            this.gridNonePlayerWindow.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Hides the preview behind the message grid with an empty text; callers that want a
        /// message set it after this call.
        /// </summary>
        private void StopState()
        {
            this.txtNonePlayerWindow.Text = "";
            this.gridNonePlayerWindow.Visibility = Visibility.Visible;
            this.borderPlayerWindow.Visibility = Visibility.Hidden;
        }
        #endregion

        #region VolumeCallback
        /// <summary>
        /// Called by the preview host when its volume control changes; the change is applied on the
        /// UI thread.
        /// </summary>
        public void OnNotifyVolumeChange(int volume)
        {
            this.NotifyVolumeChange(volume);
        }

        private delegate void dlgtNotifyVolumeChange(int volume);

        private void NotifyVolumeChange(int volume)
        {
            // Invoke is synchronous, so the host waits until the slider and wrapper are updated.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new dlgtNotifyVolumeChange(callNotifyVolumeChange), volume);
        }

        /// <summary>
        /// Clamps the value to 0 to 100, moves the slider and sends the value to the wrapper. When
        /// the slider value changes, ValueChanged also unmutes and pushes the value back to the
        /// host's control.
        /// </summary>
        private void callNotifyVolumeChange(int volume)
        {
            uint volumeValue = (uint)volume;

            // 130 becomes 100; -5 first casts to a large uint and is then replaced by 0.
            if (volume > MAX_VOLUME_VALUE)
            {
                volumeValue = MAX_VOLUME_VALUE;
            }
            else if (volume < MIN_VOLUME_VALUE)
            {
                volumeValue = MIN_VOLUME_VALUE;
            }

            // The slider accepts the uint as a double.
            this.sliderVolumeSize.Value = volumeValue;
            this.iLinkImporter.SetPreviewVolume(volumeValue);
        }

        /// <summary>
        /// Called by the preview host when its mute state changes; the change is queued to the UI
        /// thread.
        /// </summary>
        public void OnNotifyVolumeStatus(bool IsMute)
        {
            this.NotifyVolumeStatus(IsMute);
        }

        private delegate void dlgtNotifyVolumeStatus(bool IsMute);

        private void NotifyVolumeStatus(bool IsMute)
        {
            // Unlike the volume callback, this uses BeginInvoke and does not wait.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new dlgtNotifyVolumeStatus(callNotifyVolumeStatus), IsMute);
        }

        /// <summary>
        /// Applies the host's mute state to m_Muting, the wrapper volume and the speaker icons. It
        /// does not call the host's SetMute, since the change came from there.
        /// </summary>
        private void callNotifyVolumeStatus(bool IsMute)
        {
            if (IsMute)
            {
                m_Muting = (int)WHETHER.MUTING;
                // Muting sends 0 and keeps the slider value for a later unmute.
                this.iLinkImporter.SetPreviewVolume(MIN_VOLUME_VALUE);
                this.imageMuting.Visibility = Visibility.Visible;
                this.imageSpeaker.Visibility = Visibility.Collapsed;
                this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_MUTING_TOOLTIP);
            }
            else
            {
                m_Muting = (int)WHETHER.NOTMUTING;
                 this.iLinkImporter.SetPreviewVolume((uint)this.sliderVolumeSize.Value);   
                this.imageMuting.Visibility = Visibility.Collapsed;
                this.imageSpeaker.Visibility = Visibility.Visible;
                this.btnTrumpet.ToolTip = this.stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
            }
        }
        #endregion

        /// <summary>
        /// Last window state other than Minimized, recorded by OnStateChanged and returned by
        /// GetWindowState.
        /// </summary>
        private WindowState m_windowState;
        public WindowState GetWindowState()
        {
            return m_windowState;
        }
        /// <summary>
        /// Keeps the owner window in step: minimizing this window re-enables and minimizes the
        /// owner, and any other state disables the owner, records the state and brings this window
        /// to the front.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                // The owner must be enabled before it is minimized so that it can be restored from
                // the taskbar.
                WindowManager.EnableWindow(this.parentWindowHandle, true);
                WindowManager.ShowWindow(this.parentWindowHandle, WindowManager.Minimize);
            }
            else
            {
                // While this window is shown the owner stays disabled and cannot take input.
                WindowManager.EnableWindow(this.parentWindowHandle, false);
                m_windowState = WindowState;
                this.Activate();
            }
  
            base.OnStateChanged(e);
        }
    }

}
