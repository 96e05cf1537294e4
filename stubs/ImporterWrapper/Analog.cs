// Stand-in for the maker's ImporterWrapper assembly: the analog capture device. See README, "Stubs".
namespace ImporterWrapper
{
    public enum ErrorCode
    {
        ERROR_IMPORTER_INSUFFICIENT_RESERVED_DISK, ERROR_IMPORTER_TUNER_IN_USE, ERROR_IMPORTER_VIDEO_QUALITY_NOT_SET
    }

    public interface IAnalogCallbackRef { }

    public class CAnalogDeviceImporterWrapper { }
}
