// Stand-in for the maker's ImporterWrapper assembly: the memory-card engine. See README, "Stubs".
namespace ImporterWrapper
{
    public enum CameraType { CAMERA_UNKNOWN, CAMERA_NEX_VG20 }

    public interface IDCFCallback { }

    public class CIDCFImporterWrapper { }

    public class CIUnKnownImporterWrapper : CIDCFImporterWrapper { }

    public class InitInfo { }

    public class DriveContentsInfo { }

    public class ProgressInfo { }

    public class ProgressInTime { }
}
