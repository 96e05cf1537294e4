namespace Importer
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Data;
    using System.Windows.Threading;

    using ImporterWrapper;
    using FolderSelector;
 
    public partial class AnalogImporterUI : Window, IAnalogCallbackRef, IVolumeCallback
    {
        #region Class

        /// <summary>
        /// Delegate signatures used to marshal device callbacks onto the window's Dispatcher. Each
        /// one matches the method it wraps; for example, UpdateCapturingTime carries the elapsed
        /// milliseconds to cllShowCapturingTime.
        /// </summary>
        private delegate void UpdateCapturingTime( uint tickTime );
        private delegate void UpdateCaptCompleted();
        /// <summary>
        /// The bool return type matches DestinationFolderLoader, which CheckPathThread queues with
        /// BeginInvoke; the returned value is not read by anyone.
        /// </summary>
        private delegate bool delegateDestinationFolderLoader();

        /// <summary>
        /// Parameterless signatures for the notification handlers. ShowCapturingDiskIsFull wraps
        /// its target in NotifyCapturingOtherProExisted; this works because only the empty
        /// signature has to match.
        /// </summary>
        private delegate void NotifyCapturingScheduled();
        private delegate void NotifyCapturingOtherProExisted();
        private delegate void NotifyCapturingDiskIsFull();
        private delegate void NotifyCapturingNASReadOnly();
        private delegate void NotifyCopyProtected();
        private delegate void NotifyTunerRelease();

        /// <summary>
        /// AnalogUpdatePowerCurrent and AnalogUpdatePowerProgram both wrap their targets in
        /// UpdatePowerCurrent, since the two delegate types have the same empty signature.
        /// </summary>
        private delegate void UpdatePowerCurrent();
        private delegate void UpdatePowerProgram();

        private delegate void dlgtNotifyCannotGetTunner();
        /// <summary>
        /// Carries the code that NotifyCapturingFailed forwards, so that cllNotifyErrorInfo can
        /// choose its branch after the BeginInvoke hop.
        /// </summary>
        private delegate void dlgtNotifyErrorInfo( int errorcode );

        /// <summary>
        /// Carry the values that the preview host's volume control reports through
        /// OnNotifyVolumeChange and OnNotifyVolumeStatus.
        /// </summary>
        private delegate void dlgtNotifyVolumeChange(int volume);
        private delegate void dlgtNotifyVolumeStatus(bool IsMute);

        #endregion Class

        #region Constant
        /// <summary>
        /// Routed commands named after the controls they focus. The matching GetFocusOnCommand
        /// handlers below only call Focus on that control, except the help handler, which opens a
        /// help file instead.
        /// </summary>
        public static RoutedCommand cboSelectInputTerminalGetFocusCommand = new RoutedCommand("cboSelectInputTerminal", typeof(AnalogImporterUI));
        public static RoutedCommand cboSelectVideoQualityGetFocusCommand = new RoutedCommand("cboSelectVideoQuality", typeof(AnalogImporterUI));
        public static RoutedCommand cboDestinationFolderGetFocusCommand = new RoutedCommand("cboDestinationFolder", typeof(AnalogImporterUI));
        public static RoutedCommand txtNewFolderNameGetFocusCommand = new RoutedCommand("txtNewFolderName", typeof(AnalogImporterUI));
        public static RoutedCommand btnHelpGetFocusCommand = new RoutedCommand("btnHelp", typeof(AnalogImporterUI));

        // define the button's tooltip trigger resource id
        private const string BUTTON_SOUND_TOOLTIP = "IMP_AC-01_TOOLTIP_17_1";
        private const string BUTTON_MUTING_TOOLTIP = "IMP_AC-01_TOOLTIP_17_2";

        // start capture button contents trigger Resource File Entry
        private const string START_CAPTURE_CONTENT = "IMP_AC-01_RES_15_1";
        private const string START_CAPTURE_TOOPTIP = "IMP_AC-01_TOOLTIP_15_1";

        // start stop button contents trigger Resource File Entry
        private const string STOP_CAPTURE_CONTENT = "IMP_AC-01_RES_15_2";
        private const string STOP_CAPTURE_TOOPTIP = "IMP_AC-01_TOOLTIP_15_2";

        // select from explorer trigger resource file entry
        private const string OTHER_SELECT_TEXT = "IMP_DCF-01_RES_23";
        /// <summary>
        /// Resource ID of a format string; cboDestinationFolder_SelectionChanged passes the
        /// free-space text from DiskInfoGetter to it as its single argument.
        /// </summary>
        private const string DISK_FREE_SPACE = "IMP_AC-01_RES_22";

        // Recording info
        private const string CAPTUREING_INFO_TEXT = "IMP_IC-01_RES_34";

        /// <summary>
        /// Topic id passed to Help.ShowHelp, together with HelpNavigator.TopicId, by both help
        /// handlers.
        /// </summary>
        private const string HELP_ID = "0140";

        private const string PICTURE_TEXT = "IMP_NI-01_RES_7_2";
        private const string VIDEO_TEXT = "IMP_NI-01_RES_7_1";

        /// <summary>
        /// Passed to HelpLoader.GetHelpPath in btnHelp_Click, and used as the file stem of the .htm
        /// file that btnHelpGetFocusOnCommand looks for in the application base directory.
        /// </summary>
        private const string HELP_NAME = "VCImporter";

        /// <summary>
        /// Resource ID of the message title used only by the parameterless CreateNewFolder; every
        /// other message uses MessageBoxManager.MES_TITLE.
        /// </summary>
        private const string MSG_TITTLE = "IMP_IM-MES5_RES_1";

        // Encoding Quality
        private const string IMP_AC_01_RES_14_1 = "IMP_AC-01_RES_14_1";
        private const string IMP_AC_01_RES_14_2 = "IMP_AC-01_RES_14_2";
        private const string IMP_AC_01_RES_14_3 = "IMP_AC-01_RES_14_3";

        // Input terminal
        private const string VIDEO_INPUT = "VIDEO INPUT";
        private const string S_VIDEO = "S VIDEO INPUT";
        private const string VIDEO_INPUT_0 = "VIDEO1 INPUT";
        private const string S_VIDEO_0 = "S VIDEO1 INPUT";
        private const string VIDEO_INPUT_1 = "VIDEO2 INPUT";
        private const string S_VIDEO_1 = "S VIDEO2 INPUT";
        private const string IMP_AC_01_RES_9_1 = "IMP_AC-01_RES_9_1";
        private const string IMP_AC_01_RES_9_2 = "IMP_AC-01_RES_9_2";
        private const string IMP_AC_01_RES_9_3 = "IMP_AC-01_RES_9_3";
        private const string IMP_AC_01_RES_9_4 = "IMP_AC-01_RES_9_4";

        /// <summary>
        /// Fixed window size, applied in the constructor.
        /// </summary>
        private const int WIDTH = 772;
        private const int HEIGHT = 570;

        /// <summary>
        /// Inclusive bounds for the capturing-time text. The stepper buttons stop at them, and
        /// CheckCapturingInfo, LostFocus and TextChanged reject values outside them. When the timer
        /// checkbox is off, StartCapturing passes MAX_CAPTURE_TIME to the device.
        /// </summary>
        private const int MIN_CAPTURE_TIME = 1;
        private const int MAX_CAPTURE_TIME = 720;

        /// <summary>
        /// Range and step sizes of the volume slider. callNotifyVolumeChange clamps incoming values
        /// to MIN..MAX, so 130 becomes 100 and -5 becomes 0. MIN_VOLUME_VALUE is also what
        /// PutVolume receives while muted during a capture.
        /// </summary>
        private const int MIN_VOLUME_VALUE = 0;
        private const int MAX_VOLUME_VALUE = 100;
        private const int VOLUME_QUOTIETY = -100;
        private const int SLIDER_SMALL_CHANGE = 1;
        private const int SLIDER_LARGE_CHANGE = 10;

        /// <summary>
        /// Width limit for GetMovieName, in the units Graphics.MeasureString returns for the
        /// measuring control's graphics.
        /// </summary>
        private const int MOVIENAMEWIDTH = 270;

        /// <summary>
        /// Limit checked with &gt;=, so a target path of exactly 226 characters is already
        /// rejected. StartCapturing checks a plain destination against it, and CreateNewFolder
        /// checks destination plus backslash plus name.
        /// </summary>
        private const uint MAXPATH = 226;

        /// <summary>
        /// A space and a dot, removed from the end of the new folder name in StartCapturing.
        /// TrimEnd treats this string as a set of characters, not as a suffix, so any run of spaces
        /// and dots is stripped.
        /// </summary>
        private const string strBlankPoint = ". ";

        #endregion Constant

        #region Variable
        // importer COM wrapper.
        private CAnalogDeviceImporterWrapper analogDeviceImporter;

        // get importer language res
        private StringLoader stringLoader = null;

        // input terrminal
        private InputTerminals inputTerminals;

        // video quality
        private VideoQualitys videoQualitys;

        // destination folder selector
        private FolderSelectorProxy folderSelector = null;

        // error code
        private ErrorCode errorCode;

        // load destination folder
        private LoadDestinationFolders loadDestinationFolders;

        /// <summary>
        /// Preview host shown inside borderPlayerWindow. InitAnalogDevice creates the first one and
        /// StartCapturing swaps in a new one for every capture. The mute button, the slider and
        /// InitAnalogDevice all go through host.pVolumeControl, so they depend on this having been
        /// set.
        /// </summary>
        private CPreviewHwndHost host;

        /// <summary>
        /// Last accepted capturing time. It starts at 60 when nothing is stored, and TextChanged
        /// restores the text box to it after an invalid entry. SaveLastSetInfo reloads it from the
        /// text box on close.
        /// </summary>
        private int m_CapturingTime = 60;
        /// <summary>
        /// Flags stored as 0 or 1. LoadInitInfo treats any nonzero value as checked for the timer
        /// and new-folder options. m_Muting is compared with 1 in LoadInitInfo, InitAnalogDevice
        /// and StartCapturing, but with 0 in btnTrumpet_Clicked and the slider handler.
        /// </summary>
        private int m_IsSetCapturingTime;
        private int m_IsCreateFolder = 1;
        private int m_Muting;
        private int m_Volume;
        /// <summary>
        /// Saved index into the input combo box. GetInputResult applies it only when it is not
        /// beyond the last item; otherwise it selects 0.
        /// </summary>
        private int m_Input;
        /// <summary>
        /// Saved bit rate, compared with VideoQuality.Value. If no entry matches, the first quality
        /// is selected.
        /// </summary>
        private uint m_EncodingQuality;
        /// <summary>
        /// Index of the last real destination chosen. It is restored when the folder selector
        /// returns no path, or when the saved folder no longer exists. The start value 1 is the
        /// video folder entry whenever the special folders were fetched.
        /// </summary>
        private int m_ComboBoxCurrentIndex = 1;
        /// <summary>
        /// Reserved space in megabytes. StartCapturing multiplies it by 1024 * 1024 and refuses to
        /// start when free bytes are at or below the result; the default 512 means 536,870,912
        /// bytes.
        /// </summary>
        private double m_ReservedDiskSize = 512;

        /// <summary>
        /// True when the current capture was started with a fixed duration. StartCapturing uses it
        /// to decide whether the two reserved-disk related error codes block the start, and
        /// cllShowCompletedInfo shows the finished message only when it is set.
        /// </summary>
        private bool isSetCapturingTime = false;
        /// <summary>
        /// The interruption handlers set this to false, so that the next cllShowCompletedInfo skips
        /// the finished message; cllShowCompletedInfo then sets it back to true.
        /// </summary>
        private bool isCapturingComplete = true;
        /// <summary>
        /// True from the Start click until StopCaptureState runs. btnStartCapture_Click uses it to
        /// choose between start and stop, the volume handlers use it to decide whether to call
        /// PutVolume, and OnClosing refuses to close while it is set.
        /// </summary>
        private bool isCapturing = false;
        /// <summary>
        /// Cleared on a Stop click, and set again only by the completion or interruption handlers.
        /// A second Start therefore waits until the device has reported that the previous capture
        /// ended.
        /// </summary>
        private bool isCanStartCapture = true;
        /// <summary>
        /// Cleared on a Start click and set by cllShowCapturingTime on the first tick, so a Stop
        /// click is ignored until the device has reported elapsed time.
        /// </summary>
        private bool isCanStopCapture = true;

        /// <summary>
        /// Saved destination path; null when nothing is stored, in which case
        /// DestinationFolderLoader selects m_ComboBoxCurrentIndex. CheckPathThread probes this path
        /// away from the UI thread.
        /// </summary>
        private string strDestinationFolder = null;

        /// <summary>
        /// Keeps the tuner-lost message to one per capture. btnStartCapture_Click resets it, and
        /// whichever of the scheduled, other-process or tuner-released handlers shows the message
        /// first sets it.
        /// </summary>
        private bool m_showTunerLostDialog = false;

        /// <summary>
        /// Native owner handle that OnStateChanged enables while this window is minimized and
        /// disables otherwise.
        /// </summary>
        private IntPtr parentWindowHandle = IntPtr.Zero;
        /// <summary>
        /// True while LoadInitInfo sets up the slider, so that sliderVolumeSize_ValueChanged and
        /// callNotifyVolumeChange ignore the events this causes.
        /// </summary>
        private bool isInitSlider = false;        

        /// <summary>
        /// Set by KeyDown and cleared by KeyUp on the capturing-time box, so that top-row digit
        /// keys pressed with Shift are blocked.
        /// </summary>
        private bool isShift;

        /// <summary>
        /// Last window state that was not minimized, recorded by OnStateChanged and returned by
        /// GetWindowState.
        /// </summary>
        private WindowState m_windowState;

        #endregion Variable

        #region Method

        #region The Constructor of AnalogImporterUI
        /// <summary>
        /// create the AnalogImporterUI
        /// </summary>
        public AnalogImporterUI()
        {
            // The fixed size is assigned after InitializeComponent, so it replaces any size that
            // the markup set.
            InitializeComponent();
            this.Width = WIDTH;
            this.Height = HEIGHT;
        }
        #endregion The Constructor of AnalogImporterUI



        #region Window Loaded/ Window Rendered/ Uninitialize Function
        /// <summary>
        /// First half of start-up. It loads the string resources, creates the COM wrapper, restores
        /// the settings and leaves the inputs disabled. The device itself is initialized later, in
        /// ContinueLoaded, once DestinationFolderLoader has run on the UI thread.
        /// </summary>
        private void AnalogImporterUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize stringLoader
            stringLoader = (StringLoader)(System.Windows.Application.Current.Resources["StringLoaderKey"] as ObjectDataProvider).Data;
            // Initialize Importer
            analogDeviceImporter = new CAnalogDeviceImporterWrapper();
            // read last setting
            InitPrivateVariable();
            // input stop capture button content
            StopCaptureState();
            // disalbe control
            cboSelectInputTerminal.IsEnabled = false;
            cboSelectVideoQuality.IsEnabled = false;
            chkIsSetImportTime.IsEnabled = false;
            btnStartCapture.IsEnabled = false;
            cboDestinationFolder.IsEnabled = false;
            chkIsGreateNewFolder.IsEnabled = false;
            btnTrumpet.IsEnabled = false;
            sliderVolumeSize.IsEnabled = false;
            // StopCaptureState, called above, enabled these controls, so they are disabled again
            // before CheckPath returns. They stay disabled until DestinationFolderLoader enables
            // them.
            CheckPath();
        }

        /// <summary>
        /// Second half of start-up, reached from DestinationFolderLoader's finally block whether or
        /// not building the folder list succeeded. LoadInitInfo first sets the checkboxes, slider
        /// and labels from the restored fields; InitAnalogDevice then creates the preview host and
        /// fills the input and quality lists. Neither result is checked, and true is always
        /// returned.
        /// </summary>
        private bool ContinueLoaded()
        {            
            LoadInitInfo();
            // Initialize ui and importer.            
            InitAnalogDevice();
            // Leaves the device in the disacquire power state. StartCapturing switches it to
            // acquire, and StopCapturing and cllShowCompletedInfo return it to disacquire.
            analogDeviceImporter.SetFlags(powerStatus.powerStatus_Disacquire);

            return true;
        }

        /// <summary>
        /// Runs on the background thread. The result of PathExists is discarded; the call only
        /// makes DestinationFolderLoader wait until the saved path has been probed. If PathExists
        /// throws, the empty catch skips the BeginInvoke, and neither DestinationFolderLoader nor
        /// ContinueLoaded runs.
        /// </summary>
        private void CheckPathThread()
        {
            try
            {
                OnimushaUICommon.DiskInfoManager.PathExists(strDestinationFolder);
                // BeginInvoke queues the loader at Send, the highest dispatcher priority, and
                // returns at once, so the thread ends right after this call.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new delegateDestinationFolderLoader(DestinationFolderLoader)); 
            }
            catch
            { }
        }

        /// <summary>
        /// Starts CheckPathThread and returns without waiting for it. If the thread cannot be
        /// started, the exception is swallowed, and the controls disabled in
        /// AnalogImporterUI_Loaded remain disabled.
        /// </summary>
        private void CheckPath()
        {
            try
            {
                Thread thread = new Thread(new ThreadStart(this.CheckPathThread));
                // A background thread does not keep the process alive, so a slow probe does not
                // block application shutdown.
                thread.IsBackground = true;
                thread.Priority = ThreadPriority.Normal;

                thread.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the device once the content has rendered and warns if the tuner is in use. It
        /// passes 5 where StartCapturing passes the real capturing time. Every other result is
        /// ignored here, because StartCapturing queries again before any capture begins.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            try
            {
                errorCode = analogDeviceImporter.QueryCanCapturing(5);
                
                if (errorCode == ErrorCode.ERROR_IMPORTER_TUNER_IN_USE)
                {
                    // Activate brings the window forward before the message box, as the other
                    // error paths in this class do.
                    this.Activate();
                    Util.WriteExceptionInfo("MES-45");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TUNER_USED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch
            {
                
            }
        }
        #endregion Window Loaded/ Window Rendered/ Uninitialize Function

        #region Initialize Function
        /// <summary>
        /// Get Initialzing information
        /// 
        /// * information include: Capturing time, destination, input terminal, video quality.
        /// 
        /// then show them in user interface.       
        /// </summary>
        private bool InitAnalogDevice()
        {
            try
            {
                // Passes this window, which implements the device callback interface, so that the
                // completion, tick and error methods further down can be called.
                analogDeviceImporter.InitializeAnalogDevice(this);

                // The host gets borderPlayerWindow's rendered size, and its origin comes from
                // TranslatePoint relative to this.Parent. StartCapturing repeats the same
                // calculation for each new host.
                int height = (int)borderPlayerWindow.ActualHeight;
                int width = (int)borderPlayerWindow.ActualWidth;

                Point point = borderPlayerWindow.TranslatePoint(new Point(0, 0), (UIElement)this.Parent);

                // The wrapper and this window, as the volume callback, are handed to the host
                // first; then the restored volume and mute state are applied to its volume
                // control.
                host = new CPreviewHwndHost((int)point.X, (int)point.Y, width, height);
                borderPlayerWindow.Child = host;
                host.SetManagedClass(analogDeviceImporter);
                host.SetWindowToHandler();
                host.SetVolumnCallback(this);
				host.pVolumeControl.SetVolume(m_Volume);
                // Compared with 1, so any stored muting value other than 1 starts the preview
                // unmuted.
                if (m_Muting == 1)
                {
                    host.pVolumeControl.SetMute(true);
                }
                else
                {
                    host.pVolumeControl.SetMute(false);
                }
                
                // get input result
                GetInputResult();
                // get quanlity by bit rate
                GetQualityByBitRate();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// get input result
        /// </summary>
        private void GetInputResult()
        {
            // Builds a new InputTerminals collection, binds it as the combo box's item source,
            // asks the device for its inputs and adds one entry per distinct display name.
            ArrayList inputResult = new ArrayList();
            string inputTerminalName = null;

            // A new collection and a new binding replace any earlier ones each time this method
            // runs, so the input list is rebuilt rather than appended to.
            inputTerminals = new InputTerminals();                             
            // Set the binding so cboSelectInputTerminal can get source from inputTerminals.
            Binding binding = new Binding();
            binding.Source = inputTerminals;
            BindingOperations.SetBinding(cboSelectInputTerminal, ComboBox.ItemsSourceProperty, binding);   

            // The wrapper fills the ArrayList with videoInput values, which are read below through
            // Name and iIndex.
            analogDeviceImporter.QueryInputResult(inputResult);

            for (int i = 0; i < inputResult.Count; ++i)
            {
                videoInput input = (videoInput)inputResult[i];

                // A name that matches none of the cases keeps the inputTerminalName from the
                // previous iteration, or null on the first one, and the duplicate check below then
                // uses that value.
                switch (input.Name)
                {
                    case VIDEO_INPUT:
                        inputTerminalName = stringLoader.GetString(IMP_AC_01_RES_9_3);
                        break;
                    case S_VIDEO:
                        inputTerminalName = stringLoader.GetString(IMP_AC_01_RES_9_4);
                        break;
                    case VIDEO_INPUT_0:
                        // Both numbered video names share the RES_9_1 format and differ only in
                        // the "1" or "2" passed as its argument; the S-video pair does the same
                        // with RES_9_2.
                        inputTerminalName = string.Format(stringLoader.GetString(IMP_AC_01_RES_9_1),"1");
                        break;
                    case S_VIDEO_0:
                        inputTerminalName = string.Format(stringLoader.GetString(IMP_AC_01_RES_9_2),"1") ;
                        break;
                    case VIDEO_INPUT_1:
                        inputTerminalName = string.Format(stringLoader.GetString(IMP_AC_01_RES_9_1),"2");
                        break;
                    case S_VIDEO_1:
                        inputTerminalName = string.Format(stringLoader.GetString(IMP_AC_01_RES_9_2),"2");
                        break;
                }

                // Duplicate display names are kept once, with the iIndex of the first input that
                // produced them.
                bool isAdded = false;
                // Check whether the inputTerminalName is contained in inputTerminals object
                foreach (InputTerminal tempInputTerminal in inputTerminals)
                {                    
                    if (tempInputTerminal.Name.Equals(inputTerminalName))
                    {
                        isAdded = true;
                        break;
                    }
                }
                // If it is not added into inputTerminals, new an InputTerminal object and add to inputTerminals.
                if (!isAdded)
                {
                    InputTerminal inputTerminal = new InputTerminal();
                    inputTerminal.Name = inputTerminalName;
                    // index is just used for add res id to real name
                    inputTerminal.Index = input.iIndex;                                                      
                    inputTerminals.Add(inputTerminal);

                }
            }

            // The saved index is used only when it is not past the last item. For example, with 2
            // items a stored 1 is kept and a stored 2 falls back to 0. A stored -1 also passes
            // this test, and then no item is selected.
            if (cboSelectInputTerminal.Items.Count > 0 && cboSelectInputTerminal.Items.Count - 1 >= m_Input)
            {
                cboSelectInputTerminal.SelectedIndex = m_Input;
            }
            else
            {
                cboSelectInputTerminal.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Get Quality by bit rate
        /// </summary>        
        private void GetQualityByBitRate()
        {
            try
            {
                // Asks the device for its bit rates, binds a new VideoQualitys collection to the
                // combo box, and adds one VideoQuality per rate. Each Value is the raw rate, and
                // each Name is a resource text holding the rate in millions.
                ArrayList bitRateList = new ArrayList();
                analogDeviceImporter.QueryCapturingBitRates(bitRateList);
                videoQualitys = new VideoQualitys();

                // Set binding source
                Binding binding = new Binding();
                binding.Source = videoQualitys;
                BindingOperations.SetBinding(cboSelectVideoQuality, ComboBox.ItemsSourceProperty, binding);
               
                // Analyze the bit rate list to get the name at the same time add ther quility to the combobox.
                for (int i = 0; i < bitRateList.Count; ++i)
                {
                    string name = null;
                    string value = null;
                    // Get the bit rate number and transform it to quality value.
                    if (Math.IEEERemainder(int.Parse(bitRateList[i].ToString()), 1000000.0) == 0)
                    {
                        double tempValue = int.Parse(bitRateList[i].ToString()) / 1000000;
                        value = tempValue.ToString();
                    }
                    else
                    {
                        // Other rates are divided as doubles and rounded to one decimal: 2500000
                        // gives "2.5" and 1234567 gives "1.2". ToString uses the current culture,
                        // so the decimal separator follows it.
                        double tempValue = Math.Round(double.Parse(bitRateList[i].ToString()) / 1000000, 1);
                        value = tempValue.ToString();
                    }

                    // Switch the name from resource.
                    switch (i)
                    {
                        case 0:
                            name = string.Format(stringLoader.GetString(IMP_AC_01_RES_14_1), value);
                            break;
                        case 1:
                            name = string.Format(stringLoader.GetString(IMP_AC_01_RES_14_2), value);
                            break;
                        case 2:
                            name = string.Format(stringLoader.GetString(IMP_AC_01_RES_14_3), value);
                            break;
                    }

                    VideoQuality quality = new VideoQuality();
                    quality.Name = name;
                    // The raw rate, parsed from the same text as a uint.
                    // SetCapturingQualityByBitRate receives this value, and SaveLastSetInfo stores
                    // it.
                    quality.Value = uint.Parse(bitRateList[i].ToString()); 

                    videoQualitys.Add(quality);   
                }

                // Initialize combobox 
                if (cboSelectVideoQuality.Items.Count > 0)
                {
                    bool isSelected = false;
                    // Check if m_EncodingQuality is contained in items of combobox.
                    for (int i = 0; i < cboSelectVideoQuality.Items.Count; ++i)
                    {
                        uint itemValue = (cboSelectVideoQuality.Items[i] as VideoQuality).Value;
                        if (itemValue == m_EncodingQuality)
                        {
                            cboSelectVideoQuality.SelectedIndex = i;
                            isSelected = true;
                            break;
                        }
                    }
                    // Set the cboSelectVideoQuality to first index in there is no match
                    if (!isSelected)
                    {
                        cboSelectVideoQuality.SelectedIndex = 0;
                    }   
                    
                }                
            }
            catch
            {
            }

          
        }
               
        /// <summary>
        /// set the parameter.
        /// </summary>
        private void InitPrivateVariable()
        {
            // Reads each setting as a string through RegisterEditor. The capture options,
            // destination, input and quality come from the Analog section; muting, volume and
            // reserved disk size come from the Common section.
            string tempIsSetCapturingTime = null;
            string tempCapturingTime = null;
            string tempIsCreateFolder = null;
            string tempDestinationFolder = null;            
            string tempMuting = null;
            string tempVolume = null;
            string tempReservedDiskSize = null;
            string tempInput = null;
            string tempEncodingQuality = null;

            tempIsSetCapturingTime = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.SetCapturingTime.ToString());
            tempCapturingTime = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.CapturingTime.ToString());
            tempIsCreateFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.CreateFolder.ToString());
            tempDestinationFolder = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.DestinationFolder.ToString());
            tempMuting = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, AnalogRegisterItems.Muting.ToString());
            tempVolume = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, AnalogRegisterItems.Volume.ToString());
            tempReservedDiskSize = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Common, AnalogRegisterItems.ReservedDiskSize.ToString());
            tempInput = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.Input.ToString());
            tempEncodingQuality = RegisterEditor.Read(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.EncodingQuality.ToString());
          
            // When a parser exists, its non-empty values override the stored destination,
            // new-folder flag, input, quality, timer flag and duration. Muting, volume and
            // reserved size come only from RegisterEditor.
            if(ImportXmlParser.Parser != null)
            {
                ImportXmlParser xmlParser = ImportXmlParser.Parser;                

                if (!string.IsNullOrEmpty(xmlParser.DestinationPath))
                {
                    tempDestinationFolder = xmlParser.DestinationPath;
                }

                if (!string.IsNullOrEmpty(xmlParser.CreateNewFolder))
                {
                    tempIsCreateFolder = xmlParser.CreateNewFolder;
                }

                if (!string.IsNullOrEmpty(xmlParser.InputSelect))
                {
                    tempInput = xmlParser.InputSelect;
                }

                if (!string.IsNullOrEmpty(xmlParser.ImportQuality))
                {
                    tempEncodingQuality = xmlParser.ImportQuality;
                }

                if (!string.IsNullOrEmpty(xmlParser.AssignmentTime))
                {
                    tempIsSetCapturingTime = xmlParser.AssignmentTime;
                }

                if (!string.IsNullOrEmpty(xmlParser.ImportDuration))
                {
                    tempCapturingTime = xmlParser.ImportDuration;
                }
            }

            // Only non-null strings are parsed, so a missing value keeps the field's initializer,
            // such as 60 for m_CapturingTime or 512 for m_ReservedDiskSize. There is no catch
            // here, so a non-numeric string makes the parse throw out of AnalogImporterUI_Loaded
            // before the controls are disabled.
            if (tempIsSetCapturingTime != null)
            {
                this.m_IsSetCapturingTime = int.Parse(tempIsSetCapturingTime);
            }
            if (tempCapturingTime != null)
            {
                this.m_CapturingTime = int.Parse(tempCapturingTime);
            }
            if (tempIsCreateFolder != null)
            {
                this.m_IsCreateFolder = int.Parse(tempIsCreateFolder);
            }
            if (tempDestinationFolder != null)
            {
                this.strDestinationFolder = tempDestinationFolder;
            }
            if (tempMuting != null)
            {
                this.m_Muting = int.Parse(tempMuting);

            }
            if (tempVolume != null)
            {
                this.m_Volume = int.Parse(tempVolume);
            }
            if (tempReservedDiskSize != null)
            {
                // double.Parse follows the current culture's decimal separator.
                this.m_ReservedDiskSize = double.Parse(tempReservedDiskSize);
            }

            if (tempInput != null)
            {
                this.m_Input = int.Parse(tempInput);
            }

            if (tempEncodingQuality != null)
            {
                // SaveLastSetInfo writes this value back as a double, while it is read here with
                // uint.Parse.
                this.m_EncodingQuality = uint.Parse(tempEncodingQuality);
            }
        }

        /// <summary>
        /// Initializing infomation
        /// </summary>
        /// <returns></returns>
        private bool LoadInitInfo()
        {
            try
            {
                // Stays true for the whole method, so that setting the slider's range and value
                // does not run the ValueChanged handler. That handler would unmute and call
                // host.pVolumeControl, and host is not created until InitAnalogDevice runs after
                // this method.
                isInitSlider = true;

                // Only the checked branch enables the timer controls. When unchecked, they keep
                // the state StopCaptureState gave them during loading.
                if (m_IsSetCapturingTime == 0)
                {
                    chkIsSetImportTime.IsChecked = false;
                }
                else
                {
                    chkIsSetImportTime.IsChecked = true;
                    txtSetCapturingTime.IsEnabled = true;
                    btnImporterTimeAdd.IsEnabled = true;
                    btnImporterTimeSubtract.IsEnabled = true;
                    imgStepperUp.Opacity = 1.0;
                    imgStepperDown.Opacity = 1.0;
                    lblMin.IsEnabled = true;
                    _0_720min.IsEnabled = true;
                }

                if (m_IsCreateFolder == 0)
                {
                    chkIsGreateNewFolder.IsChecked = false;
                    lblNewFolderName.IsEnabled = false;
                    txtNewFolderName.IsEnabled = false;
                }
                else
                {
                    chkIsGreateNewFolder.IsChecked = true;
                    lblNewFolderName.IsEnabled = true;
                    txtNewFolderName.IsEnabled = true;
                }

                // isCapturing is false during start-up, so the PutVolume calls here run only if
                // this method is called during a capture; the icon and tooltip are set either way.
                if (m_Muting == 1)
                {
                    btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_MUTING_TOOLTIP);
                    imageMuting.Visibility = Visibility.Visible;
                    imageSpeaker.Visibility = Visibility.Collapsed;
                    if (isCapturing)
                    {
                        analogDeviceImporter.PutVolume(MIN_VOLUME_VALUE);
                    }
                }
                else
                {
                    btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
                    imageMuting.Visibility = Visibility.Collapsed;
                    imageSpeaker.Visibility = Visibility.Visible;
                    if (isCapturing)
                    {
                        analogDeviceImporter.PutVolume(m_Volume);
                    }
                }

                // Initialize slider
                sliderVolumeSize.Minimum = MIN_VOLUME_VALUE;
                sliderVolumeSize.Maximum = MAX_VOLUME_VALUE;
                sliderVolumeSize.SmallChange = SLIDER_SMALL_CHANGE;
                sliderVolumeSize.LargeChange = SLIDER_LARGE_CHANGE;
                sliderVolumeSize.Value = m_Volume; 

                txtSetCapturingTime.Text = m_CapturingTime.ToString();

                btnStartCapture.Content = stringLoader.GetString(START_CAPTURE_CONTENT);
                txtShowCapturingVideo.Text = stringLoader.GetString(CAPTUREING_INFO_TEXT);
                imgRec.Visibility = Visibility.Hidden;
                txtShowCapturingVideo.Visibility = Visibility.Hidden;
                txtShowCapturingTime.Visibility = Visibility.Hidden;

                // get the newFolderName from the xmlParser
                if(ImportXmlParser.Parser != null && !string.IsNullOrEmpty(ImportXmlParser.Parser.FolderName))
                {
                    txtNewFolderName.Text = ImportXmlParser.Parser.FolderName;
                }  
                isInitSlider = false;
                return true;

            }
            catch
            {

                return false;

            }
        }


        /// <summary>
        /// load the saved destination folders in reggister
        /// 
        /// part work is in a thread
        /// 
        /// </summary>
        // Load exist Destination Folder from register ,and show it in combobox
        private bool DestinationFolderLoader()
        {
            // Runs on the UI thread, queued by CheckPathThread. It enables the inputs disabled
            // during loading, then rebuilds the destination list in this order: the picture and
            // video folders if they were fetched, the watched folders, the saved folder if not
            // already listed, and last the "Other..." entry.
            try
            {
                cboSelectInputTerminal.IsEnabled = true;
                cboSelectVideoQuality.IsEnabled = true;
                chkIsSetImportTime.IsEnabled = true;
                btnStartCapture.IsEnabled = true;
                cboDestinationFolder.IsEnabled = true;
                chkIsGreateNewFolder.IsEnabled = true;
                btnTrumpet.IsEnabled = true;
                sliderVolumeSize.IsEnabled = true;

                // The last item of this list is always the "Other..." entry; every insert goes
                // just before it, and cboDestinationFolder_SelectionChanged treats the last index
                // as the request to open the folder selector.
                loadDestinationFolders = new LoadDestinationFolders();

                // Set the binding so cboDestinationFolder can get source from loadDestinationFolders.
                Binding binding = new Binding();
                binding.Source = loadDestinationFolders;
                BindingOperations.SetBinding(cboDestinationFolder, ComboBox.ItemsSourceProperty, binding);                

                FetchSpecialFolder fetchSpecialFolder = new FetchSpecialFolder();

                // Load default destination path.
                if (fetchSpecialFolder.FetchSpecialFolderInfo())
                {
                    loadDestinationFolders.Add(new LoadDestinationFolder(fetchSpecialFolder.PICTUREFOLDERNAME, fetchSpecialFolder.PICTUREFOLDERPATH, fetchSpecialFolder.PICTUREICON));
                    loadDestinationFolders.Add(new LoadDestinationFolder(fetchSpecialFolder.VIDEOFOLDERNAME, fetchSpecialFolder.VIDEOFOLDERPATH, fetchSpecialFolder.VIDEOICON));
                }

                // Load the watched folders.
                ArrayList watchedFolderList = FolderWatcherMananger.GetWatchedFolder();

                // Each watched path serves as both name and path, with its icon taken from the
                // path. It is flagged IsWatched, so that picking a new folder never overwrites it.
                foreach (object watchedFolder in watchedFolderList)
                {
                    string watchedPath = watchedFolder as string;
                    LoadDestinationFolder watchedFolderItem = new LoadDestinationFolder(watchedPath, watchedPath, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(watchedPath,false).ToBitmap()));
                    watchedFolderItem.IsWatched = true;
                    loadDestinationFolders.Add(watchedFolderItem);
                   
                }
                // Add "Other..." item in the combobox.
                loadDestinationFolders.Add(new LoadDestinationFolder(stringLoader.GetString(OTHER_SELECT_TEXT), "", null));

                // Counted after "Other..." was added, so comboBoxItemsCount - 1 is the index of
                // "Other...", and inserting there puts the saved folder just before it.
                int comboBoxItemsCount = cboDestinationFolder.Items.Count;
                if (strDestinationFolder != null)
                {
                    // Find the item in comboBox
                    IEnumerator enumerator = loadDestinationFolders.GetEnumerator();
                    int result = -1;
                    int i = -1;
                    // find whether this folder is saved in the combobox
                    while (enumerator.MoveNext())
                    {
                        i++;
                        LoadDestinationFolder loadDestinationFolder = (LoadDestinationFolder)enumerator.Current;
                        // Paths are compared after Trim and ToUpper, so "c:\videos " matches
                        // "C:\Videos". A difference in trailing backslash still counts as a
                        // different path.
                        if (strDestinationFolder.Trim().ToUpper().Equals(loadDestinationFolder.Path.Trim().ToUpper()))
                        {
                            result = i;
                            break;
                        }
                    }

                    // A saved folder that is not yet listed is inserted before "Other..." and
                    // selected only if it still exists; otherwise it stays listed, and
                    // m_ComboBoxCurrentIndex is selected instead. For example, with picture, video
                    // and "Other..." (3 items), the saved path goes to index 2 and "Other..."
                    // moves to 3.
                    if (result == -1)// no folder is the same as the one in destinationFolders.
                    {
                        loadDestinationFolders.Insert(comboBoxItemsCount - 1, new LoadDestinationFolder(strDestinationFolder, strDestinationFolder, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(strDestinationFolder,false).ToBitmap())));   

                        if (OnimushaUICommon.DiskInfoManager.PathExists(this.strDestinationFolder))
                        {
                            cboDestinationFolder.SelectedIndex = comboBoxItemsCount - 1;
                            m_ComboBoxCurrentIndex = comboBoxItemsCount - 1;
                        }
                        else
                        {
                            cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
                        }
                    }
                    else
                    {
                        cboDestinationFolder.SelectedIndex = result;
                        m_ComboBoxCurrentIndex = result;
                    }
                }
                else
                {
                    cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
                }
               
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // ContinueLoaded runs even when building the list throws, so the device and
                // preview are always initialized once this method has been queued.
                ContinueLoaded();
            }
        }
        #endregion Initialize Function

        #region Event Handler

        #region Help Button Clicked
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // A WinForms TextBox that is never shown serves as the parent control Help.ShowHelp
            // takes. Every exception, including a missing help file, is swallowed, and then
            // nothing appears.
            System.Windows.Forms.TextBox textBoxFoucs = new System.Windows.Forms.TextBox();

            try
            {
                string helpPath = OnimushaUICommon.HelpLoader.GetHelpPath(AnalogImporterUI.HELP_NAME);

                System.Windows.Forms.HelpNavigator helpNavigator = System.Windows.Forms.HelpNavigator.TopicId;

                System.Windows.Forms.Help.ShowHelp(textBoxFoucs, helpPath, helpNavigator, AnalogImporterUI.HELP_ID);
            }
            catch (FileNotFoundException )
            {
            }
            catch (Exception )
            {
            }            
        }
        #endregion Help Button Clicked

        #region Muting Button Clicked
        private void btnTrumpet_Clicked(object sender, RoutedEventArgs e)
        {
            // Toggles m_Muting between 0 and 1 and mirrors the new state in the icons, the tooltip
            // and the host's volume control. While capturing, the device volume is also set: 0
            // when muting, the slider value when unmuting. Any m_Muting other than 0 counts as
            // muted and becomes 0.
            if (m_Muting == 0)
            {
                m_Muting = 1;
                imageMuting.Visibility = Visibility.Visible;
                imageSpeaker.Visibility = Visibility.Hidden;
                btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_MUTING_TOOLTIP);

                if (isCapturing)
                {
                    analogDeviceImporter.PutVolume(MIN_VOLUME_VALUE);
                }
                host.pVolumeControl.SetMute(true);
            }
            else
            {
                m_Muting = 0;
                imageMuting.Visibility = Visibility.Hidden;
                imageSpeaker.Visibility = Visibility.Visible;
                btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_SOUND_TOOLTIP);

                // set volume
                int inputVelume = (int)sliderVolumeSize.Value;
                if (isCapturing)
                {
                    analogDeviceImporter.PutVolume(inputVelume);
                }
                host.pVolumeControl.SetMute(false);
            }
        }
        #endregion Muting Button Clicked

        #region Slider value changed
        /// <summary>
        /// Moving the slider always unmutes first, then sends the value to the host's volume
        /// control and, while capturing, to the device. The value is truncated to an int, so 42.7
        /// becomes 42. Exceptions, such as a host that does not exist yet, are swallowed.
        /// </summary>
        private void sliderVolumeSize_ValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isInitSlider)
                {
                    return;
                }
                // if muting is True
                if (m_Muting != 0)
                {
                    m_Muting = 0;
                    btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
                    imageMuting.Visibility = Visibility.Collapsed;
                    imageSpeaker.Visibility = Visibility.Visible;
                    host.pVolumeControl.SetMute(false);
                }
                // set volume
                int inputVelume = (int)sliderVolumeSize.Value;
                host.pVolumeControl.SetVolume(inputVelume);
                if (isCapturing)
                {
                    analogDeviceImporter.PutVolume(inputVelume);
                }
            }
            catch
            {
            }
        }
        #endregion Slider value changed

        #region Destination Folder Comobo box SelectionChanged
        private void cboDestinationFolder_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Handles two cases. Picking the last item, "Other...", opens the folder selector and
            // replaces the selection with the chosen folder; picking any other item records its
            // index. In both cases the usage bar, the free-space label and the suggested folder
            // name are then refreshed for the selected path.
            try
            {
                // open folder selector to get destination folder               
                int itemsCount = cboDestinationFolder.Items.Count;

                if (cboDestinationFolder.SelectedIndex == itemsCount - 1)//"explore..."
                {      
                    folderSelector = new FolderSelectorProxy();
                    folderSelector.Owner = this;
                    folderSelector.ShowDialog();
                    string newPath = null;
                    string newBreifPath = null;

                    // If SelectedPath is null, the previous real folder is selected again, so that
                    // "Other..." does not stay selected.
                    if (folderSelector.SelectedPath != null)
                    {
                        // Get the select path by folder selector
                        newPath = folderSelector.SelectedPath.ToString();
                        newBreifPath = newPath;

                        //Check whether this path in combobox.
                        IEnumerator enumerator = loadDestinationFolders.GetEnumerator();
                        int result = -1;
                        int i = -1;
                        
                        while (enumerator.MoveNext())
                        {                           
                            i++;
                            LoadDestinationFolder loadDestinationFolder = (LoadDestinationFolder)enumerator.Current;
                            if (newPath.Trim().ToUpper().Equals(loadDestinationFolder.Path.Trim().ToUpper()))
                            {                               
                                result = i;
                                break;
                            }
                        }

                        // A new path reuses the slot just before "Other..." when that slot is not
                        // watched and the list has more than three items; otherwise it is inserted
                        // before "Other...". For example, with picture, video, C:\A and Other (4
                        // items), picking C:\B turns C:\A into C:\B instead of growing the list.
                        if (result == -1)// no folder is the same as the one in destinationFolders.
                        {
                            if(!loadDestinationFolders[loadDestinationFolders.Count-2].IsWatched && loadDestinationFolders.Count > 3)
                            {
                                LoadDestinationFolder tempFolder = loadDestinationFolders[loadDestinationFolders.Count - 2];
                                tempFolder.Path = newPath;
                                tempFolder.Name = newBreifPath ;
                                // add icon
                                tempFolder.Image = ExtractIcons.GetBitmap(ExtractIcons.GetIcon(newPath,false).ToBitmap());  
                                tempFolder.IsWatched = folderSelector.IsWatched;
                            }
                            else
                            {
                                LoadDestinationFolder tempFolder = new LoadDestinationFolder(newBreifPath, newPath, ExtractIcons.GetBitmap(ExtractIcons.GetIcon(newPath,false).ToBitmap()));
                                tempFolder.IsWatched = folderSelector.IsWatched;
                                loadDestinationFolders.Insert(itemsCount - 1, tempFolder);
                            }
                            
                            // Both branches leave the new folder at Count - 2, just before
                            // "Other...". In the insert case the old itemsCount - 1 equals the new
                            // Count - 2.
                            cboDestinationFolder.SelectedIndex = loadDestinationFolders.Count - 2;
                            m_ComboBoxCurrentIndex = loadDestinationFolders.Count - 2;
                        }
                        else
                        {
                            cboDestinationFolder.SelectedIndex = result;
                            // For a path already listed, the selector's watch flag is copied onto
                            // that entry, so choosing a listed folder through "Other..." can
                            // change whether it counts as watched.
                            loadDestinationFolders[result].IsWatched = folderSelector.IsWatched;
                            m_ComboBoxCurrentIndex = result;
                        }
                    }
                    else
                    {
                        cboDestinationFolder.SelectedIndex = m_ComboBoxCurrentIndex;
                    }
                }
                else if (cboDestinationFolder.SelectedIndex != cboDestinationFolder.Items.Count - 1)
                {
                    m_ComboBoxCurrentIndex = cboDestinationFolder.SelectedIndex;
                }

                // SelectedItem is null when nothing is selected, so reading Path throws and the
                // catch skips the disk display update.
                string selectedPath = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;
                string availableSpace = DiskInfoGetter.GetDiskAvailableFreeSpaceEx(selectedPath);
                double totalBytes = DiskInfoGetter.GetDiskTotalByte(selectedPath);
                double availableBytes = DiskInfoGetter.GetDiskAvailableFreeByte(selectedPath);
                // The bar shows used space: Maximum is the total size and Value is total minus
                // available. For example, 500 GB total with 120 GB free shows 380 of 500.
                pbarDiskSpace.Maximum = totalBytes;
                pbarDiskSpace.Minimum = 0;
                pbarDiskSpace.Value = totalBytes - availableBytes;

                lblDiskSpace.Content = string.Format(stringLoader.GetString(DISK_FREE_SPACE), availableSpace);

                // Every selection change rebuilds the new-folder name from the selected path,
                // replacing whatever the box held.
                this.txtNewFolderName.Text = FolderCreator.BuildFolderName(selectedPath);
            }
            catch
            {
            }
        }
        #endregion Destination Folder Comobo box SelectionChanged

        #region Set Capturing Time -1
        private void btnImporterTimeSubtract_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Steps down by one and stops at MIN_CAPTURE_TIME, so nothing happens at 1.
                // Non-numeric text makes int.Parse throw, and the click is ignored.
                int capturingTime = int.Parse(txtSetCapturingTime.Text) - 1;
                if (capturingTime < MIN_CAPTURE_TIME)
                {
                    return;
                }
                else
                {
                    txtSetCapturingTime.Text = capturingTime.ToString();     
                }
            }
            catch
            {
            }
        }
        #endregion Set Capturing Time -1

        #region Set Capturing Time +1
        private void btnImporterTimeAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Steps up by one and stops at MAX_CAPTURE_TIME, so nothing happens at 720. A
                // value already above the limit, such as 800, also stays, because 801 exceeds it.
                int capturingTime = int.Parse(txtSetCapturingTime.Text) + 1;
                if (capturingTime > MAX_CAPTURE_TIME)
                {
                    return;
                }
                else
                {
                    txtSetCapturingTime.Text = capturingTime.ToString();  
                }
            }
            catch
            {
            }

        }
        #endregion Set Capturing Time +1

        #region Check "Create a new foler in the Destination Folder" is clicked.
        private void chkIsGreateNewFolder_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as unchecked here.
            if (chkIsGreateNewFolder.IsChecked == true)
            {
                lblNewFolderName.IsEnabled = true;
                txtNewFolderName.IsEnabled = true;
            }
            else
            {
                lblNewFolderName.IsEnabled = false;
                txtNewFolderName.IsEnabled = false;
            }

        }
        #endregion Check "Create a new foler in the Destination Folder" is clicked.

        #region Star/Stop Capturing button
        
        private void btnStartCapture_Click(object sender, RoutedEventArgs e)
        {
            // CheckCapturingInfo runs before the start/stop branch, so its checks also apply to a
            // Stop click.
            if (!CheckCapturingInfo())
            {
                return;
            }   
                              
            if (isCapturing)  // stop capturing
            {
                // Stop is accepted only after the first tick has set isCanStopCapture. Clearing
                // isSetCapturingTime stops cllShowCompletedInfo from showing the finished message,
                // and isCanStartCapture stays false until a completion or interruption handler
                // sets it.
                if (isCanStopCapture)
                {
                    isSetCapturingTime = false;
                    isCanStartCapture = false;
                    bool returnValue = StopCapturing();
                    if (returnValue)
                    {
                        // Reached only when the wrapper's StopCapturing and SetFlags both returned
                        // without throwing.
                        Util.ReSetOmakaseWaithandle();
                    }                    
                }                                               
            }
            else// begin to capture.
            {   
                // isCapturing is set before StartCapturing so that the PutVolume calls inside it
                // run, and it is cleared again if StartCapturing returns false.
                // WriteStartImportInfo is called whether or not the start succeeded.
                if (isCanStartCapture)
                {
                    m_showTunerLostDialog = false;
                    isCapturing = true;
                    isCanStopCapture = false;
                    if (!StartCapturing())
                        isCapturing = false;
                    Util.WriteStartImportInfo();
                }                                                                      
            }         
        }
        #endregion Star/Stop Capturing button

        #region Checking Caturing information
        private bool CheckCapturingInfo()
        {
            // Returns false without a message when no input, quality or destination is selected.
            // The time and folder-name checks show a message and move focus to the box at fault.
            // The time is checked even when the timer checkbox is off.
            if (cboSelectInputTerminal.SelectedIndex < 0)
            {
                return false;
            }
            if (cboSelectVideoQuality.SelectedIndex < 0)
            {
                return false;
            }
            if (string.IsNullOrEmpty(txtSetCapturingTime.Text))
            {
                // Exception Output
                this.Activate();
                Util.WriteExceptionInfo("MES-47");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ANALOG_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                txtSetCapturingTime.Focus();                
                return false;
            }

            // "0" and "721" are rejected; "1" and "720" pass.
            if (int.Parse(txtSetCapturingTime.Text) < MIN_CAPTURE_TIME || int.Parse(txtSetCapturingTime.Text) > MAX_CAPTURE_TIME)
            {
                // Exception Output
                this.Activate();
                Util.WriteExceptionInfo("MES-47");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ANALOG_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                txtSetCapturingTime.Focus();              
                return false;
            }

            if (cboDestinationFolder.Text == null || cboDestinationFolder.Text == "")
            {
                return false;
            }
            if (chkIsGreateNewFolder.IsChecked == true)
            {
                // Names made only of whitespace pass this check; StartCapturing trims them to an
                // empty string, and CreateNewFolder then rejects them.
                if (String.IsNullOrEmpty(txtNewFolderName.Text) || txtNewFolderName.Text == "")
                {                  
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-24");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_INPUT_FOLDER_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtNewFolderName.Focus();                    
                    return false;           
                }
            }

            return true;
        }
        #endregion Checking Caturing information

        #region Start capturing
        /// <summary>
        /// Capturing
        /// </summary>
        private bool StartCapturing()
        {
           
            // the work of capturings operation

            // get capturing time
            uint capturingTime = MAX_CAPTURE_TIME;
            // With the timer box unchecked, the device is given MAX_CAPTURE_TIME and
            // isSetCapturingTime stays false.
            if ((bool)chkIsSetImportTime.IsChecked)
            {
                isSetCapturingTime = true;
                capturingTime = uint.Parse(txtSetCapturingTime.Text);
            }
            else
            {
                isSetCapturingTime = false;
            }
            // A tuner in use always aborts the start. The quality-not-set and
            // insufficient-reserved-disk codes abort only a fixed-duration capture. Any other
            // code, including success, lets the start continue.
            errorCode = analogDeviceImporter.QueryCanCapturing(capturingTime);
            switch (errorCode)
            {
                case ErrorCode.ERROR_IMPORTER_TUNER_IN_USE:
                    this.Activate();
                    Util.WriteExceptionInfo("MES-45");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TUNER_USED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;                    
                case ErrorCode.ERROR_IMPORTER_VIDEO_QUALITY_NOT_SET:
                case ErrorCode.ERROR_IMPORTER_INSUFFICIENT_RESERVED_DISK:
                    if (isSetCapturingTime)
                    {
                        this.Activate();
                        Util.WriteExceptionInfo("MES-48");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_LOST_RESERVED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    break;
            }

            string inputTargetPath = null;

            string destFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;

            // get new folder name
            string newFolderName = this.txtNewFolderName.Text.Trim();

            // Strips trailing spaces and dots, then the surrounding whitespace: "Trip . ." becomes
            // "Trip" and " a.b. " becomes "a.b".
            string trimmedName = newFolderName.TrimEnd(strBlankPoint.ToCharArray());
            trimmedName = trimmedName.Trim();

            if (trimmedName.Length > 0)
            {
                int lastIndex, nameLength;
                nameLength = trimmedName.Length;
                string lastChar;
                // The loop repeats the trimming only while the name still ends in a dot, which can
                // happen when other whitespace sat between dots. For example, "x.\t." becomes "x."
                // after the first pass and "x" after one iteration.
                for(int i = 0;; ++i)
                {
                    lastIndex = nameLength - 1;
                    lastChar = trimmedName.Substring(lastIndex, 1);
                    if (lastChar != "." )
                    {
                        break;
                    }
                    trimmedName = trimmedName.Trim();
                    trimmedName = trimmedName.TrimEnd(strBlankPoint.ToCharArray());
                    nameLength = trimmedName.Length;
                    trimmedName = trimmedName.Trim();
                }
                
            }
            trimmedName = trimmedName.Trim();
            newFolderName = trimmedName;

            // Local and UNC paths are checked differently. A local path must be on a ready drive,
            // and a UNC path must exist; in both cases IsNASReadOnly must report the location as
            // writable.
            if (!OnimushaUICommon.DiskInfoManager.IsUNCPath(destFolder))
            {
                DriveInfo driveInfo = new DriveInfo(destFolder);
                if (!driveInfo.IsReady)
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                if (OnimushaUICommon.DiskInfoManager.IsNASReadOnly(destFolder))
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else
            {
                if (!OnimushaUICommon.DiskInfoManager.PathExists(destFolder))
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                if (OnimushaUICommon.DiskInfoManager.IsNASReadOnly(destFolder))
                {
                    this.Activate();
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            // CheckDestinationFolder may ask to create a missing folder, and creates it if the
            // user agrees.
            if (!this.CheckDestinationFolder(destFolder))
            {
                return false;
            }
            long availFreeSpace;

            availFreeSpace = (long)DiskInfoGetter.GetDiskAvailableFreeByte(destFolder);

            // Example: with m_ReservedDiskSize 512, a destination with exactly 536,870,912 free
            // bytes is already refused.
            if (availFreeSpace <= (m_ReservedDiskSize * 1024 * 1024))
            {
                this.Activate();
                // Exception Output
                Util.WriteExceptionInfo("MES-19");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_FULLDISK, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (chkIsGreateNewFolder.IsChecked == true)
            {
                if (!CreateNewFolder(destFolder, newFolderName))
                {
                    txtNewFolderName.Focus();
                    return false;
                }

                // The check for a trailing backslash avoids a doubled separator for a drive root,
                // so "D:\" and "Trip" give "D:\Trip".
                if (destFolder.EndsWith("\\"))
                {
                    inputTargetPath = destFolder + newFolderName;
                }
                else
                {
                    inputTargetPath = destFolder + "\\" + newFolderName;
                }
            }
            else
            {

                inputTargetPath = destFolder;

                // Without a new folder the destination itself is checked against MAXPATH; with
                // one, CreateNewFolder checks the combined path.
                if (inputTargetPath.Length >= MAXPATH)
                {
                    this.Activate();
                    // Exception Output
                    Util.WriteExceptionInfo("MES-30");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtNewFolderName.Focus();
                    return false;
                }
            }
           
            if (inputTargetPath == null)
            {
                return false;
            }

            // SelectInput receives the combo box position; InputTerminal.Index is not read here.
            uint selectedIndex = (uint)cboSelectInputTerminal.SelectedIndex;
            // The raw bit rate of the selected VideoQuality, passed to
            // SetCapturingQualityByBitRate.
            uint encodingQuality = (cboSelectVideoQuality.SelectedItem as VideoQuality).Value;

            // start capture
            try
            {   
                // Any exception from here on, including from the device calls, makes
                // StartCapturing return false, and btnStartCapture_Click then clears isCapturing.
                // The UI switches to the capturing layout only at the very end.
                int height = (int)borderPlayerWindow.ActualHeight;
                int width = (int)borderPlayerWindow.ActualWidth;

                Point point = borderPlayerWindow.TranslatePoint(new Point(0, 0), (UIElement)this.Parent);

                // A fresh preview host replaces the previous one for each capture. The previous
                // one is disposed, and the new one takes the volume callback and the current
                // volume and mute.
                CPreviewHwndHost previewHost = new CPreviewHwndHost((int)point.X, (int)point.Y, width, height);
                borderPlayerWindow.Child = previewHost;
                previewHost.SetManagedClass(analogDeviceImporter);
                previewHost.SetWindowToHandler();
                previewHost.SetVolumnCallback(this);
                previewHost.pVolumeControl.SetVolume((int)sliderVolumeSize.Value);
                previewHost.pVolumeControl.SetMute(m_Muting == 1);
                if (host != null)
                {
                    host.Dispose();
                }
                host = previewHost;

                // Order of device calls: the acquire power state first, then input, quality and
                // output folder, then the start itself with the capturing time.
                analogDeviceImporter.SetFlags(powerStatus.powerStatus_Acquire);
                analogDeviceImporter.SelectInput(selectedIndex);
                analogDeviceImporter.SetCapturingQualityByBitRate(encodingQuality);
                analogDeviceImporter.SetFilePath(inputTargetPath);

                analogDeviceImporter.StartCapturing(capturingTime);

                // Record the saved file name
                if (ImportXmlParser.Parser != null)
                {
                    string fileName = string.Empty;
                    // GetSavePathName fills fileName through its ref parameter once capture has
                    // started, and the name is added to the parser's item list.
                    analogDeviceImporter.GetSavePathName(ref fileName);
                    ImportXmlParser.Parser.AddItemList(fileName);
                }

                // isCapturing is already true, so the device receives 0 when muted and m_Volume
                // otherwise. m_Volume holds the value restored at start-up or last stored by
                // callNotifyVolumeChange; the slider handler does not update it.
                if (m_Muting == 1)
                {
                    btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_MUTING_TOOLTIP);
                    imageMuting.Visibility = Visibility.Visible;
                    imageSpeaker.Visibility = Visibility.Collapsed;
                    if (isCapturing)
                    {
                        analogDeviceImporter.PutVolume(MIN_VOLUME_VALUE);
                    }
                }
                else
                {
                    btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_SOUND_TOOLTIP);
                    imageMuting.Visibility = Visibility.Collapsed;
                    imageSpeaker.Visibility = Visibility.Visible;
                    if (isCapturing)
                    {
                        analogDeviceImporter.PutVolume(m_Volume);
                    }
                }

                // Disables the settings, shows the recording indicator and relabels the button for
                // stopping.
                StartCaptureState();

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Start capturing

        #region CheckDestinationFolder
        private bool CheckDestinationFolder(string destFolder)
        {
            // Returns true when the folder exists and is not marked read-only, or when it was
            // missing and the user agreed to create it and creation succeeded. Every refusal shows
            // a message first, except an exception from the outer try, which returns false
            // silently.
            bool returnValue = false;
            try
            {
                if (OnimushaUICommon.DiskInfoManager.PathExists(destFolder))
                {
                    DirectoryInfo di = new DirectoryInfo(destFolder);
                    // The attributes are compared for equality, so only a directory whose sole
                    // attribute is ReadOnly is refused; ReadOnly combined with another flag, such
                    // as Hidden, passes.
                    if ((FileAttributes.ReadOnly) == di.Attributes)
                    {
                        // Exception Output
                        this.Activate();
                        Util.WriteExceptionInfo("MES-21");
                        OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return returnValue;
                    }
                }
                else
                {
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-25");
                    // Answering No leaves the capture unstarted; Yes calls
                    // Directory.CreateDirectory, which also creates any missing parent folders.
                    MessageBoxResult result = OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_NOT_EXIST_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (result == MessageBoxResult.No)
                    {
                        return returnValue;
                    }
                    else
                    {
                        try
                        {
                            DirectoryInfo di = System.IO.Directory.CreateDirectory(destFolder);
                            if (!di.Exists)
                            {
                                // Exception Output
                                this.Activate();
                                Util.WriteExceptionInfo("MES-22");
                                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return returnValue;
                            }
                        }
                        catch
                        {
                            // Exception Output
                            this.Activate();
                            Util.WriteExceptionInfo("MES-22");
                            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return returnValue;
                        }
                    }
                }
                returnValue = true;
            }
            catch
            {

                return returnValue;
            }
            return returnValue;
        }

        #endregion CheckDestinationFolder

        #region Create New Folder
        /// <summary>
        /// Create new folder
        /// 
        /// * destFolder is the path to create folder.
        /// * newFolder is course new folder name without path.
        /// </summary>
        /// <param name="destFolder">destionation folder</param>
        /// <param name="newFolder">The forld should be create in destionation folder</param>
        private bool CreateNewFolder(string destFolder, string newFolder)
        {
            // Validates the name, then lets FolderCreator create the folder. creatDestFolder is
            // used only for the length check: "D:\Video" with "Trip" gives "D:\Video\Trip", 13
            // characters, well below MAXPATH.
            bool returnValue = false;
            string creatDestFolder = destFolder.Trim() + "\\" + newFolder;

            try
            {
                // This check is still reached after CheckCapturingInfo, because StartCapturing's
                // trimming can turn a name of only dots and spaces into an empty string.
                if (newFolder == null || String.Empty.Equals(newFolder) || newFolder.Length <= 0)
                {
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-24");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_INPUT_FOLDER_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return returnValue;
                }
                if (creatDestFolder.Length >= MAXPATH)
                {
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-30");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TOO_LONG_FILE_NAME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return returnValue;
                }

                // Rejects names containing a backslash, slash, colon, asterisk, question mark,
                // less-than or greater-than sign, vertical bar or double quote, the characters
                // Windows does not allow in file names.
                if (Regex.IsMatch(newFolder, "[\\\\/:\\*\\?\\<\\>\\|\\\"]"))
                {
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-23");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_USE_CHARACTER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return returnValue;
                }
                // Results other than UNAUTHORIZEDACCESS and UNKNOW, including EXISTED, count as
                // success, and capture writes into that folder.
                ResultInfo info = FolderCreator.CreateFolder(destFolder, newFolder);
                if (info == ResultInfo.UNAUTHORIZEDACCESS)
                {
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-21");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_WRITE, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return returnValue;
                }
                else if (info == ResultInfo.UNKNOW)
                {
                    // Exception Output
                    this.Activate();
                    Util.WriteExceptionInfo("MES-22");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return returnValue;
                }

                returnValue = true;
            }
            catch
            {
                return returnValue;
            }
            return returnValue;
        }

        private bool CreateNewFolder()
        {
            // Works from the current selection and the raw text of txtNewFolderName, without the
            // trimming and name checks above, and treats EXISTED as an error. Its messages are
            // loaded through stringLoader rather than taken from MessageBoxManager.
            string _destFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;

            string FolderName = txtNewFolderName.Text;

            ResultInfo info = FolderCreator.CreateFolder(_destFolder, FolderName);

            if (info == ResultInfo.EXISTED)
            {
                string msg = stringLoader.GetString(@"IMP_MES_CANNOT_CREATE_FOLDER");
                string title = stringLoader.GetString(MSG_TITTLE);
                Activate();
                OnimushaUICommon.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                txtNewFolderName.Focus();
                return false;   
            }
            else if (info == ResultInfo.UNAUTHORIZEDACCESS)
            {
                string msg = stringLoader.GetString("IMP_MES_CANNOT_WRITE");
                string title = stringLoader.GetString(MSG_TITTLE);
                Activate();
                OnimushaUICommon.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                txtNewFolderName.Focus();
                return false;   
            }
            else if (info == ResultInfo.UNKNOW)
            {
                string msg = stringLoader.GetString(@"IMP_MES_CANNOT_CREATE_DESTINATION_FOLDER");
                string title = stringLoader.GetString(MSG_TITTLE);
                Activate();
                OnimushaUICommon.MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                txtNewFolderName.Focus();
                return false;  
            }

            return true;
        }
        #endregion Create New Folder

        #region Stop Capturing
        /// <summary>
        /// Stop capturing
        /// </summary>
        private bool StopCapturing()
        {            
            // the work of stop capturing

            try
            {
                // Stops the device and returns it to the disacquire power state. The UI is left
                // alone here; it is reset later by the completion or interruption handlers.
                // Returns false if either call throws.
                analogDeviceImporter.StopCapturing();  
                analogDeviceImporter.SetFlags(powerStatus.powerStatus_Disacquire);
                return true;
            }
            catch
            {
                return false;
            }
        }       
        #endregion Stop Capturing

        #region Unloading AnalogImporterUI
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Closing is cancelled while isCapturing is set. Otherwise, the parser's import is
                // finished if it recorded no error type, the settings are saved, the device is
                // released and the application shuts down; exceptions are swallowed so that
                // closing still proceeds.
                if (isCapturing) // If this page is capturing do not allow to close it and show message to stop capture
                {
                    Activate();
                    // Exception Output
                    Util.WriteExceptionInfo("MES-61");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_QUIT_DURING_CAPTURING, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                    e.Cancel = true;
                    return;
                }
                
                // FinishImporter is called only when a parser exists and its ErrorType is empty.
                if (ImportXmlParser.Parser != null && string.IsNullOrEmpty(ImportXmlParser.Parser.ErrorType))
                {
                    Util.FinishImporter();                    
                }

                // Save setting Info
                SaveLastSetInfo();

                analogDeviceImporter.UninitializeAnalogDevice();
                // Shutdown ends the whole application, not just this window.
                System.Windows.Application.Current.Shutdown();
            }
            catch
            {
                
            }

            
        }

        private void AnalogImporterUI_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion Unloading AnalogImporterUI

        #region Save the previous settion to regissert
        private void SaveLastSetInfo()
        {
            // All reads happen before the first write, so an exception while reading, such as no
            // quality or folder selected or non-numeric time text, skips every write.
            try
            {
                if (chkIsSetImportTime.IsChecked == true)
                {
                    m_IsSetCapturingTime = 1;
                }
                else
                {
                    m_IsSetCapturingTime = 0;
                }
                if (chkIsGreateNewFolder.IsChecked == true)
                {
                    m_IsCreateFolder = 1;
                }
                else
                {
                    m_IsCreateFolder = 0;
                }
                m_Volume = (int)sliderVolumeSize.Value;
                // A SelectedIndex of -1 is stored as it is, and GetInputResult applies it at the
                // next start-up.
                m_Input = cboSelectInputTerminal.SelectedIndex;

                m_EncodingQuality = (cboSelectVideoQuality.SelectedItem as VideoQuality).Value;
                m_CapturingTime = int.Parse(txtSetCapturingTime.Text);
                this.strDestinationFolder = (cboDestinationFolder.SelectedItem as LoadDestinationFolder).Path;

                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.SetCapturingTime.ToString(), m_IsSetCapturingTime);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.CapturingTime.ToString(), m_CapturingTime);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.CreateFolder.ToString(), m_IsCreateFolder);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.DestinationFolder.ToString(), strDestinationFolder);
                // Muting and volume go to the Common section, where InitPrivateVariable reads
                // them; the reserved disk size is read at start-up but not written here.
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, AnalogRegisterItems.Muting.ToString(), m_Muting);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Common, AnalogRegisterItems.Volume.ToString(), m_Volume);
                // Written as a double, while InitPrivateVariable parses it back with uint.Parse.
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.EncodingQuality.ToString(), (double)m_EncodingQuality);
                RegisterEditor.Write(OnimushaType.IMPORTER, OnimushaModule.Analog, AnalogRegisterItems.Input.ToString(), m_Input);
            }
            catch
            { 
            }
        }
        #endregion Save the previous settion to regissert
        
        #region txtSetCaturingTime KeyDown
        private void txtSetCapturingTime_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Filters keys for the time box. Top-row digits pass unless Shift is held; numpad
            // digits and the editing and navigation keys pass; the Shift keys are blocked and
            // recorded; every other key is blocked. TextChanged still checks the resulting text
            // however it got there.
            switch (e.Key)
            {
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
                    {
                        if (isShift)
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    break;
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
                case Key.Back:
                case Key.Delete:
                case Key.Left:
                case Key.Right:
                case Key.Tab:
                case Key.Capital:
                case Key.NumLock:
                case Key.Return:
                    {
                        e.Handled = false;
                    }
                    break;
                // The Shift press itself is blocked and only sets isShift, which KeyUp clears on
                // release.
                case Key.LeftShift:
                case Key.RightShift:
                    {
                        e.Handled = true;
                        isShift = true;
                        return;
                    }

                default:
                    e.Handled = true;
                    return;
            }
        }
        #endregion txtSetCaturingTime KeyDown

        #region Set capturing time KeyUp
        private void txtSetCapturingTime_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.RightShift || e.Key == Key.LeftShift)
            {
                isShift = false;
            }
            
        }
        #endregion Set capturing time KeyUp

        #region Set lost focus
        /// <summary>
        /// Capturing Time changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSetCapturingTime_LostFocus(object sender, RoutedEventArgs e)
        {
            // Shows the invalid-time message and pulls focus back to the box when it is empty or
            // outside 1..720; unlike TextChanged, it does not reset the text.
            if (string.IsNullOrEmpty(txtSetCapturingTime.Text))
            {
                this.Activate();
                // Exception Output
                Util.WriteExceptionInfo("MES-47");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ANALOG_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                txtSetCapturingTime.Focus();                
                return;
            }
            int capturingTime = int.Parse(txtSetCapturingTime.Text);
            if (capturingTime > MAX_CAPTURE_TIME || capturingTime < MIN_CAPTURE_TIME)
            {
                this.Activate();
                // Exception Output
                Util.WriteExceptionInfo("MES-47");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ANALOG_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                txtSetCapturingTime.Focus();                
                return;
            }
        }
        #endregion Set lost focus

        #region Set text changed
        /// <summary>
        /// Check capturing time is valid or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSetCapturingTime_TextChanged(object sender, RoutedEventArgs e)
        {
            // Runs on every change, including those made by the stepper buttons and by this
            // handler. Empty or invalid text shows a message and restores m_CapturingTime; that
            // assignment raises TextChanged again with the restored value, which passes whenever
            // that value lies in 1..720.
            if (string.IsNullOrEmpty(txtSetCapturingTime.Text))
            {
                this.Activate();
                // Exception Output
                Util.WriteExceptionInfo("MES-39");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                txtSetCapturingTime.Text = m_CapturingTime.ToString();
                txtSetCapturingTime.Focus();
                txtSetCapturingTime.SelectAll();
                return;
            }
            int capturingTime = 0;
            // A non-numeric text, or one too long for an int, leaves capturingTime at 0, which
            // also falls below the minimum of 1 and triggers the reset.
            bool IsNumberic = IsNumeric(txtSetCapturingTime.Text);
            if (IsNumberic)
            {
                int.TryParse(txtSetCapturingTime.Text, out capturingTime);
            }
            
            // For example, typing 7 after "72" gives "727", which exceeds 720 and is reset; "-5"
            // fails IsNumeric and is reset too.
            if (capturingTime > MAX_CAPTURE_TIME || capturingTime < MIN_CAPTURE_TIME || !IsNumberic)
             {
                 this.Activate();
                 // Exception Output
                 Util.WriteExceptionInfo("MES-39");
                 OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ILINK_INVALID_IMPOTING_TIME, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                 txtSetCapturingTime.Text = m_CapturingTime.ToString();
                 txtSetCapturingTime.Focus();
                 txtSetCapturingTime.SelectAll();
             }

            
        }
        #endregion Set text changed

        private bool IsNumeric(string number)
        {
            try
            {
                // A leading minus sign or a decimal point fails this test, so negative and
                // fractional times are rejected.
                for (int i = 0; i < number.Length; i++)
                {
                    // Only the plain digits '0' to '9' pass, so int.Parse never sees a
                    // superscript, fraction or other-script digit.
                    if (number[i] < '0' || number[i] > '9')
                    {
                        return false;
                    }
                }
                // An empty string also returns true, because the loop finds nothing to reject;
                // TextChanged checks for empty text before calling this.
                return true;
            }
            catch
            {
                return false;
            }

        }


        #region setImportTime changed
        /// <summary>
        /// Setting time changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkIsSetImportTime_Click(object sender, RoutedEventArgs e)
        {
            // Sets the same group of controls that LoadInitInfo and StopCaptureState set; a
            // control added to the timer group needs to be handled in all three places.
            if (chkIsSetImportTime.IsChecked == true)
            {
                txtSetCapturingTime.IsEnabled = true;
                btnImporterTimeAdd.IsEnabled = true;
                btnImporterTimeSubtract.IsEnabled = true;
                imgStepperUp.Opacity = 1.0;
                imgStepperDown.Opacity = 1.0;
                lblMin.IsEnabled = true;
                _0_720min.IsEnabled = true;
            }
            else
            {
                txtSetCapturingTime.IsEnabled = false;
                btnImporterTimeAdd.IsEnabled = false;
                btnImporterTimeSubtract.IsEnabled = false;
                imgStepperUp.Opacity = 0.3;
                imgStepperDown.Opacity = 0.3;
                lblMin.IsEnabled = false;
                _0_720min.IsEnabled = false;
            }
        }
        #endregion setImportTime changed

        
        #region StartCaptureState
        private void StartCaptureState()
        {
            // Switches to the capturing layout: it sets isCapturing, shows the recording
            // indicator, disables every setting control, replaces the placeholder border with the
            // player border and relabels the button. The mute button and volume slider are not
            // touched, so they stay usable during capture.
            isCapturing = true;
            // Shown until the first tick from the device replaces it.
            txtShowCapturingTime.Text = "00:00:00";
            imgRec.Visibility = Visibility.Visible;
            txtShowCapturingVideo.Visibility = Visibility.Visible;
            txtShowCapturingTime.Visibility = Visibility.Visible;

            lblInputTerminal.IsEnabled = false;
            cboSelectInputTerminal.IsEnabled = false;

            lblVideoQuality.IsEnabled = false;
            cboSelectVideoQuality.IsEnabled = false;

            chkIsSetImportTime.IsEnabled = false;
            txtSetCapturingTime.IsEnabled = false;
            btnImporterTimeAdd.IsEnabled = false;
            btnImporterTimeSubtract.IsEnabled = false;
            imgStepperUp.Opacity = 0.3;
            imgStepperDown.Opacity = 0.3;
            lblMin.IsEnabled = false;
            _0_720min.IsEnabled = false;

            lblDestinationFolder.IsEnabled = false;
            cboDestinationFolder.IsEnabled = false;
            pbarDiskSpace.IsEnabled = false;
            lblDiskSpace.IsEnabled = false;

            chkIsGreateNewFolder.IsEnabled = false;
            lblNewFolderName.IsEnabled = false;
            txtNewFolderName.IsEnabled = false;

            borderNoneWindow.Visibility = Visibility.Collapsed;
            borderPlayerWindow.Visibility = Visibility.Visible;

            btnStartCapture.Content = stringLoader.GetString(STOP_CAPTURE_CONTENT);
        }
        #endregion StartCaptureState

        #region StopCaptureState
        private void StopCaptureState()
        {
            // Reverse of StartCaptureState, except that the timer and new-folder sub-controls
            // follow their checkboxes instead of being enabled outright. It also clears
            // isCapturing and hides the recording indicator.
            lblInputTerminal.IsEnabled = true;
            cboSelectInputTerminal.IsEnabled = true;

            lblVideoQuality.IsEnabled = true;
            cboSelectVideoQuality.IsEnabled = true;

            chkIsSetImportTime.IsEnabled = true;
            if (chkIsSetImportTime.IsChecked == true)
            {
                txtSetCapturingTime.IsEnabled = true;
                btnImporterTimeAdd.IsEnabled = true;
                btnImporterTimeSubtract.IsEnabled = true;
                imgStepperUp.Opacity = 1.0;
                imgStepperDown.Opacity = 1.0;
                lblMin.IsEnabled = true;
                _0_720min.IsEnabled = true;
            }
            else
            {
                txtSetCapturingTime.IsEnabled = false;
                btnImporterTimeAdd.IsEnabled = false;
                btnImporterTimeSubtract.IsEnabled = false;
                imgStepperUp.Opacity = 0.3;
                imgStepperDown.Opacity = 0.3;
                lblMin.IsEnabled = false;
                _0_720min.IsEnabled = false;
            }

            lblDestinationFolder.IsEnabled = true;
            cboDestinationFolder.IsEnabled = true;
            pbarDiskSpace.IsEnabled = true;
            lblDiskSpace.IsEnabled = true;

            chkIsGreateNewFolder.IsEnabled = true;
            if (chkIsGreateNewFolder.IsChecked == true)
            {
                lblNewFolderName.IsEnabled = true;
                txtNewFolderName.IsEnabled = true;
            }
            else
            {
                lblNewFolderName.IsEnabled = false;
                txtNewFolderName.IsEnabled = false;
            }

            isCapturing = false;
            txtShowCapturingTime.Text = "";
            imgRec.Visibility = Visibility.Collapsed;
            txtShowCapturingVideo.Visibility = Visibility.Collapsed;
            txtShowCapturingTime.Visibility = Visibility.Collapsed;

            borderNoneWindow.Visibility = Visibility.Visible;
            borderPlayerWindow.Visibility = Visibility.Collapsed;

            btnStartCapture.Content = stringLoader.GetString(START_CAPTURE_CONTENT);
        }
        #endregion StopCaptureState

        #region callback functions

        /// <summary>
        /// Delegate function for setting the UI, work with lcp callback.
        /// 
        /// When capturing is completed successfully,  this function
        /// will be called to set UI to start capturing state.
        /// </summary>
        public void CapturingCompleted()
        {
            // Device callback at the end of a capture. It blocks on Dispatcher.Invoke until the UI
            // update has run.
            ShowCompletedInfo();
        }

        private void ShowCompletedInfo()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdateCaptCompleted(cllShowCompletedInfo));
        }

        private void cllShowCompletedInfo()
        {
            // The finished message and FinishImporter appear only for a fixed-duration capture
            // that no interruption handler marked. A timed capture that runs out shows the
            // message; a manual Stop cleared isSetCapturingTime first, so it does not.
            if (isSetCapturingTime && isCapturingComplete)
            {
                analogDeviceImporter.StopReserveChecker();
                Activate();
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CAPTURE_FINISH, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Util.FinishImporter();
            }

            // Runs in every case: the device goes to disacquire, the UI returns to idle,
            // isCapturingComplete is reset and a new start is allowed.
            analogDeviceImporter.SetFlags(powerStatus.powerStatus_Disacquire);
            StopCaptureState();
            isCapturingComplete = true;
            isCanStartCapture = true;
        }

        /// <summary>
        /// Delegate function for setting the UI, work with lcp callback.
        /// 
        /// When capturing is start capturing , this function will be called
        /// to set UI to start capturing state.
        /// </summary>
        /// <param name="tickTime">captuing time, time unit is mill-second.</param>
        public void WritingTickTime(uint tickTime)
        {
            ShowCapturingTime(tickTime);
        }

        private void ShowCapturingTime(uint tickTime)
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdateCapturingTime(cllShowCapturingTime), tickTime);
        }

        /// <summary>
        /// Converts milliseconds to hh:mm:ss by successive division. For example, 3,725,400 gives 1
        /// hour (3,600,000), leaving 125,400; 2 minutes (120,000), leaving 5,400; and 5 seconds,
        /// shown as 01:02:05. Leftover milliseconds are dropped, and 100 or more hours print with
        /// extra digits.
        /// </summary>
        private void cllShowCapturingTime(uint tickTime)
        {      
            uint tickTimeTemp = tickTime;

            uint nHour = tickTimeTemp / 3600000;

            tickTimeTemp = tickTimeTemp - nHour * 3600000;

            uint nMinute = tickTimeTemp / 60000;

            tickTimeTemp = tickTimeTemp - nMinute * 60000;

            uint nSecond = tickTimeTemp / 1000;
                        
            string stringTickTime = nHour.ToString("00") + ":" + nMinute.ToString("00") + ":" + nSecond.ToString("00");
            txtShowCapturingTime.Text = stringTickTime;

            // The first tick enables the Stop action.
            isCanStopCapture = true;
        }

        /// <summary>
        /// This function will be notify importer when 
        /// GPO noty that capturing is scheduled
        /// </summary>
        public void NotifyAnalogCapturingScheduled()
        {
            ShowCapturingScheduledErrorInfo();
        }

        private void ShowCapturingScheduledErrorInfo()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new NotifyCapturingScheduled(callShowCapturingScheduledErrorInfo));
        }

        /// <summary>
        /// Marks the capture as interrupted, stops the device if it still reports capturing, shows
        /// the tuner-lost message unless it was already shown for this capture, and returns the UI
        /// to idle.
        /// </summary>
        private void callShowCapturingScheduledErrorInfo()
        {
            isCapturingComplete = false;
            if (analogDeviceImporter.IsAnalogCapturing())
            {
                StopCapturing();
            }
            Activate();
            if (!m_showTunerLostDialog)
            {
                m_showTunerLostDialog = true;
                // Exception Output
                Util.WriteExceptionInfo("MES-46");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TUNER_LOST, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            StopCaptureState();
            isCanStartCapture = true;
        }
        /// <summary>
        /// This function will be notify importer when there 
        /// is already another webmce intance running
        /// </summary>
        public void NotifyAnalogCapturingExistMceUIExe()
        {
            ShowOtherCapturingProExisted();
        }

        private void ShowOtherCapturingProExisted()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new NotifyCapturingOtherProExisted(callShowOtherCapturingProExisted));
        }

        /// <summary>
        /// Same handling as callShowCapturingScheduledErrorInfo; NotifyCapturingFailed also routes
        /// code 0 here.
        /// </summary>
        private void callShowOtherCapturingProExisted()
        {
            isCapturingComplete = false;
            if (analogDeviceImporter.IsAnalogCapturing())
            {
                StopCapturing();
            }
            Activate();
            if (!m_showTunerLostDialog)
            {
                m_showTunerLostDialog = true;
                // Exception Output
                Util.WriteExceptionInfo("MES-46");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TUNER_LOST, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            StopCaptureState();
            isCanStartCapture = true;
        }

        /// <summary>
        /// This function will be notify importer when capturing
        /// encouters an unrecoverable error.
        /// </summary>
        public void NotifyAnalogCapturingDiskIsFull()
        {
            ShowCapturingDiskIsFull();
        }

        private void ShowCapturingDiskIsFull()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new NotifyCapturingOtherProExisted(callShowCapturingDiskIsFull));
        }

        /// <summary>
        /// Marks the capture as interrupted, shows the disk-full message and resets the UI; unlike
        /// the tuner handlers, it does not call StopCapturing on the device.
        /// </summary>
        private void callShowCapturingDiskIsFull()
        {   
            Activate();
            // Exception Output
            Util.WriteExceptionInfo("MES-19");
            isCapturingComplete = false;
            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_FULLDISK_IMPORTING, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            StopCaptureState();
            isCanStartCapture = true;
        }


        public void NotifyCapturingFailed(int errorcode)
        {
            // Routes device error codes: 0 goes to the other-process handler, 1 and 2 both go to
            // cllNotifyErrorInfo with 1, 3 goes with 3, and any other code is ignored. Code 0 runs
            // synchronously through Invoke, while the others are queued with BeginInvoke and run
            // after this method returns.
            switch (errorcode)
            {
                case 0:
                    ShowOtherCapturingProExisted();
                    break;
                case 1:
                case 2:
                    NotifyErrorInfo(1);
                    break;
                case 3:
                    NotifyErrorInfo(3);
                    break;
               
            }
        }

        private void NotifyCannotGetTunner()
        {

            Dispatcher.Invoke(DispatcherPriority.Send, new dlgtNotifyCannotGetTunner(callShowCannotGetTunner));
        }

        private void callShowCannotGetTunner()
        {

            // Same steps as the tuner handlers, but with the cannot-import message and no
            // once-per-capture check; exceptions are swallowed.
            try
            {
                isCapturingComplete = false;
                if (analogDeviceImporter.IsAnalogCapturing())
                {
                    StopCapturing();
                }
                Activate();
                // Exception Output
                Util.WriteExceptionInfo("MES-27");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_CANNOT_IMPORT, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                StopCaptureState();
                isCanStartCapture = true;
            }
            catch
            {
            }
        }

        private void NotifyErrorInfo(int errorcode)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtNotifyErrorInfo(cllNotifyErrorInfo), errorcode);
        }

        private void cllNotifyErrorInfo(int errorcode)
        {
            // Both handled codes take identical steps: mark the capture interrupted, stop the
            // device, show the importing-error message and reset the UI. Any other code does
            // nothing.
            switch (errorcode)
            {
                case 1:
                    isCapturingComplete = false;
                    Activate();
                    StopCapturing();
                    // Exception Output
                    Util.WriteExceptionInfo("MES-28");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    StopCaptureState();
                    isCanStartCapture = true;
                    break;
                case 3:
                    isCapturingComplete = false;
                    Activate();
                    StopCapturing();
                    // Exception Output
                    Util.WriteExceptionInfo("MES-28");
                    OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    StopCaptureState();
                    isCanStartCapture = true;
                    break;
            }
        }

        /// <summary>
        /// when find copy protection , notify this function for showing a message 
        /// and stop the capturing when this message is confirmed.
        /// </summary>
        /// <param name="bChange"></param>
        public void NotifyCopyProtectChanged(bool bChange)
        {
            // bChange is not read; every call shows the copy-protection message and resets the UI,
            // without stopping the device or changing isCapturingComplete.
            ShowCopyProtectedInfo();
          
        }

        private void ShowCopyProtectedInfo()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new NotifyCopyProtected(callShowCopyProtectedInfo));         
        }

        private void callShowCopyProtectedInfo()
        {
            Activate();
            // Exception Output
            Util.WriteExceptionInfo("MES-49");
            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_ANALOG_COPY_PROTECT_DETECTED, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            StopCaptureState();
            isCanStartCapture = true;
        }

        public void NotifyTunerReleased()
        {
            ShowTunerReleased();
        }

        private void ShowTunerReleased()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new NotifyTunerRelease(callShowTunerReleased));
        }

        private void callShowTunerReleased()
        {
            // Shows the tuner-lost message at most once per capture and resets the UI, without
            // stopping the device or marking the capture interrupted.
            Activate();
            if (!m_showTunerLostDialog)
            {
                m_showTunerLostDialog = true;
                // Exception Output
                Util.WriteExceptionInfo("MES-46");
                OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_TUNER_LOST, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            StopCaptureState();
            isCanStartCapture = true;
        }

        public void NotifyStopProgram(stopProgram method)
        {
            // stopProgram_Current stops the capture and returns to idle; stopProgram_All also
            // saves the settings and closes the window. Any other value is ignored.
            switch (method)
            {
                case stopProgram.stopProgram_Current: // current
                    AnalogUpdatePowerCurrent();
                    break;
                case stopProgram.stopProgram_All: // all
                    AnalogUpdatePowerProgram();
                    break;
            }
        }

        private void AnalogUpdatePowerCurrent()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePowerCurrent(cllAnalogUpdatePowerCurrent));
        }

        private void cllAnalogUpdatePowerCurrent()
        {
            analogDeviceImporter.StopCapturing();
            StopCaptureState();
            isCanStartCapture = true;
        }

        private void AnalogUpdatePowerProgram()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdatePowerCurrent(cllAnalogUpdatePowerProgram));
        }

        private void cllAnalogUpdatePowerProgram()
        {
            // StopCaptureState clears isCapturing before Close, so OnClosing does not cancel.
            // OnClosing then saves the settings a second time, releases the device and shuts the
            // application down.
            analogDeviceImporter.StopCapturing();
            StopCaptureState();
            // Save setting Info
            SaveLastSetInfo();
            Close();
        }

        /// <summary>
        /// normal case , the destination folder is not set to read-only,
        /// but maybe setting in recording is delayed after setting has happened.
        /// this call back, will be called from capturing, if we can get the error info, meanning
        /// read-only is really happened , then we need notity user to change his destination folder.
        /// </summary>
        public void NotifyNASReadOnly()
        {
            ShowCapturingNASReadOnly();
        }

        private void ShowCapturingNASReadOnly()
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new NotifyCapturingNASReadOnly(callShowCapturingNASReadOnly));
        }

        /// <summary>
        /// Shows the generic importing-error message and resets the UI; the device is not stopped
        /// here.
        /// </summary>
        private void callShowCapturingNASReadOnly()
        {
            Activate();
            // Exception Output
            Util.WriteExceptionInfo("MES-28");
            OnimushaUICommon.MessageBox.Show(MessageBoxManager.IMP_MES_IMPORTING_ERROR, MessageBoxManager.MES_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            StopCaptureState();
            isCanStartCapture = true;
        }
        #endregion callback functions

        #region Get Focus Command
        private void cboSelectInputTerminalGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            cboSelectInputTerminal.Focus();
        }
        private void cboSelectVideoQualityGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            cboSelectVideoQuality.Focus();
        }
        private void cboDestinationFolderGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            cboDestinationFolder.Focus();
        }
        private void txtNewFolderNameGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            txtNewFolderName.Focus();
        }
        private void btnHelpGetFocusOnCommand(object sender, RoutedEventArgs e)
        {
            // Unlike btnHelp_Click, this looks for the .htm file directly in the application base
            // directory and returns silently if it is missing. If ShowHelp fails, it only
            // activates the window again.
            System.Windows.Forms.TextBox textBoxFoucs = new System.Windows.Forms.TextBox();

            string helpPath = System.AppDomain.CurrentDomain.BaseDirectory;

            if (!File.Exists(helpPath + HELP_NAME + ".htm"))
            {
                return;
            }

            try
            {
                System.Windows.Forms.HelpNavigator helpNavigator = System.Windows.Forms.HelpNavigator.TopicId;

                System.Windows.Forms.Help.ShowHelp(textBoxFoucs, helpPath + HELP_NAME + ".htm", helpNavigator, AnalogImporterUI.HELP_ID);

            }
            catch
            {
                Activate();
            }
        }
        #endregion Get Focus Command

        #region Character number within the scope of width
        private string GetMovieName(string str)
        {
            // Character length is less than three
            if (str.Length < 3)
            {
                return str;
            }

            // Measures prefixes with GetCharWidth, starting just over half the string. If that
            // prefix is too wide, it shrinks to the longest prefix narrower than the limit;
            // otherwise it grows until a prefix is wider and keeps one character less. Either way
            // "..." is appended, so the result can exceed the limit by the ellipsis width.
            int temp = 0;

            // Get width of the first half of the characters.
            temp = GetCharWidth(str.Substring(0, str.Length / 2 + 1));

            // Temporary is width and wider than a given width WIDTH
            if (temp > AnalogImporterUI.MOVIENAMEWIDTH)
            {
                // For a 10-character string the first measure is of 6 characters, and this loop
                // then tries 5, 4 and so on. If even one character is too wide, the loop ends and
                // the whole string is returned.
                for (int i = str.Length / 2; i > 0; i--) // Decrement one by one
                {
                    int res = GetCharWidth(str.Substring(0, i));

                    // If the width of number of characters was less than WIDTH
                    if (res < AnalogImporterUI.MOVIENAMEWIDTH)
                    {
                        return str.Substring(0, i) + "...";
                    }
                }
            }
            else if (temp < AnalogImporterUI.MOVIENAMEWIDTH)
            {
                // Starts at Length / 2 + 2, because the prefix of Length / 2 + 1 was already
                // measured. If no prefix exceeds the limit, the whole string is returned without
                // an ellipsis.
                for (int i = str.Length / 2 + 2; i <= str.Length; i++)
                {
                    int res = GetCharWidth(str.Substring(0, i));
                    if (res > AnalogImporterUI.MOVIENAMEWIDTH)
                    {
                        return str.Substring(0, i-1) + "...";
                    }
                }
                // A half-prefix that measures exactly the limit also returns the string unchanged,
                // through the else branch below.
                return str;
            }
            else
            {
                return str;
            }
            return str;
           
          
        }

        /// <summary>
        /// Get each character width
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private int GetCharWidth(string text)
        {
            // Measures with GDI+ in the destination combo box's font family, with the size
            // truncated to a whole number, so 13.5 becomes 13. A hidden WinForms control supplies
            // the Graphics, and the control, graphics and font are created and disposed on every
            // call.
            using (System.Windows.Forms.Control control = new System.Windows.Forms.Control())
            using (System.Drawing.Graphics graphics = control.CreateGraphics())
            using (System.Drawing.Font f = new System.Drawing.Font(cboDestinationFolder.FontFamily.Source, (float)(int)cboDestinationFolder.FontSize))
            {
                return (int)graphics.MeasureString(text, f).Width;
            }
        }
        #endregion Character number within the scope of width

        #region Implement IVolumeCallback
        public void OnNotifyVolumeStatus(bool IsMute)
        {
            // Volume callback from the preview host; the update is queued with BeginInvoke, so
            // this returns at once.
            NotifyVolumeStatus(IsMute);
        }

        private void NotifyVolumeStatus(bool IsMute)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new dlgtNotifyVolumeStatus(callNotifyVolumeStatus), IsMute);
        }
        private void callNotifyVolumeStatus(bool IsMute)
        {
           // Mirrors the mute state into m_Muting, the icons and the tooltip and, while capturing,
           // into the device volume. Unlike btnTrumpet_Clicked, it does not call
           // host.pVolumeControl.
           if (IsMute)
            {
                m_Muting = 1;
                imageMuting.Visibility = Visibility.Visible;
                imageSpeaker.Visibility = Visibility.Hidden;
                btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_MUTING_TOOLTIP);

                if (isCapturing)
                {
                    analogDeviceImporter.PutVolume(MIN_VOLUME_VALUE);
                }
            }
            else
            {
                m_Muting = 0;
                imageMuting.Visibility = Visibility.Hidden;
                imageSpeaker.Visibility = Visibility.Visible;
                btnTrumpet.ToolTip = stringLoader.GetString(BUTTON_SOUND_TOOLTIP);

                // set volume
                int inputVelume = (int)sliderVolumeSize.Value;
                if (isCapturing)
                {
                    analogDeviceImporter.PutVolume(inputVelume);
                }
            }
        }


        public void OnNotifyVolumeChange(int volume)
        {
            // Blocks on Dispatcher.Invoke until the slider has been updated.
            NotifyVolumeChange(volume);
        }

        private void NotifyVolumeChange(int volume)
        {
            Dispatcher.Invoke(DispatcherPriority.Send, new dlgtNotifyVolumeChange(callNotifyVolumeChange), volume);
        }
        private void callNotifyVolumeChange(int volume)
        {
            // Ignored while LoadInitInfo is setting up the slider.
            if (isInitSlider)
            {
                return;
            }

            int volumeValue = volume;

            // Clamps to 0..100, so 150 becomes 100 and -20 becomes 0, before the slider and
            // m_Volume are updated.
            if (volumeValue > MAX_VOLUME_VALUE)
            {
                volumeValue = MAX_VOLUME_VALUE;
            }
            else if (volumeValue < MIN_VOLUME_VALUE)
            {
                volumeValue = MIN_VOLUME_VALUE;
            }
            // m_Volume is the value StartCapturing sends to the device when it starts a capture
            // unmuted.
            sliderVolumeSize.Value = volumeValue;
            m_Volume = volumeValue;
        }
        #endregion Implement IVolumeCallback

        #region Get WindowState
        public WindowState GetWindowState()
        {
            // Returns the last state recorded by OnStateChanged, or WindowState.Normal, the enum's
            // default, before any change.
            return m_windowState;
        }
        #endregion Get WindowState

        #region Overide OnStateChanged
        protected override void OnStateChanged(EventArgs e)
        {
            // While this window is minimized, the owner window is enabled and minimized through
            // WindowManager.
            if (this.WindowState == WindowState.Minimized)
            {
                OnimushaUICommon.WindowManager.EnableWindow(ParentWindowHandle, true);
                OnimushaUICommon.WindowManager.ShowWindow(ParentWindowHandle, OnimushaUICommon.WindowManager.Minimize);
            }
            else
            {
                // On restore or maximize, the owner is disabled again, the state is recorded for
                // GetWindowState, and the window activates itself.
                OnimushaUICommon.WindowManager.EnableWindow(ParentWindowHandle, false);
                m_windowState = this.WindowState;
                this.Activate();
            }

            // base.OnStateChanged runs last, so StateChanged subscribers already see the updated
            // m_windowState.
            base.OnStateChanged(e);
        }
        #endregion Overide OnStateChanged

        #region Get/Set ParentWindowHandle
        public IntPtr ParentWindowHandle
        {
            get
            {
                // Handle that OnStateChanged passes to WindowManager.EnableWindow and ShowWindow.
                return parentWindowHandle;
            }
            set
            {
                parentWindowHandle = value;
            }
        }
        #endregion Get/Set ParentWindowHandle
        #endregion Event Handler
        #endregion Method
    }

}
