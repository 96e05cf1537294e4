using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Reflection;
using System.Collections;
using System.IO;

namespace Importer
{
    /// <summary>
    /// AboutBoxUI.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutBoxUI : Window
    {
        #region プライベート定数
        /// <summary>
        /// Resource key of the ObjectDataProvider whose Data is the StringLoader that supplies
        /// every label in this window.
        /// </summary>
        private const string STRING_LOADER_KEY = "StringLoaderKey";
        #endregion

        private StringLoader stringLoader;
        /// <summary>
        /// Holds only a file name, which is appended directly to
        /// AppDomain.CurrentDomain.BaseDirectory to build the full path.
        /// </summary>
        private string VerFile = "Version.txt";
        /// <summary>
        /// These six hold resource strings that are set and read only inside LoadCopyrightInfo.
        /// </summary>
        private string libjpegCopyright;
        private string libtiffCopyright;
        private string zlibCopyright;
        private string GIFLIBCopyright;
        private string HDVCopyright;
        private string AVCHDCopyright;

        public AboutBoxUI()
        {
            InitializeComponent();
        }

        private void AboutBoxUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run before the two loads below, because both read all their text through
            // stringLoader.
            stringLoader = ((ObjectDataProvider)Application.Current.Resources[STRING_LOADER_KEY]).Data as StringLoader;

            //バージョン情報の設定
            this.LoadVersionInfo();
            this.LoadCopyrightInfo();
        }

        /// <summary>
        /// バージョン情報の設定
        /// </summary>
        private void LoadVersionInfo()
        {
            // Stays null if reading fails, and string.Format then turns the null into an empty
            // version in the label.
            string strVersion = null;
            try
            {
                ArrayList objArrList = new ArrayList();
                string strPath = AppDomain.CurrentDomain.BaseDirectory;
                string strFile = strPath + VerFile;
                if (File.Exists(strFile) == true)
                {
                    using (System.IO.FileStream stm = new System.IO.FileStream(strFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (StreamReader sr = new StreamReader(stm, System.Text.Encoding.Default))
                    {
                        string record = null;
                        while ((record = sr.ReadLine()) != null)
                        {
                            objArrList.Add(record);
                        }

                        // Only the first line of Version.txt is used. An empty file makes this index
                        // throw, the catch swallows it, and the version is shown as null; the file
                        // is closed either way.
                        strVersion = objArrList[0].ToString();
                    }
                }
                else
                {
                    string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                    int pos;
                    while ((pos = assemblyVersion.IndexOf(".")) > 0)
                    {
                        objArrList.Add(assemblyVersion.Substring(0, pos));
                        assemblyVersion = assemblyVersion.Substring(pos + 1);
                    }
                    objArrList.Add(assemblyVersion);
                    // A part above 65535 makes UInt16.Parse throw, and the catch then leaves the
                    // version null.
                    UInt16 major = UInt16.Parse(objArrList[0].ToString());
                    UInt16 minor = UInt16.Parse(objArrList[1].ToString());
                    UInt16 build = UInt16.Parse(objArrList[2].ToString());
                    UInt16 revision = UInt16.Parse(objArrList[3].ToString());
                    strVersion = string.Format("{0}.{1}.{2:D2}.{3:D5}", major, minor, build, revision);
                }
            }
            catch { } //バージョンを取得する処理は正常とする。
            finally
            {
                // Runs in finally, so the labels are set whether or not a version was found.
                txtName.Text = stringLoader.GetString("IMP-ENT-02_RES_3_1");
                txtVersion.Text = string.Format(stringLoader.GetString("IMP-ENT-02_RES_3_2"), strVersion);
                txtCopyright.Text = stringLoader.GetString("IMP-ENT-02_RES_4");
            }
        }

        /// <summary>
        /// 著作権情報の設定
        /// </summary>
        private void LoadCopyrightInfo()
        {
            try
            {
                //著作権情報の取得
                string strFile = null;
                strFile = OnimushaUICommon.CurrentCultureManager.GetCopyrightFilePath();
                // A null or empty path skips the file, and the list then holds only the six
                // resource strings.
                if (string.IsNullOrEmpty(strFile) == false)
                {
                    using (System.IO.FileStream stm = new System.IO.FileStream(strFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (StreamReader sr = new StreamReader(stm, System.Text.Encoding.Default))
                    {
                        string record = null;
                        while ((record = sr.ReadLine()) != null)
                        {
                            // Each line of the file becomes one list item, in file order, ahead of
                            // the resource strings.
                            lbxCopyrightInfo.Items.Add(record);
                        }
                    }
                }

                // If opening or reading the file throws, control jumps to the catch and these
                // strings are never added, while any file lines already added remain.
                libjpegCopyright= stringLoader.GetString("IMP-ENT-02_RES_7");
                libtiffCopyright = stringLoader.GetString("IMP-ENT-02_RES_8");
                zlibCopyright = stringLoader.GetString("IMP-ENT-02_RES_9");
                GIFLIBCopyright = stringLoader.GetString("IMP-ENT-02_RES_10");
                HDVCopyright = stringLoader.GetString("IMP-ENT-02_RES_11");
                AVCHDCopyright = stringLoader.GetString("IMP-ENT-02_RES_12");

                lbxCopyrightInfo.Items.Add(libjpegCopyright);
                lbxCopyrightInfo.Items.Add(libtiffCopyright);
                lbxCopyrightInfo.Items.Add(zlibCopyright);
                lbxCopyrightInfo.Items.Add(GIFLIBCopyright);
                lbxCopyrightInfo.Items.Add(HDVCopyright);
                lbxCopyrightInfo.Items.Add(AVCHDCopyright);
            }
            catch 
            { 
            } //著作権情報を取得する処理は正常とする。
        }


        #region イベント ハンドラ メソッド
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the About window.
            this.Close();
        }
        #endregion
    }
}
