// Stand-in for the maker's ImporterWrapper assembly: the i.LINK tape camcorder. See README, "Stubs".
namespace ImporterWrapper
{
    public enum videoDeviceState
    {
        CAMCORDER_IN_STOP, CAMCORDER_IN_PLAY, CAMCORDER_IN_RECORD, CAMCORDER_IN_RECORD_PAUSE, CAMCORDER_IN_ERROR
    }

    public enum videoDeviceHdvMode { HDV_18M_INTERLACE, HDV_18M_PROGRESIVE }

    public enum camcorderMode { CAMCORDER_IN_VTR }

    public interface ILinkCallbackRef { }

    public class CILinkImporterWrapper { }
}
