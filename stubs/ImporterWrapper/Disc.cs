// Stand-in for the maker's ImporterWrapper assembly: the disc and HDD camcorder engine. See README, "Stubs".
namespace ImporterWrapper
{
    public enum dvdDiscType
    {
        DVD_NONE, DVD_VIDEO, DVD_VR1, DVD_VR2, HD_DISC, AVCHD_DISC, BDAV_DISC, BDMV_DISC, DVD_HDD_DISC, HDD_DISC
    }

    public enum discEventCode
    {
        UPDATE_PREVIEW_INFO, RELOAD_VIDEO_IMAGE, PREVIEW_FILE_CORRUPTED, UPDATE_MESSAGE, DEVICE_QUERYSUSPEND,
        DEVICE_QUERYSTANDBY, DEVICE_QUERYRESUME, DISC_NTY_COPY_COMP, DISC_NTY_COPY_INFO, DISC_NTY_DESTINATION_LOST,
        DISC_NTY_DEST_FILE_NAME, DISC_NTY_DEST_SIZE_ZERO, DISC_NTY_DISKSPACE_FULL, DISC_NTY_EXIST_IMPORTING_FILE,
        DISC_NTY_NAS_READ_ONLY, DISC_NTY_READ_WRITE_ERROR, DISC_NTY_REQUIRE_NEXT_FILE, DISC_NTY_UPDATE_STOP_PROGRAM
    }

    public enum deviceEvent { DEVICE_ARRIVAL, DEVICE_DELETED }

    public interface DiscEventObserverRef { }

    public interface IDeviceObserverRef { }

    public class IDiscImporterWrapper { }

    public class CVirtualWndWrapper { }
}
