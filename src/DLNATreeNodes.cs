using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Importer
{
    /// <summary>
    /// The servers shown in the DLNA tree.
    /// </summary>
    public class VideoCollections : ObservableCollection<FrameCollectoin>
    {
    }

    /// <summary>
    /// A media server node; its children are the Video and Picture roots.
    /// </summary>
    public class FrameCollectoin
    {
        private ObservableCollection<SureFolder> sureFolder = new ObservableCollection<SureFolder>();

        public FrameCollectoin(string icon, string serverName, string serverID, ServerType serverType, bool isActive)
        {
            this.Icon = icon;
            this.ServerName = serverName;
            this.ServerID = serverID;
            this.ServerType = serverType;
            this.IsActive = isActive;
        }

        public string Icon { get; private set; }

        public string ServerName { get; private set; }

        public string ServerID { get; private set; }

        public ServerType ServerType { get; private set; }

        public bool IsActive { get; private set; }

        public ObservableCollection<SureFolder> SureFolder
        {
            get { return this.sureFolder; }
        }
    }

    /// <summary>
    /// The Video or Picture root of a server; its children are the server's containers.
    /// </summary>
    public class SureFolder
    {
        private ObservableCollection<UserCreatedFolder> userCreatedFolder = new ObservableCollection<UserCreatedFolder>();

        public SureFolder(BitmapImage icon, string folderName, string parentServerID)
        {
            this.Icon = icon;
            this.FolderName = folderName;
            this.ParentServerID = parentServerID;
        }

        public BitmapImage Icon { get; private set; }

        public string FolderName { get; private set; }

        public string ParentServerID { get; private set; }

        public ObservableCollection<UserCreatedFolder> UserCreatedFolder
        {
            get { return this.userCreatedFolder; }
        }
    }

    /// <summary>
    /// A container on a server; its children are its sub-containers.
    /// </summary>
    public class UserCreatedFolder
    {
        private ObservableCollection<UserCreatedFolder> subUserCreatedFolder = new ObservableCollection<UserCreatedFolder>();

        public UserCreatedFolder(BitmapImage icon, string folderName, string folderID, ImporterWrapper.folderType parentFolderType, string ancestorID)
        {
            this.Icon = icon;
            this.FolderName = folderName;
            this.FolderID = folderID;
            this.ParentFolderType = parentFolderType;
            this.AncestorID = ancestorID;
        }

        public BitmapImage Icon { get; private set; }

        public string FolderName { get; private set; }

        public string FolderID { get; private set; }

        public ImporterWrapper.folderType ParentFolderType { get; private set; }

        public string AncestorID { get; private set; }

        public ObservableCollection<UserCreatedFolder> SubUserCreatedFolder
        {
            get { return this.subUserCreatedFolder; }
        }
    }
}
